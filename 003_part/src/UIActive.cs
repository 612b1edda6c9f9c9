/*
 * When enabled, raises Event_Open_UI_Group with this object, its GroupID and true.
 */
using UnityEngine;

public class UIActive : MonoBehaviour
{
//public params
    public int GroupID;
//Function
    public void OnEnable()
    {
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Open_UI_Group, new object[] { this.gameObject, GroupID, true });
    }
}
