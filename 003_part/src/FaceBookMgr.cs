/*
 * Queues and sends Facebook posts and invites on Android from one persistent object that callers
 * reach through a static accessor. Callers hand in image posts, message-with-link posts or
 * invites. When no session is valid, the request is stored in a list and a login is started, and
 * Update polls the session every frame, sending the head of each list once the session is valid.
 * Image posts instead run a per-frame state machine that logs in, asks for publish permissions,
 * waits for them and then posts one image, and the completion callback restarts the machine while
 * images remain. Each list is drained from index 0, so entries go out in the order they were
 * added.
 */
using UnityEngine;
using System.Collections.Generic;

public class FaceBookMgr : MonoBehaviour {

    #region singleton pattern

    //singleton instance
    static FaceBookMgr mInstance;

    /// <summary>
    /// Returns null until Awake has run. If more than one instance wakes, the one whose Awake ran
    /// last is returned.
    /// </summary>
    public static FaceBookMgr instance()
    {
        return mInstance;
    }

    #endregion

    #region instance var

    //state machine
    FBState mState;

    /// <summary>
    /// Counts Update frames spent in VerifyPermit without the publish permission. It rises once per
    /// frame, so its limit is measured in frames, not seconds.
    /// </summary>
    int PermissionTrail = 0;

