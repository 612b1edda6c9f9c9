/*
 * Clicking shows the drop item list for sceneName in a result list.
 */
using UnityEngine;

public class Stage_TreasureBox : MonoBehaviour
{
    public string sceneName;
    void OnClick()
    {
        ProcessingInfo.instance.ShowResultList(TreasureNPCMgr.instance.getSceneDropItemList(sceneName), "關卡掉落表", true);
    }
}
