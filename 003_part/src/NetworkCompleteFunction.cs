using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Where web-service errors end up: the per-call Result check of the handlers and the transport
/// errors of GameService. It lives on a persistent object, and each frame it runs the events
/// raised on the web-service threads and sends the next queued login protocol.
/// </summary>
public class NetworkCompleteFunction : MonoBehaviour
{
	static private NetworkCompleteFunction _Instance = null;

	/// <summary>
	/// Methods whose -1001 is not shown to the player (logs and reports the player does not wait
	/// for). ActionModify does not time them either.
	/// </summary>
	public List<string> listIgnoreMethodName1001 = new List<string>() { "LoginWriteLog", "GM_ReportCriticalLog", "GM_ReportAnalyzeLog", "GM_ReportDeadLog", "GM_ReportPlayerDevice" };

	static public NetworkCompleteFunction Instance
	{
		get
		{
			if (_Instance == null)
			{
				GameObject obj = new GameObject("__NetworkCompleteFunction__");
				DontDestroyOnLoad(obj);
				_Instance = obj.AddComponent<NetworkCompleteFunction>();
			}
			return _Instance;
		}
	}

	void Update()
	{
		// Replies arrive on worker threads and only queue their events; they are run here, on the
		// main thread.
		while (Singleton<EventSystemMgr>.instance().DoEvent())
		{
		}
		Singleton<LoginProtocolMgr>.instance().CheckReportProtocol();
		Singleton<PKTeamInfo>.instance().ChkWaitingQueue();
	}

	/// <summary>
	/// true when the reply carries an error, which is then shown. A reply without "Result" counts
	/// as success. customMsg, when not empty, is shown instead of the server's "Msg" (or its ErrorMap text).
	/// </summary>
	public bool CheckServerError(Dictionary<string, object> result, string customMsg = null)
	{
		if (result == null)
		{
			Debug.LogError("[NetworkCompleteFunction] reply is not a JSON object");
			return true;
		}
		if (!result.ContainsKey("Result"))
		{
			return false;
		}

		int iResult = Convert.ToInt32(result["Result"]);
		if (iResult == 0)
		{
			return false;
		}

		string strMsg = customMsg;
		if (string.IsNullOrEmpty(strMsg))
		{
			strMsg = result.ContainsKey("Msg") && result["Msg"] != null ? result["Msg"].ToString() : string.Format("錯誤代碼 {0}", iResult);
			// The server names some errors by their ErrorMap key, as the purchase replies do (BuyMgr).
			string mapped = ErrorMap.instance().Get(strMsg);
			strMsg = mapped != string.Empty ? mapped : strMsg;
		}
		ShowServerError(iResult, strMsg, "發生問題");
		return true;
	}

	public void ShowServerError(int code, string msg, string title)
	{
		Debug.Log(string.Format("[ServerError] {0} {1}", code, msg));
		Singleton<MessageUIMgr>.instance().OpenMessage(title, msg, string.Empty);
	}

	/// <summary>
	/// Called by GameService when a call fails (see NetErrorCode). Raises Event_Network_Error
	/// (code, method name), marks a queued login protocol for resending, and shows a message whose
	/// keyword tells MessageUIMgr what to do when the player confirms.
	/// </summary>
	public void CheckErrorCodeType(int errorCode, string message, string methodName)
	{
		Debug.Log(string.Format("[NetworkError] {0} {1} {2}", methodName, errorCode, message));
		if (errorCode == (int)NetErrorCode.APBE_Exception_Server_Unknown && listIgnoreMethodName1001.Contains(methodName))
		{
			return;
		}

		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Network_Error, errorCode, methodName);
		Singleton<LoginProtocolMgr>.instance().SetErrorProcotol(methodName);

		// Timeouts and resends that gave up.
		if (errorCode == (int)NetErrorCode.APBE_Exception_Retry_TimeOut || errorCode == (int)NetErrorCode.APBE_Exception_Error_Unreadable)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Network_Retry_Three_Time, methodName);
		}

		bool bServerCode = errorCode != (int)NetErrorCode.APBE_Exception_Retry_TimeOut && (errorCode > (int)NetErrorCode.APBE_Exception_Server_Unknown || errorCode < (int)NetErrorCode.APBE_Exception_No_Network);
		if (methodName == "Login")
		{
			if (errorCode == (int)NetErrorCode.APBE_Exception_No_Network)
			{
				Singleton<MessageUIMgr>.instance().OpenMessage("無法連線", string.Format("無法連線到伺服器\n請檢查網路連線後\n再重新啟動遊戲\n({0})", errorCode), "StartNoNetWork");
			}
			else if (bServerCode)
			{
				// The login service only checks the platform's code and the app version.
				Singleton<MessageUIMgr>.instance().OpenMessage("版本過舊", string.Format("遊戲版本過舊\n請更新至最新版本\n({0})", errorCode), "VersionIsOld");
			}
			else
			{
				Singleton<MessageUIMgr>.instance().OpenMessage("連線發生異常", string.Format("連線發生異常\n請檢查網路連線正常後\n再按確認重連\n({0})", errorCode), "NetWorkError");
			}
		}
		else if (errorCode == (int)NetErrorCode.APBE_Exception_Server_Unknown && methodName == "EndBattle")
		{
			Singleton<MessageUIMgr>.instance().OpenMessage("連線發生異常", string.Format("連線發生異常\n請按確認重連\n({0})", errorCode), "NetWorkErrorEndBattle1001");
		}
		else if (bServerCode)
		{
			// The game server refused the session: log in again.
			Singleton<MessageUIMgr>.instance().OpenMessage("連線中斷", string.Format("連線已中斷\n請按確認重新登入\n({0})", errorCode), "NetWorkError_Logout");
		}
		else
		{
			Singleton<MessageUIMgr>.instance().OpenMessage("連線發生異常", string.Format("連線發生異常\n請檢查網路連線正常後\n再按確認重連\n({0})", errorCode), "NetWorkError");
		}
	}

	public void GM_DeletePlayer()
	{
		WebServices.Instance.mGameService.GM_DeletePlayerAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
}
