/*
 * Every frame, sends any pending backpack refresh and shows Target only while the equipment or the
 * item new-item tip is set.
 */
using UnityEngine;

public class BackpackNew : MonoBehaviour 
{
    public GameObject Target;
    private bool IsNewItem = false;
    private bool IsShow = true;
    void Update()
    {
        Singleton<BackpackMgr>.instance().UpdateBackpackNow();
        IsNewItem = Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.EqBackPack) ||
                    Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.ProbBackPack);
        // IsShow remembers the last applied state, so SetActive runs only when the tip state
        // changes.
        if (IsNewItem == false && IsShow==true)
        {
            IsShow = false;
            NGUITools.SetActive(Target.gameObject, false);
        }
        else if (IsNewItem == true && IsShow==false)
        {
            IsShow = true;
            NGUITools.SetActive(Target.gameObject , true);
        }
    }

    void OnDestroy()
    {
        Target = null;
    }
}
