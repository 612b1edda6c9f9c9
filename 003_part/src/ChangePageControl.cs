/*
 * Shows a paging button only when its list holds more than one page of entries. That list is the
 * friend list or the pending verify list, as BtnFriendType chooses. The check runs at Start and
 * again when a UI click or update-UI event names FriendListEnable or VerifyFriendListEnable.
 */
using UnityEngine;

public class ChangePageControl : MonoBehaviour {
    public FriendType BtnFriendType = FriendType.Friend;

    void Start()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UI_Click_Event, OnUIclick);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_CallBack_UpdateUI, OnUIclick);

        SetFriendBtnVisible();
        SetVerifyFriendBtnVisible();
    }

    private void OnUIclick(string strEventName_, params object[] args_)
    {
        // Both registered events must carry a string as their first argument, or this cast throws.
        string strUIName = (string)args_[0];
        if (strUIName == "FriendListEnable")
        {
            SetFriendBtnVisible();
        }
        else if (strUIName == "VerifyFriendListEnable")
        {
            SetVerifyFriendBtnVisible();
        }
    }

    private void SetFriendBtnVisible()
    {
        // While the parent is inactive in the hierarchy the button is left as it is, and it is
        // checked again on the next event.
        if (transform.parent != null && !transform.parent.gameObject.activeInHierarchy)
            return;

        if (BtnFriendType == FriendType.Verify)
            return;

        // If the page size were 10, then 10 friends would hide the button and 11 would show it.
        if (Singleton<FriendDataMgr>.instance().GetFriendCount() <= Const.m_iFriendNumberPerPage)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    private void SetVerifyFriendBtnVisible()
    {
        if (transform.parent != null && !transform.parent.gameObject.activeInHierarchy)
            return;

        // A Friend-type button ignores verify-list checks, just as a Verify-type button ignores
        // friend-list checks.
        if (BtnFriendType == FriendType.Friend)
            return;

        if (Singleton<FriendDataMgr>.instance().GetAddFriendCount() <= Const.m_iFriendNumberPerPage)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
}
