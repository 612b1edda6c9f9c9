/*
 * Drives a friend-add panel with two modes that share the same child labels. OnEnable writes the
 * plain add-friend texts and clears IsRecommandMode. ChangeRecommandMode writes recommender texts
 * over the same labels and sets the flag. AddFriend then reads the typed ID from AddFriendLabel
 * and sends either a friend request or a recommender request, depending on that flag. It rejects
 * text that is not an int, and the player's own AccountID, with a system message event.
 */
using UnityEngine;

public class AddFriendController : MonoBehaviour
{
    //if there is a Recommand Button
    public GameObject RecommandBtn;
    public UILabel AddFriendLabel ;

    /// <summary>
    /// Chooses which request AddFriend sends. It is reset to false on each enable, so recommender
    /// mode lasts only until the panel is hidden and shown again.
    /// </summary>
    bool IsRecommandMode;

    void OnDestroy()
    {
        RecommandBtn = null;
        AddFriendLabel = null ;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        IsRecommandMode = false;

        // Labels are matched by GameObject name, so children with other names keep their text.
        // GetComponentsInChildren skips inactive children by default.
        UILabel[] Labels = this.GetComponentsInChildren<UILabel>();

        foreach (var Label in Labels)
        {
            switch( Label.name ) {
            case "Label_EnterID":
                Label.text = string.Empty;
                break;

            case "Label_FriendsID":
                Label.text = "好友的遊戲 ID";
                break;

            case "Label_PlayerID":
                Label.text = "我的遊戲ID : " + Singleton<PlayerInfo>.instance().AccountID;
                break;

            case "Label_PlayName":
                Label.text = string.Format("[FFFF00]{0}[-]", Singleton<PlayerInfo>.instance().PlayerName);
                break;

            case "Label_FriendsNumber":
                Label.text = "好友數量 : " + string.Format(Const.m_strMsg_FriendCount, Singleton<FriendDataMgr>.instance().GetFriendCount() , Singleton<FriendDataMgr>.instance().MaxFriendNumber) ;
                break;

            case "Label_ResultText":
                Label.text = "加入的ID會納入好友列表中";
                break;
            }
        }


        // The button is shown only while getRecommanderFlag returns false.
        if(Singleton<SocialSystem>.instance().getRecommanderFlag() == false)
            RecommandBtn.SetActive(true);
        else
            RecommandBtn.SetActive(false);
    }

    public void AddFriend()
    {
        int ID ;
        // TryParse rejects empty text, letters and values outside the int range, e.g. "12a" or
        // "99999999999", before any request is sent.
        if(!int.TryParse(AddFriendLabel.text, out ID ) ) {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Social_Friend_IDError"));
            return;
        }

        if ( ID == Singleton<PlayerInfo>.instance().AccountID ) {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Social_Friend_AddSelf"));
            return;
        }

        if (IsRecommandMode == true)
        {
            Singleton<FriendDataMgr>.instance().Friend_AddRecommanderFromServer( ID );
        }
        else
        {
            Singleton<FriendDataMgr>.instance().AddFriend( ID );
        }
    }

    public void ChangeRecommandMode()
    {
        // Players below level 10 get the reject message, and the flag and labels stay unchanged.
        if (Singleton<PlayerInfo>.instance().PlayerLevel < 10)
        {
            string Reason = StringMap.instance().Get("Social_Apply_Recommander_Reject");
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, Reason);
            return;
        }

        IsRecommandMode = true;

        UILabel[] Labels = this.GetComponentsInChildren<UILabel>();

        foreach (var Label in Labels)
        {
            switch( Label.name ) {
            case "Label_FriendsID":
                // int.Parse throws if the ARecommend_Gift config value is not an integer, and
                // IsRecommandMode is already true by then.
                int ItemId = int.Parse(Config.instance().Get("ARecommend_Gift"));
                Label.text = string.Format("「[FFFF00]{0}[-]」", Singleton<ItemMgr>.instance().GetItemName(ItemId));
                break;

            case "Label_PlayerID":
                Label.text = "請輸入推薦人ID";
                break;

            case "Label_PlayName":
                Label.text = "雙方皆可獲得";
                break;

            case "Label_FriendsNumber":
                Label.text = "推薦人同時會申請加好友";
                break;

            case "Label_ResultText":
                Label.text = "[FF0000]此功能限定一次[-]";
                break;

            }
        }

        // Hidden after switching, so the button cannot be pressed again until OnEnable shows it.
        RecommandBtn.SetActive(false);
    }
}
