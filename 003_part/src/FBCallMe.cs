/*
 * Finds the player's Facebook friends who don't use the app, hands them to the social system, and
 * opens app-request dialogs. GetNewFriends resets the retry count and acts only when
 * SocialSystem's refresh flag is set. It then stamps today's date in the save file and either
 * starts a login or runs QueryFBFriend. The graph request's callback either retries up to a limit,
 * or passes each friend's uid and name to SocialSystem, rebuilds the recommend list and fires the
 * UI update event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FBCallMe
{
    /// <summary>
    /// Failed queries counted since the last GetNewFriends call; RetryQuery stops retrying once
    /// this reaches 3.
    /// </summary>
    private static int RetryCounter = 0;

    private static void completionHandlerGF2(string error, object result)
    {
        if ((error != null))
        {
            Debug.Log(("##### : " + error));
            Debug.Log(("result : " + result));
            RetryQuery();
        }
        else
        {
            Prime31.Utils.logObject(result);
            var jdata = Prime31.Json.jsonEncode(result);
            Debug.Log(("##### :" + jdata));
            // The result is re-encoded to JSON with Prime31 and parsed back with Json, so the
            // friend rows are read as a list under "data", each a dictionary holding uid and name.
            var jObj = Json.Deserialize(jdata) as Dictionary<string, object>;
            List<object> data = jObj["data"] as List<object>;
            foreach (object temp in data)
            {
                Dictionary<string, object> item = temp as Dictionary<string, object>;
                Singleton<SocialSystem>.instance().CollectFBData(item["uid"].ToString(), item["name"].ToString());
            };

            Singleton<SocialSystem>.instance().SetRecommandList();
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Update_FBRecommendUI);
        }
    }

    private static void RetryQuery()
    {
        RetryCounter += 1;
        Debug.Log(("RetryQuery : " + RetryCounter));
        // Starting from GetNewFriends (counter 0), the first two errors raise it to 1 and 2 with a
        // retry each, and the third error stops, so at most three requests run.
        if (RetryCounter >= 3)
        {
            return;
        }
        QueryFBFriend();
    }

    public static void QueryFBFriend()
    {
        Debug.Log(("QueryFBFriend : " + FacebookAndroid.isSessionValid()));

        Facebook.instance.graphRequest("fql?q=SELECT+uid,name+FROM+user+WHERE+uid+IN+(SELECT+uid2+FROM+friend+WHERE+uid1+=+me())+AND+is_app_user+=+0", completionHandlerGF2);
    }

    public static void GetNewFriends()
    {
        RetryCounter = 0;
        bool IsFirsInvite = false;
        if (!ClientSaveFile.instance().HasKey("GetInviteFBFriendsData_Time"))
        {

            ClientSaveFile.instance().SetString("GetInviteFBFriendsData_Time", DateTime.Now.ToString("yyMMdd"));
            IsFirsInvite = true;
        }

        int lastTime = int.Parse(ClientSaveFile.instance().GetString("GetInviteFBFriendsData_Time"));
        int nowTime = int.Parse(DateTime.Now.ToString("yyMMdd"));

        if (Singleton<SocialSystem>.instance().m_RefreshListFlag)
        {
            ClientSaveFile.instance().SetString("GetInviteFBFriendsData_Time", DateTime.Now.ToString("yyMMdd"));
            if (!FacebookAndroid.isSessionValid())
            {
                FacebookAndroid.login();
                FaceBookMgr.instance().WaitLoginFlag = true;
            }
            else
            {
                QueryFBFriend();
            }
        }
    }

    public static void PushToFBID(string FBID, string message, string FBTitle)
    {
        Dictionary<string, string> dict;
        dict = new Dictionary<string, string>();
        dict.Add("to", FBID);
        dict.Add("message", message);
        dict.Add("data", "機密資料");
        dict.Add("title", FBTitle);

        FacebookAndroid.showDialog("apprequests", dict);
    }
}
