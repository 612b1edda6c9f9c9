/*
 * When enabled, raises an open event carrying this object for each ID in GroupIDList. It then
 * raises a close event with a null object for each ID in CloseGroupIDList.
 */
using UnityEngine;

public class UIGroup : MonoBehaviour
{
//public params
    public int[] GroupIDList;
    public int[] CloseGroupIDList;
//Awake
    void Awake()
    {
        // The call is made only for its effect and the returned value is discarded. Awake runs
        // before OnEnable, so this call comes before any group event.
        Singleton<UIExcludeMgr>.instance();
	}
//Function
    void OnEnable()
    {
        if (GroupIDList != null)
        {
            foreach (int group in GroupIDList)
            {
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Open_UI_Group, new object[] { this.gameObject, group, true });
            }
        }
        if (CloseGroupIDList != null)
        {
            foreach (int group in CloseGroupIDList)
            {
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Open_UI_Group, new object[] { null, group, false });
            }

        }
    }
}