    /// <summary>
    /// Values follow the order the machine steps through: Logout, Login, CheckSession,
    /// VerifyPermit, DoSomething. NoCmd means idle, and Update returns early on it.
    /// </summary>
    enum FBState
    {
        NoCmd = -1,
        Logout = 0,          //logout
        Login,               //login
        CheckSession,        //verify session was valid
        VerifyPermit,        //verify permission
        DoSomething          //get or post some info
    }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        mInstance = this;
        // Keeps the object across scene loads so the queues and the session polling survive them.
        DontDestroyOnLoad(this);
    }
    // Use this for initialization
    void Start () {
        mState = FBState.NoCmd;
    }

    /// <summary>
    /// Set from outside. While it is true, Update polls the session and, once the session is valid,
    /// calls FBCallMe.QueryFBFriend once and clears the flag.
    /// </summary>
    public bool WaitLoginFlag  = false;

    /// <summary>
    /// Set when an invite is queued or more remain. Update acts on it only while the session is
    /// valid, so entries wait in the list until login completes.
    /// </summary>
    bool RequestLoginFalg = false;
    bool RequestWordAndLinkFlag = false;

    /// <summary>
    /// IsOnlyInvite picks the dialog in __FBInvite: true shows the app request dialog, false shows
    /// the feed dialog.
    /// </summary>
    struct FB_InviteData
    {
        public List<string> FBID;
        public string message;
        public string FBTitle;
        public bool IsOnlyInvite;
    }

    List<FB_PoWordAndLinkData> FB_PoWordAnkLinkList = new List<FB_PoWordAndLinkData>();
    class FB_PoWordAndLinkData
    {
        public string message = string.Empty;
        public string link = string.Empty;
    }

    List<FB_InviteData> FB_InviteDataList = new List<FB_InviteData>();
	// Update is called once per frame
	void Update () {

        if (WaitLoginFlag)
        {            
            if (FacebookAndroid.isSessionValid())
            {
                FBCallMe.QueryFBFriend();
                WaitLoginFlag = false;
            }
        }

        if (RequestLoginFalg)
        {
            if (FacebookAndroid.isSessionValid())
            {
                // At most one queued invite is sent per frame. The flag is cleared first and
                // __FBInvite sets it again while entries remain, so the rest go out one per frame.
                RequestLoginFalg = false;
                if (FB_InviteDataList.Count > 0)
                {
                    __FBInvite(FB_InviteDataList[0].FBID, FB_InviteDataList[0].message, FB_InviteDataList[0].FBTitle, FB_InviteDataList[0].IsOnlyInvite);
                    FB_InviteDataList.RemoveAt(0);
                }
            }
        }

        if (RequestWordAndLinkFlag)
        {
            if (FacebookAndroid.isSessionValid())
            {
                // Cleared before sending. __FBPostMessageAndLink sets it again while entries
                // remain, so queued posts go out one per frame.
                RequestWordAndLinkFlag = false;
                if (FB_PoWordAnkLinkList.Count > 0)
                {
                    __FBPostMessageAndLink(FB_PoWordAnkLinkList[0].message, FB_PoWordAnkLinkList[0].link);
                    FB_PoWordAnkLinkList.RemoveAt(0);
                }                
            }
        }

        if (mState == FBState.NoCmd)
            return;

        switch(mState)
        {
            // Logout only moves to Login, so each run spends one frame here before any login call.
            case FBState.Logout:
                mState = FBState.Login;
                break;
            case FBState.Login:
                // Requests read permission first when logged out. Either way the machine moves to
                // CheckSession, which waits for the session to be valid.
                if (!FacebookAndroid.isSessionValid())
                {
                    FacebookAndroid.loginWithReadPermissions(new[] { "email" });
                    mState = FBState.CheckSession;
                }
                else
                {
                    mState = FBState.CheckSession;
                }
                break;
            case FBState.CheckSession:

                // Stays in CheckSession frame after frame until the session is valid, then asks
                // for publish permissions with friends as the audience.
                if(FacebookAndroid.isSessionValid())
                {
                    //ask permission
                    FacebookAndroid.reauthorizeWithPublishPermissions(new[] { "publish_actions", "publish_stream" },
                        FacebookSessionDefaultAudience.FRIENDS);

                    mState = FBState.VerifyPermit;
                }
                
                break;
            case FBState.VerifyPermit:
                bool bIsHasPer = false;

                // Only publish_actions is looked for. Finding it moves the machine to DoSomething
                // and stops the scan.
                List<object> Write_Per_Ary = FacebookAndroid.getSessionPermissions();
                foreach (object PermitName in Write_Per_Ary)
                {
                    if (PermitName.ToString() == "publish_actions")
                    {
                            bIsHasPer = true;
                            Debug.Log("FBState.Has Permit!!!!");
                            mState = FBState.DoSomething;
                        break;  
                    }
                }                
                if (!bIsHasPer)
                {
                    PermissionTrail++;
                    // Gives up after 50000 frames without the permission: shows an alert, goes
                    // idle and resets the count. Queued images stay in the list.
                    if (PermissionTrail >= 50000)
                    {
                        EtceteraAndroid.showAlert("貼文失敗", "請重試一次", "確定");
                        mState = FBState.NoCmd;
                        PermissionTrail = 0;
                    }
                }
                
                break;

            case FBState.DoSomething:
                //Post Something here.
                if(FacebookAndroid.isSessionValid())
                {
					// Posts only the head image. mState becomes NoCmd right after, and
					// completionImgHandler decides whether to run the machine again.
					if(FB_poDataList.Count != 0)
					{
						_PoImgAndWord(FB_poDataList[0].Word,FB_poDataList[0].ImgByte);
                		FB_poDataList.RemoveAt(0);
					}
                }
                mState = FBState.NoCmd;
            break;
        }

	}

    public void SendQueryFBFriend()
    {
        FBCallMe.GetNewFriends();
    }

	private struct FB_poData{
		public string Word;
		public byte[] ImgByte;
	}
	List<FB_poData> FB_poDataList = new List<FB_poData>();
	/// <summary>
	/// Appends to the image list and sets the machine to Logout even if a run is already in
	/// progress. Every call therefore goes through login and the permission checks again.
	/// </summary>
	public void PoImgAndWord(string Word, byte[] ImgBytes){
		FB_poData Temp = new FB_poData();
		Temp.Word = Word;
		Temp.ImgByte = ImgBytes;
		FB_poDataList.Add(Temp);
		mState = FBState.Logout;
	}
	
	/// <summary> 貼圖片文 </summary>
	private void _PoImgAndWord(string Word, byte[] ImgBytes)
	{
		Debug.Log("_PoImgAndWord Word = " + Word);
		// The result arrives in completionImgHandler, which looks at the list after this entry has
		// been removed.
		Facebook.instance.postImage(ImgBytes, Word, completionImgHandler);
	}

	private void completionImgHandler(string error, object result)
	{
		Debug.Log(string.Format("completionImgHandler : {0}/{1:H:m:s}", error, System.DateTime.Now));
		Debug.Log(string.Format("result : {0}", result));

		// The posted entry was already removed in DoSomething. On error mState is left as it is,
		// so nothing retries the post from here.
		if(error != null)
		{
			Debug.LogError(error);
			return;
		}
		// On success, if no entry is left, the machine goes idle. Otherwise it restarts from
		// Logout, and the next post runs through login and permission again.
		if(FB_poDataList.Count != 0){
			mState = FBState.Logout;
		}else{
			mState = FBState.NoCmd;
		}
	}

    public void FBPostMessageAndLink(string Message, string strLink = "")
    {
        Debug.Log("FBPostMessageAndLink!!!!! ");
        // With a valid session the post is sent at once and nothing is queued. Otherwise a login
        // is started and Update sends the queued entry once the session is valid.
        if (!FacebookAndroid.isSessionValid())
        {
            FacebookAndroid.login();

            FB_PoWordAndLinkData PoMessage = new FB_PoWordAndLinkData();
            PoMessage.message = Message;
            PoMessage.link = strLink;
            FB_PoWordAnkLinkList.Add(PoMessage);

            RequestWordAndLinkFlag = true;
        }else
        {
            __FBPostMessageAndLink(Message, strLink);
        }
    }

    void __FBPostMessageAndLink(string Message, string strLink = "")
    {
        // Only an empty string is replaced with the default link from StringMap. A null link is
        // passed on as it is.
        if(strLink == string.Empty)
        {
            strLink = StringMap.instance().Get("FB_DEFAULT_LINK");
        }

        Facebook.instance.postMessageWithLinkAndLinkToImage(Message,
                                                            StringMap.instance().Get("FB_WWW"),
                                                            StringMap.instance().Get("FB_GameName"),
                                                            strLink, 
                                                            string.Empty /*String.Empty for Image*/,
                                                            completionHandler);

        // Sets the queue flag again while entries remain, so Update sends the next post on a later
        // frame.
        if (FB_PoWordAnkLinkList.Count > 0)
        {
            RequestWordAndLinkFlag = true;
        }
    }
    // this is just to show some debugging in the console; this really isn't necessary for normal use of Facebook
    void completionHandler(string error, object result)
    {
        Debug.Log(string.Format("completionHandler : {0}",error));
        Debug.Log(string.Format("result : {0}",result));

    }

    /// <summary>
    /// Queues a feed-dialog invite and starts a login when logged out, or shows the dialog at once
    /// otherwise.
    /// </summary>
    public void FBInviteOnWall(List<string> FBID, string message, string FBTitle)
    {
        if (!FacebookAndroid.isSessionValid())
        {
            FacebookAndroid.login();



            FB_InviteData data = new FB_InviteData();
            data.FBID = FBID;
            data.FBTitle = FBTitle;
            data.message = message;
            data.IsOnlyInvite = false;
            FB_InviteDataList.Add(data);

            RequestLoginFalg = true;
        }
        else
        {
            __FBInvite(FBID, message, FBTitle, false);
        }

    }

    /// <summary>
    /// Same as FBInviteOnWall, but marks the entry as an app request, so the dialog goes to every
    /// ID in the list.
    /// </summary>
    public void FBInvite(List<string> FBIDList, string message, string FBTitle)
    {
        if (!FacebookAndroid.isSessionValid())
        {
            FacebookAndroid.login();

            FB_InviteData data = new FB_InviteData();
            data.FBID = FBIDList;
            data.FBTitle = FBTitle;
            data.message = message;
            data.IsOnlyInvite = true;
            FB_InviteDataList.Add(data);

            RequestLoginFalg = true;
        }
        else
        {
            __FBInvite(FBIDList, message, FBTitle,true);
        }
    }

    void __FBInvite(List<string> FBID, string message, string FBTitle, bool IsOnlyInvite)
    {

       // Serializes the ID list to a JSON array for the app request dialog's recipient field.
       string strFBID = Json.Serialize(FBID);

       Dictionary<string, string> DictAppRequest, DictFeed;
        if (IsOnlyInvite)
        {
            DictAppRequest = new Dictionary<string, string>
            {
                {"to",strFBID},
                {"message", message},
                {"data", "123"},
                {"title", FBTitle},
                {"frictionless","1"}
            };
            //Simple Invite フレンドダイアログを表示 
            FacebookAndroid.showDialog("apprequests", DictAppRequest);
        }
        else
        {
            //Invite on Facebook Wall, Send Over game site address
            DictFeed = new Dictionary<string, string>
            {
                {"to",FBID[0]},
                {"link","http://www.game-portal.example/Games/Mobile/te/index.aspx"},
                {"data", "123"},
                {"picture", "http://www.game-portal.example/graphics/games/images/meta_img/pic_te.gif"},
                {"title", FBTitle},
                {"description",message},
                {"frictionless","1"}
            };
            // The feed dialog is addressed only to the first ID. An empty list throws when FBID[0]
            // is read, before the dialog opens.
            FacebookAndroid.showDialog("feed", DictFeed);
        }

        
        // Same chaining as the message queue: Update sends the next queued invite on a later
        // frame.
        if (FB_InviteDataList.Count > 0)
        {
            RequestLoginFalg = true;
        }
    }

    /// <summary>
    /// Reports the current session state only and does not start a login.
    /// </summary>
    public bool FBLoginValid()
    {
        return FacebookAndroid.isSessionValid();
    }

    #endregion
}
