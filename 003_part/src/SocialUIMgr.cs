/*
 * Drives the social screen: the friend list, friend requests, mail, add-friend and recommendation
 * panels. Start registers four handlers with EventSystemMgr, and OnDestroy cancels them through
 * the stored IDs. Click commands arrive as a string in args[0] and go through DoOnclick, which
 * fetches one page of FriendData from FriendDataMgr, fills fixed slot objects via SetFriendList
 * and stores that page in SocialSystem. Update watches one-shot SocialSystem flags and opens a
 * detail panel for the chosen entry on that stored page. Awake first adds named widgets to every
 * slot, and SetFriendList and SetFriendFunctionUI later find those widgets by name, so Awake must
 * run before any list is filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialUIMgr : MonoBehaviour
{
    /// <summary>
    /// Panel that BackToMainPage shows. If it is null, BackToMainPage does nothing.
    /// </summary>
    public GameObject FriendMainPage = null;

    public GameObject FriendUI = null;
    public GameObject AddFriendUI = null;
    public GameObject VerfyUI = null;
    public GameObject MailUI = null;
    public GameObject FriendFunctionUI = null;
    public GameObject FriendVerfyUI = null;
    /// <summary>
    /// Filled with the current and maximum friend counts only when the friend list is opened
    /// through the FriendListEnable command.
    /// </summary>
    public UILabel FriendCountLabel = null;


    /// <summary>
    /// Row slots for the friend list. SetFriendList indexes them from 0 to
    /// Const.m_iFriendNumberPerPage - 1, so the array needs at least that many entries.
    /// </summary>
    public GameObject[] FriendList = null;
    /// <summary>
    /// Row slots for friend requests. They have the same size rule as FriendList but get no PK rank
    /// label in Awake.
    /// </summary>
    public GameObject[] FriendVerifyList = null;

    public GameObject FBRecommandUI = null;
    /// <summary>
    /// Page-number labels are looked up by name the first time a list opens. The paging methods use
    /// them without a null check. They can only run after a list was opened, because until then the
    /// page counts stay 0 and the paging guards return early.
    /// </summary>
    UILabel m_Label_FriendPage = null;
    UILabel m_Label_FriendVerifyPage = null;
    /// <summary>
    /// Static, so it is shared by every instance. Awake sets it, and its texture is the placeholder
    /// shown before a friend picture finishes downloading.
    /// </summary>
    public static UITexture FBDefaultIcon = null;

    /// <summary>
    /// Markers for new friends, requests and mail. SetNewDataTip shows or hides each one from its
    /// NewTipMgr flag.
    /// </summary>
    public GameObject NewFriend = null;
    public GameObject NewVerify = null;
    public GameObject NewMail = null;

    /// <summary>
    /// Zero-based current page indices. The page labels show the index plus one.
    /// </summary>
    public int FriendPageNumber;
    public int FriendVerifyPageNumber;

    /// <summary>
    /// Templates only: Awake copies their atlas, sprite name and font into the star widgets it
    /// creates.
    /// </summary>
    public GameObject PetStar_Icon = null;
    public GameObject PetStar_Label = null;
    /// <summary>
    /// Page counts equal to ceil(count / per-page), computed when a list opens. They stay 0 until
    /// then.
    /// </summary>
    private int iMaxFriendPageNumber;
    private int iMaxVerifyFriendPageNumber;
    /// <summary>
    /// IDs returned by RegisterEvent. OnDestroy needs them to cancel the handlers.
    /// </summary>
    private int EventUIClickID = 0;
    private int EventUpdateUIID = 0;
    private int EventChoiceResID = 0;
    private int EventDeviceInputID = 0;
    /// <summary>
    /// Cancelling first keeps the event manager from calling handlers on a destroyed object.
    /// Clearing FBDefaultIcon also clears it for any other instance, because the field is static.
    /// </summary>
    void OnDestroy()
    {
        Singleton<EventSystemMgr>.instance().CancelEvent(EventUIClickID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventUpdateUIID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventChoiceResID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventDeviceInputID);
        FriendMainPage = null;

        FriendUI = null;
        AddFriendUI = null;
        VerfyUI = null;
        MailUI = null;

		FriendFunctionUI = null;
		FriendVerfyUI = null;
        FriendCountLabel = null;
        FriendList = null;
        FriendVerifyList = null;
        FBRecommandUI = null;
        m_Label_FriendPage = null;
        m_Label_FriendVerifyPage = null;
        FBDefaultIcon = null;
        NewFriend = null;
        NewVerify = null;
        NewMail = null;
        PetStar_Icon = null;
        PetStar_Label = null;
    }
    //Awake
    void Awake()
    {
        // GameObject.Find only finds active objects, so an active object named DefaultFBIcon must
        // exist when Awake runs.
        FBDefaultIcon = GameObject.Find("DefaultFBIcon").GetComponent<UITexture>();

        // The detail panels get the same outline and star widgets as the rows, so
        // SetFriendFunctionUI can fill them by name.
        AddPetOutLine(FriendList);
        AddPetOutLine(FriendVerifyList);
        AddPetOutLine(new GameObject[] { FriendFunctionUI, FriendVerfyUI });

        // Only friend rows get a rank label, so the FriendPKRank case in SetFriendList matches
        // nothing for request rows.
        AddFriendPKRank(FriendList);
    }

    //Start
    void Start()
    {
        // Handlers are registered in Start, so events raised before Start are not received by this
        // object.
        FriendPageNumber = 0;
        FriendVerifyPageNumber = 0;
        RegisterEvent();
    }
    //OnEnable
    void OnEnable()
    {
        // This runs each time the panel is enabled, so the gift request is pushed again and the
        // new-data markers are refreshed on every reopen.
        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_GetAllGiftFromServer);
        SetNewDataTip();
    }

    //Update
    void Update()
    {
        // Each flag is cleared before it is acted on, so the detail panel opens once per setting.
        // The stored index points into the page last saved in SocialSystem. If that lookup gives
        // null, the early return also skips the request check for this frame; a pending request
        // flag stays set and is handled on a later frame.
        if (Singleton<SocialSystem>.instance().m_FriendUIFlag)
        {
            Singleton<SocialSystem>.instance().m_FriendUIFlag = false;
            FriendData TargetFriendData = GetFriendData(Singleton<SocialSystem>.instance().m_iChooseFriendIndex);
            if (TargetFriendData == null) return;
            NGUITools.SetActive(FriendFunctionUI, true);
            SetFriendFunctionUI(FriendFunctionUI, TargetFriendData);
        }

        if (Singleton<SocialSystem>.instance().m_FriendVerifyUIFlag)
        {
            Singleton<SocialSystem>.instance().m_FriendVerifyUIFlag = false;
            FriendData TargetFriendData = GetVerifyFriendData(Singleton<SocialSystem>.instance().m_iChooseVerifyFriendIndex);
            if (TargetFriendData == null) return;
            NGUITools.SetActive(FriendVerfyUI, true);
            SetFriendFunctionUI(FriendVerfyUI, TargetFriendData);
        }
    }

    //function
    public void RegisterEvent()
    {
        // Clicks go straight to DoOnclick. Update-UI callbacks go through ChkDoOnclick, which only
        // refreshes a list whose panel is already showing.
        EventUIClickID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UI_Click_Event, DoOnclick);
        EventUpdateUIID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_CallBack_UpdateUI, ChkDoOnclick);
        EventChoiceResID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, ReceiveChoice);
        EventDeviceInputID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Device_Input, ScreenTouch);
    }

    /// <summary>
    /// args_[0] must be a string. A refresh is forwarded only when the matching panel is non-null,
    /// active itself and active in the hierarchy, so background data updates never open a hidden
    /// list.
    /// </summary>
    void ChkDoOnclick(string strEventName_, params object[] args_)
    {
        string _CDParameter = (string)args_[0];
        switch (_CDParameter)
        {
            case "FriendListEnable":
                if (FriendUI == null || !FriendUI.activeSelf || !FriendUI.activeInHierarchy)
                    return;
                DoOnclick(string.Empty, "FriendListEnable");
                break;
            case "VerifyFriendListEnable":
                if (VerfyUI == null || !VerfyUI.activeSelf || !VerfyUI.activeInHierarchy)
                    return;
                DoOnclick(string.Empty, "VerifyFriendListEnable");
                break;
        }
    }

    /// <summary>
    /// args_[0] must be the command string. Commands that no case matches fall to default and do
    /// nothing.
    /// </summary>
    void DoOnclick(string strEventName_, params object[] args_)
    {
        string _CDParameter = (string)args_[0];
        string _MessageText = string.Empty;
        int iFriendID = 0;
        List<FriendData> TargetFriendData = new List<FriendData>();
        switch (_CDParameter)
        {
            case "FriendListEnable":
                // The saved page can point past the data after friends are removed. An empty page
                // resets to page 0 and fetches again.
                TargetFriendData = Singleton<FriendDataMgr>.instance().GetFriendByIndex(FriendPageNumber);
                if (TargetFriendData.Count == 0)
                {
                    FriendPageNumber = 0;
                    TargetFriendData = Singleton<FriendDataMgr>.instance().GetFriendByIndex(FriendPageNumber);
                }
                // With no friends at all, the screen returns to the main page and opens a choice
                // dialog tagged GoToAddFriend. ReceiveChoice handles the answer.
                if (Singleton<FriendDataMgr>.instance().GetFriendCount() == 0)
                {
                    BackToMainPage();
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, StringMap.instance().Get("Social_No_Friend"), "GoToAddFriend");
                }
                else
                {
                    // The division is done in float so that the ceiling works. For example, with
                    // 23 friends and 10 per page, 23 / 10f = 2.3, which rounds up to 3 pages;
                    // integer division would give 2 and hide the last 3 friends.
                    iMaxFriendPageNumber = Convert.ToInt32(Math.Ceiling(Singleton<FriendDataMgr>.instance().GetFriendCount() / (Convert.ToSingle(Const.m_iFriendNumberPerPage))));
                    SocialButtonActive(FriendUI);
                    FriendCountLabel.text = string.Format(Const.m_strMsg_FriendCount, Singleton<FriendDataMgr>.instance().GetFriendCount(), Singleton<FriendDataMgr>.instance().MaxFriendNumber);
                    SetFriendList(FriendList, TargetFriendData);
                    // The page is stored so that a later m_iChooseFriendIndex resolves against
                    // exactly the rows being shown, through GetFriendData.
                    Singleton<SocialSystem>.instance().setCurrentFriendData(TargetFriendData);

                    if (m_Label_FriendPage == null)
                        m_Label_FriendPage = GameObject.Find("FriendPageNumber").GetComponent<UILabel>();
                    m_Label_FriendPage.text = (FriendPageNumber + 1).ToString();
                }

                // Opening the friend list clears the new-friend flag and hides its marker, even
                // when the list turned out empty.
                Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.Friend, false);
                NGUITools.SetActive(NewFriend.gameObject, false);
                break;
            case "VerifyFriendListEnable":
                // Requests follow the friend-list steps, but there is no count label, and having
                // zero requests shows a plain message instead of a choice dialog.
                TargetFriendData = Singleton<FriendDataMgr>.instance().GetAddFriendReqByIndex(FriendVerifyPageNumber);
                if (TargetFriendData.Count == 0)
                {
                    FriendVerifyPageNumber = 0;
                    TargetFriendData = Singleton<FriendDataMgr>.instance().GetAddFriendReqByIndex(FriendVerifyPageNumber);
                }
                if (Singleton<FriendDataMgr>.instance().GetAddFriendCount() == 0)
                {
                    BackToMainPage();
                    _MessageText = StringMap.instance().Get("Social_No_Verify");
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, _MessageText);
                }
                else
                {
                    iMaxVerifyFriendPageNumber = Convert.ToInt32(Math.Ceiling(Singleton<FriendDataMgr>.instance().GetAddFriendCount() / (Convert.ToSingle(Const.m_iFriendNumberPerPage))));
                    SocialButtonActive(VerfyUI);
                    SetFriendList(FriendVerifyList, TargetFriendData);
                    Singleton<SocialSystem>.instance().setCurrentVerifyFriendData(TargetFriendData);
                    if (m_Label_FriendVerifyPage == null)
                        m_Label_FriendVerifyPage = GameObject.Find("FriendVerifyPageNumber").GetComponent<UILabel>();
                    m_Label_FriendVerifyPage.text = (FriendVerifyPageNumber + 1).ToString();
                }
                break;
            case "AddFriendEnable":
                SocialButtonActive(AddFriendUI);
                break;
            case "MailEnable":
                // With no gifts, only a message is shown and the mail panel stays closed.
                int gifCount = Singleton<GiftMgr>.instance().GetGiftList().Count;
                if (gifCount <= 0)
                {
                    _MessageText = StringMap.instance().Get("Social_No_Mail");
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, _MessageText);
                    break;
                }
                SocialButtonActive(MailUI);
                break;
            case "RecommandFriendEnable":

                // The recommendation list is checked right after the query call. The message
                // appears if the list is null or empty at that moment, but the panel opens either
                // way.
                FaceBookMgr.instance().SendQueryFBFriend();

                if (Singleton<SocialSystem>.instance().m_listRecommandFriend == null ||
                    Singleton<SocialSystem>.instance().m_listRecommandFriend.Count == 0)
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Social_Recommander_FBMsg3"));

                SocialButtonActive(FBRecommandUI);
                break;
            case "AddFriendEnergy":
                // The friend actions act on the entry that SocialSystem's chosen index selects in
                // the currently stored page.
                iFriendID = GetFriendData(Singleton<SocialSystem>.instance().m_iChooseFriendIndex).ID;
                Singleton<FriendDataMgr>.instance().SendEnergyToFriend(iFriendID, FriendValueSource.FriendList);
                break;
            case "DeleteFriend":
                iFriendID = GetFriendData(Singleton<SocialSystem>.instance().m_iChooseFriendIndex).ID;
                Singleton<FriendDataMgr>.instance().DeleteFriend(iFriendID);
                break;
            case "GiveMeGift":
                iFriendID = GetFriendData(Singleton<SocialSystem>.instance().m_iChooseFriendIndex).ID;
                Singleton<FriendDataMgr>.instance().NeedEnergyFromFriend(iFriendID);
                break;
            case "AddVerifyFriend":
                // Accepting is refused once the friend count reaches MaxFriendNumber. This case
                // passes 1 to AddFriendResult, and RejectVerify passes 0.
                if (Singleton<FriendDataMgr>.instance().GetFriendCount() >= Singleton<FriendDataMgr>.instance().MaxFriendNumber)
                {
                    _MessageText = StringMap.instance().Get("Social_Friend_Max");
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, _MessageText);
                    return;
                }
                iFriendID = GetVerifyFriendData(Singleton<SocialSystem>.instance().m_iChooseVerifyFriendIndex).ID;
                Singleton<FriendDataMgr>.instance().AddFriendResult(iFriendID, 1);
                break;
            case "MoreFriendInfo":
                break;
            case "RejectVerify":
                iFriendID = GetVerifyFriendData(Singleton<SocialSystem>.instance().m_iChooseVerifyFriendIndex).ID;
                Singleton<FriendDataMgr>.instance().AddFriendResult(iFriendID, 0);
                break;
            case "GoToNextPage":
                NextPage();
                break;
            case "GoToPrePage":
                PrePage();
                break;
            case "GoToVerifyNextPage":
                NextVerifyPage();
                break;
            case "GoToVerifyPrePage":
                PreVerifyPage();
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// args_[0] is the dialog tag and args_[1] is the bool answer. Declined choices are ignored,
    /// and only the GoToAddFriend tag from the no-friends dialog is handled.
    /// </summary>
    void ReceiveChoice(string strEventName_, params object[] args_)
    {
        string _CDParameter = (string)args_[0];
        bool bYes_ = (bool)args_[1];
        if (!bYes_) return;
        
        switch (_CDParameter)
        {
            case "GoToAddFriend":
                SocialButtonActive(AddFriendUI);
                break;
        }
    }

    /// <summary>
    /// A swipe is judged only when the touch ends, from the horizontal distance alone. On a
    /// 1080-pixel-wide screen the threshold is 324. Moving from x=800 to x=300 gives -500, which
    /// goes to the next page; +500 goes to the previous page. If both lists are active, the friend
    /// list takes precedence.
    /// </summary>
    void ScreenTouch(string strEventName_, params object[] args_)
    {
        CDTouchData touchdata_ = args_[0] as CDTouchData;
        if (touchdata_ == null)
            return;
        if (touchdata_.phaseState != TouchPhase.Ended)
            return;
        if (touchdata_.touchPosition.x - touchdata_.beginPosition.x < -Screen.width * 0.3f)
        {
            if (FriendUI != null && FriendUI.activeSelf)
            {
                NextPage();
            }
            else if (VerfyUI != null && VerfyUI.activeSelf)
            {
                NextVerifyPage();
            }
        }
        else if (touchdata_.touchPosition.x - touchdata_.beginPosition.x > Screen.width * 0.3f)
        {
            if (FriendUI != null && FriendUI.activeSelf)
            {
                PrePage();
            }
            else if (VerfyUI != null && VerfyUI.activeSelf)
            {
                PreVerifyPage();
            }
        }
    }

    /// <summary>
    /// Each marker mirrors its NewTipMgr flag, so markers can turn off as well as on.
    /// </summary>
    public void SetNewDataTip()
    {
        NGUITools.SetActive(NewFriend.gameObject, Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.Friend));
        NGUITools.SetActive(NewVerify.gameObject, Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.FriendReq));
        NGUITools.SetActive(NewMail.gameObject, Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.GiftList));
    }

    /// <summary>
    /// A null target is ignored. Otherwise the object is activated and its default Animation, if it
    /// has one, is played.
    /// </summary>
    void SocialButtonActive(GameObject TargetObject_)
    {
        if (TargetObject_ == null) return;
        NGUITools.SetActive(TargetObject_, true);
        Animation TargetAnimation = TargetObject_.GetComponent<Animation>();
        if (TargetAnimation != null)
            TargetAnimation.Play();
    }

    /// <summary>
    /// Nothing happens with fewer than two pages or while the list is hidden. Adding the page count
    /// before subtracting 1 keeps the operand non-negative for %: with 3 pages, page 0 gives (0 + 3
    /// - 1) % 3 = 2, so it wraps to the last page.
    /// </summary>
    void PrePage()
    {
        if (iMaxFriendPageNumber <= 1 || !FriendUI.activeSelf)
            return;
        FriendPageNumber = (FriendPageNumber + iMaxFriendPageNumber - 1) % iMaxFriendPageNumber;
        List<FriendData> frienddata = Singleton<FriendDataMgr>.instance().GetFriendByIndex(FriendPageNumber);
        // Play_Tween is sent to this object and its children with an object[] argument. false is
        // passed for backward moves, and NextPage passes true.
        BroadcastMessage("Play_Tween", new object[] { false, FriendList });
        SetFriendList(FriendList, frienddata);
        Singleton<SocialSystem>.instance().setCurrentFriendData(frienddata); 
        m_Label_FriendPage.text = (FriendPageNumber + 1).ToString();
    }

    void NextPage()
    {
        if (iMaxFriendPageNumber <= 1 || !FriendUI.activeSelf)
            return;
        // This wraps forward: with 3 pages, page 2 gives (2 + 1) % 3 = 0.
        FriendPageNumber = (FriendPageNumber + 1) % iMaxFriendPageNumber;
        List<FriendData> frienddata = Singleton<FriendDataMgr>.instance().GetFriendByIndex(FriendPageNumber);
        BroadcastMessage("Play_Tween", new object[] { true, FriendList });
        SetFriendList(FriendList, frienddata);
        Singleton<SocialSystem>.instance().setCurrentFriendData(frienddata);
        m_Label_FriendPage.text = (FriendPageNumber + 1).ToString();
    }

    void PreVerifyPage()
    {
        if (iMaxVerifyFriendPageNumber <= 1 || !VerfyUI.activeSelf)
            return;
       
        // This uses the same wrap as PrePage, applied to the request page count and index.
        FriendVerifyPageNumber = (FriendVerifyPageNumber + iMaxVerifyFriendPageNumber - 1) % iMaxVerifyFriendPageNumber;
        List<FriendData> frienddata = Singleton<FriendDataMgr>.instance().GetAddFriendReqByIndex(FriendVerifyPageNumber);
        BroadcastMessage("Play_Tween", new object[] { false, FriendList });
        SetFriendList(FriendVerifyList, frienddata);
        Singleton<SocialSystem>.instance().setCurrentVerifyFriendData(frienddata);
        m_Label_FriendVerifyPage.text = (FriendVerifyPageNumber + 1).ToString();
    }

    void NextVerifyPage()
    {
        if (iMaxVerifyFriendPageNumber <= 1 || !VerfyUI.activeSelf)
            return;
       
        FriendVerifyPageNumber = (FriendVerifyPageNumber + 1) % iMaxVerifyFriendPageNumber;
        List<FriendData> frienddata = Singleton<FriendDataMgr>.instance().GetAddFriendReqByIndex(FriendVerifyPageNumber);
        BroadcastMessage("Play_Tween", new object[] { true, FriendList });
        SetFriendList(FriendVerifyList, frienddata);
        Singleton<SocialSystem>.instance().setCurrentVerifyFriendData(frienddata);
        m_Label_FriendVerifyPage.text = (FriendVerifyPageNumber + 1).ToString();
    }

    /// <summary>
    /// Fills exactly Const.m_iFriendNumberPerPage slots. Slots past the end of the data are
    /// blanked, so a short last page clears the rows left over from the previous page. For example,
    /// 23 friends at 10 per page leaves slots 3 to 9 of page 2 empty. Widgets are matched by their
    /// object name.
    /// </summary>
    public void SetFriendList(GameObject[] GoalList_, List<FriendData> FriendDataList_)
    {
        FriendData frienddata;
        bool bsethave;
		System.DateTime timeNow=DateTime.Now;
        for (int i = 0; i < Const.m_iFriendNumberPerPage; i++)
        {
            if (i < FriendDataList_.Count)
            {
                frienddata = FriendDataList_[i];
                bsethave = true;
            }
            else
            {
                frienddata = null;
                bsethave = false;
            }
            
            // By default GetComponentsInChildren skips inactive children, so a hidden widget keeps
            // its old text.
            UILabel[] NGUILabalList = GoalList_[i].GetComponentsInChildren<UILabel>();
            foreach (UILabel label in NGUILabalList)
            {
                switch (label.name)
                {
                    case "Label_Name":
                        if(bsethave)
                            label.text = frienddata.FriendName;
                        else
                            label.text = string.Empty;
                        break;
                    case "Label_OnLineTime":
                        if (bsethave)
                        {
                            int logindaycont = 0;
                            string str = string.Format(Const.m_strMsg_FriendLV, frienddata.PlayerLV);
                            // FriendTime is turned into a string and parsed again. An empty string
                            // means no last-login suffix is added.
                            if (GetFriendLastLoginDay(frienddata.FriendTime.ToString(), out logindaycont))
                            {
                                str += string.Format(Const.m_strMsg_Last_Login, logindaycont);
                            }
                            label.text = str;
                        }
                        else
                            label.text = string.Empty;
                        break;
                    case "PetStarNumber":
                        if (bsethave)
                            label.text = string.Format("[FF0000]{0}[-]", EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", frienddata.PetID));
                        else
                            label.text = string.Empty;
                        break;
                    case "FriendPKRank":

                        if (bsethave)
                            label.text = Singleton<PKDataMgr>.instance().GetPKRankText(frienddata.PKRank);
                        else
                            label.text = string.Empty;

                        break;
                    default:
                        break;
                }
            }
            
            UISlicedSprite[] NGUISpriteList = GoalList_[i].GetComponentsInChildren<UISlicedSprite>();
            foreach (UISlicedSprite sprite in NGUISpriteList)
            {
                switch (sprite.name)
                {
                    case "FriendPetPicture":
                        if (bsethave)
                        {
                            sprite.enabled = true;
                            sprite.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", frienddata.PetID);
                        }
                        else
                        {
                            sprite.enabled = false;
                            sprite.spriteName = "Icon_Normal";
                        }
                        break;
                    case "FriendPetPicture_OutLine":
                        // The outline is shown only for a filled slot with a nonzero PetID.
                        // Otherwise quality 0 is passed, and SetIconOutLine hides the sprite.
                        if (bsethave&&frienddata.PetID != 0)
                        {
                            SetIconOutLine(sprite, EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", frienddata.PetID));
                        }
                        else
                            SetIconOutLine(sprite, 0);
                        break;
                    case "FriendPetStar":
                        // Star icons show only on filled slots.
                        sprite.enabled = bsethave;
                        break;
                    default:
                        break;
                }
            }

            // Only the first UITexture under the slot is used as the avatar. A slot without one
            // logs a warning with its index.
            UITexture NGUITexture = GoalList_[i].GetComponentInChildren<UITexture>();
            if (NGUITexture != null)
            {
                if (bsethave)
                {
                    NGUITexture.enabled = true;
                    SetFriendPic(NGUITexture, frienddata.IconURL);
                }
                else
                {
                    NGUITexture.enabled = false;
                }
            }
            else
            {
                Singleton<DebugLogger>.instance().WriteLog("SocialUI",LogPriority.WARNING,string.Format("Cannot Find FriendPic : {0}",i));
            }
        }
    }

    /// <summary>
    /// The placeholder is assigned first, so a previous friend's picture does not stay visible
    /// while the new one downloads or if it fails. A download starts only when "http" appears
    /// anywhere in the URL, and strURL_ must be non-null because IndexOf is called on it.
    /// </summary>
    public void SetFriendPic(UITexture GoalPic_, string strURL_)
    {
        GoalPic_.mainTexture = FBDefaultIcon.mainTexture;
        if (strURL_.IndexOf("http") >= 0)
        {
            // The target texture is passed as user state, so the shared callback knows which
            // widget to update.
            DownloadMgr.instance().DownloadRes(new List<string>() { strURL_ }, DownloadIconCompleted, GoalPic_, false, true, false);
        }
    }

    /// <summary>
    /// Failed paths are ignored, which leaves the placeholder in place. Each successful value is
    /// assigned in turn, so the last one is what shows. A value that is not a Texture2D becomes
    /// null through the as cast.
    /// </summary>
    public void DownloadIconCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        UITexture _TargetUITexture = userState as UITexture;
        if (_TargetUITexture == null) return;
        foreach (object target in successPath.Values)
        {
            _TargetUITexture.mainTexture = (target as Texture2D);
        }
    }

    /// <summary>
    /// The argument is a row index within the stored current page, not a page number. An index at
    /// or past the end returns null.
    /// </summary>
    private FriendData GetFriendData(int iPageIndex_)
    {
        List<FriendData> friendDataList = Singleton<SocialSystem>.instance().getCurrentFriendData();
        if (iPageIndex_ >= friendDataList.Count)
            return null;

        return friendDataList[iPageIndex_];
    }

    private FriendData GetVerifyFriendData(int iPageIndex_)
    {
        List<FriendData> friendDataList = Singleton<SocialSystem>.instance().getCurrentVerifyFriendData();
        if (iPageIndex_ >= friendDataList.Count)
            return null;

        return friendDataList[iPageIndex_];
    }



    /// <summary>
    /// Pet level shows MAX once it reaches the table's Max_Lv. For example, Max_Lv 60 with PetLV 60
    /// shows MAX, and PetLV 59 shows 59.
    /// </summary>
    void SetFriendFunctionUI(GameObject SettingUI_, FriendData SrcFriendData_)
    {
        UILabel[] UILabelList = SettingUI_.GetComponentsInChildren<UILabel>();
        foreach (UILabel TargetLabel in UILabelList)
        {
            switch (TargetLabel.name)
            {
                case "FreindPetLv":
                    if (SrcFriendData_.PetLV < EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", SrcFriendData_.PetID))
                        TargetLabel.text = SrcFriendData_.PetLV.ToString();
                    else
                        TargetLabel.text = "MAX";
                    break;
                case "FriendLv":
                    TargetLabel.text = SrcFriendData_.PlayerLV.ToString();
                    break;
                case "FriendName":
                    TargetLabel.text = SrcFriendData_.FriendName;
                    break;
                case "FriendOnLineTime":
                    int logindaycont = 0;
                    string str = string.Format(Const.m_strMsg_FriendLV, SrcFriendData_.PlayerLV);
                    if (GetFriendLastLoginDay(SrcFriendData_.FriendTime.ToString(), out logindaycont))
                    {
                        str += string.Format(Const.m_strMsg_Last_Login, logindaycont);
                    }
                    TargetLabel.text = str;
                    break;
                case "PetStarNumber":
                    TargetLabel.text = string.Format("[FF0000]{0}[-]", EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", SrcFriendData_.PetID));
                    break;
                default:
                    break;
            }
        }

        UISlicedSprite[] UISlicedSpriteList = SettingUI_.GetComponentsInChildren<UISlicedSprite>();
        foreach (UISlicedSprite TargetSprite in UISlicedSpriteList)
        {
            switch (TargetSprite.name)
            {
                case "FriendPetPicture":
                    TargetSprite.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", SrcFriendData_.PetID);
                    break;
                case "FriendPetPicture_OutLine":
                    // Unlike the list rows, PetID 0 here uses the Quality_Icon of pet row 1
                    // instead of hiding the outline.
                    if (SrcFriendData_.PetID != 0)
                    {
                        SetIconOutLine(TargetSprite, EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", SrcFriendData_.PetID));
                    }
                    else
                        SetIconOutLine(TargetSprite, EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", 1));
                    break;
                default:
                    break;
            }
        }

        UITexture TargetTexture = SettingUI_.GetComponentInChildren<UITexture>();
        SetFriendPic(TargetTexture, SrcFriendData_.IconURL);
    }

    public void BackToMainPage()
    {
        if (FriendMainPage == null)
            return;
        SocialButtonActive(FriendMainPage);
    }

    /// <summary>
    /// Each object with a FriendPetPicture child gets three new widgets. The outline and the star
    /// sit one depth above the picture, and the star-count label sits two above. Their names are
    /// the ones the fill methods look for. Objects without that child are skipped, and calling this
    /// again would add a second set of widgets.
    /// </summary>
    void AddPetOutLine(GameObject[] FriendObjList)
    {
        foreach (GameObject Obj in FriendObjList)
        {
            Transform _PetPicLocalTransform = Obj.transform.FindChild("FriendPetPicture");
            if (_PetPicLocalTransform == null) continue;
            //petOutLine
            UISlicedSprite _TargetPetSprite = NGUITools.AddWidget<UISlicedSprite>(Obj.gameObject);
            _TargetPetSprite.atlas = _PetPicLocalTransform.GetComponent<UISlicedSprite>().atlas;
            _TargetPetSprite.spriteName = "Icon_Normal";
            _TargetPetSprite.transform.position = _PetPicLocalTransform.transform.position;
            _TargetPetSprite.transform.localScale = new Vector3(80f, 80f, 1f);
            _TargetPetSprite.depth = _PetPicLocalTransform.GetComponent<UISlicedSprite>().depth + 1;
            _TargetPetSprite.name = "FriendPetPicture_OutLine";
            //star
            UISlicedSprite _TargetPetStarSprite = NGUITools.AddWidget<UISlicedSprite>(Obj.gameObject);
            _TargetPetStarSprite.atlas = PetStar_Icon.GetComponent<UISlicedSprite>().atlas;
            _TargetPetStarSprite.spriteName = PetStar_Icon.GetComponent<UISlicedSprite>().spriteName;
            _TargetPetStarSprite.transform.position = _PetPicLocalTransform.transform.position;
            // The star and label are offset in local space from the picture, toward its lower
            // left.
            _TargetPetStarSprite.transform.localPosition = new Vector3(_PetPicLocalTransform.transform.localPosition.x - 30f, _PetPicLocalTransform.transform.localPosition.y - 33f, -60);
            _TargetPetStarSprite.transform.localScale = new Vector3(40f, 40f, 1f);
            _TargetPetStarSprite.depth = _PetPicLocalTransform.GetComponent<UISlicedSprite>().depth + 1;
            _TargetPetStarSprite.name = "FriendPetStar";
            //Label
            UILabel _TargetPetStarLabel = NGUITools.AddWidget<UILabel>(Obj.gameObject);
            _TargetPetStarLabel.font = PetStar_Label.GetComponent<UILabel>().font;
            _TargetPetStarLabel.transform.position = _PetPicLocalTransform.transform.position;
            _TargetPetStarLabel.transform.localPosition = new Vector3(_PetPicLocalTransform.transform.localPosition.x - 32f, _PetPicLocalTransform.transform.localPosition.y - 38f, -120);
            _TargetPetStarLabel.transform.localScale = new Vector3(30f, 30f, 1f);
            _TargetPetStarLabel.depth = _PetPicLocalTransform.GetComponent<UISlicedSprite>().depth + 2;
            _TargetPetStarLabel.maxLineCount = 1;
            _TargetPetStarLabel.lineWidth = 30;
            _TargetPetStarLabel.effectStyle = UILabel.Effect.Outline;
            _TargetPetStarLabel.effectColor = Color.white;
            _TargetPetStarLabel.effectDistance = new Vector2(2f, 2f);
            _TargetPetStarLabel.name = "PetStarNumber";
            _TargetPetStarLabel.text = "1";
        }
    }

    /// <summary>
    /// Adds a red, empty rank label to each object with a FriendPicture child. The child must carry
    /// a UITexture, whose depth is used. SetFriendList fills the label through PKDataMgr.
    /// </summary>
    void AddFriendPKRank(GameObject[] FriendObjList)
    {
        foreach (GameObject Obj in FriendObjList)
        {
            Transform _PetPicLocalTransform = Obj.transform.FindChild("FriendPicture");
            if (_PetPicLocalTransform == null) continue;

            UILabel _TargetPetStarLabel = NGUITools.AddWidget<UILabel>(Obj.gameObject);
            _TargetPetStarLabel.font = PetStar_Label.GetComponent<UILabel>().font;
            _TargetPetStarLabel.transform.position = _PetPicLocalTransform.transform.position;
            _TargetPetStarLabel.transform.localPosition = new Vector3(_PetPicLocalTransform.transform.localPosition.x - 23f, _PetPicLocalTransform.transform.localPosition.y + 27f, -120);
            _TargetPetStarLabel.transform.localRotation = new Quaternion(0,0,0.33f,1);
            _TargetPetStarLabel.transform.localScale = new Vector3(25f, 25f, 1f);
            _TargetPetStarLabel.depth = _PetPicLocalTransform.GetComponent<UITexture>().depth + 2;
            _TargetPetStarLabel.maxLineCount = 1;
            _TargetPetStarLabel.lineWidth = 100;
            _TargetPetStarLabel.effectStyle = UILabel.Effect.Outline;
            _TargetPetStarLabel.effectColor = Color.white;
            _TargetPetStarLabel.effectDistance = new Vector2(2f, 2f);
            _TargetPetStarLabel.name = "FriendPKRank";
            _TargetPetStarLabel.color = Color.red;
            _TargetPetStarLabel.text = string.Empty;
        }

    }

    /// <summary>
    /// Only qualities 2 to 6 get an outline sprite from ItemMgr; anything else hides it. For
    /// example, 1 is hidden and 4 is shown.
    /// </summary>
    void SetIconOutLine(UISlicedSprite Sprite, int Quality)
    {
        if (Sprite == null) return;
        if (Quality < 2 || Quality > 6)		//2-6色
        {
            Sprite.enabled = false;
            return;
        }
        Sprite.spriteName = Singleton<ItemMgr>.instance().GetQualitySpriteName(Quality);
        Sprite.enabled = true;
    }

    /// <summary>
    /// Returns false only for null or empty input. Convert.ToDateTime uses the current culture and
    /// throws on text it cannot parse. Convert.ToInt32 rounds the day count to nearest, with halves
    /// going to even: 2.6 days gives 3 and 2.5 gives 2. A time in the future gives a negative
    /// count.
    /// </summary>
    private bool GetFriendLastLoginDay(string TimeForamt, out int DayCount)
    {
        DayCount = 0;
        if (TimeForamt == null || TimeForamt == string.Empty)
            return false;
        DateTime LastLoginTime = Convert.ToDateTime(TimeForamt);
        DayCount = Convert.ToInt32((DateTime.Now - LastLoginTime).TotalDays);
        return true;
    }
}
