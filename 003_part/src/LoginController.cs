using UnityEngine;
using System;

/// <summary>
/// Logs in: first on the platform (Muse), whose session key is the LC code, then on the login
/// web service through WebServices, which stores the session key, game URL, OTP and download URLs.
/// </summary>
public class LoginController
{
	static private LoginController _Instance = null;

	private bool mLoginResult = false;
	/// <summary>A login that follows a lost connection resends the failed calls when it is done.</summary>
	private bool mIsReConnect = false;
	/// <summary>Set while a new OTP is asked for; still set when the last ask failed.</summary>
	private bool mIsGettingOTP = false;
	private string mErrorString = string.Empty;

	static public LoginController Instance
	{
		get
		{
			if (_Instance == null) _Instance = new LoginController();
			return _Instance;
		}
	}

	private LoginController()
	{
		WebServices.Instance.LoginCompleted += LoginCompleted;
		WebServices.Instance.GetOTPCompleted += GetOTPCompleted;
		RegisterEvent();
		// Sends the requests LoginCompleted raises (Net_GetAccountID); it registers for them when made.
		Singleton<PataponNetwork>.instance();
	}

	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Retry_Login, new EventSystemMgr.OnEventCallback(ReceiveRetryLogin));
	}

	/// <summary>
	/// Must run on the main thread the first time, because the platform wrapper creates its
	/// callback object there.
	/// </summary>
	public void TryLogin()
	{
		mLoginResult = false;
		// The platform wrapper is set up once; its callback object is kept across scenes.
		if (muse.Muse.callbackDispatcher == null)
		{
			muse.Muse.initialize();
			muse.Muse.setSessionKeyUpdator(SessionKeyUpdator);
			muse.Muse.setOnGetAwardListener(OnGetAward);
		}
		Debug.Log("[LoginController] doLogin");
		muse.Muse.doLogin(DoLoginCompleted);
	}

	public bool CheckLoginResult()
	{
		return mLoginResult;
	}

	/// <summary>
	/// With a session, only a new OTP is asked for; without one, or when the last ask failed, the
	/// whole login runs again. Either way the failed calls are resent afterwards.
	/// </summary>
	public void TryReConnection()
	{
		mIsReConnect = true;
		if (WebServices.Instance.sessionKey == null || mIsGettingOTP)
		{
			mIsGettingOTP = false;
			TryLogin();
			return;
		}
		mIsGettingOTP = true;
		WebServices.Instance.GetOTP(null);
	}

	public string GetErrorString()
	{
		return mErrorString;
	}

	public void SetErrorString(string strError)
	{
		mErrorString = strError;
	}

	private void ReceiveRetryLogin(string eventName, object[] args)
	{
		TryReConnection();
	}

	private void DoLoginCompleted(muse.CancelableResult result, string error)
	{
		Debug.Log("[LoginController] doLogin result:" + result + ",error:" + error);
		if (result != muse.CancelableResult.success)
		{
			SetErrorString("登入失敗 " + error);
			return;
		}
		WebServices.Instance.updateDomain(muse.Muse.getEnvironment());
		WebServices.Instance.Login(muse.Muse.getSessionKey(), int.Parse(muse.Muse.getAppId()), null);
	}

	/// <summary>
	/// Runs on a web-service thread. A reply without ';' is the login service refusing the code.
	/// </summary>
	private void LoginCompleted(int errorCode, object result, object userState)
	{
		string resultString = (string)result;
		if (errorCode != 0 || resultString.Contains(";") == false)
		{
			SetErrorString("登入失敗 " + resultString);
			return;
		}
		mLoginResult = true;
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, "LoginWriteLog");
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, "Net_GetAccountID");
		FinishReConnection();
	}

	private void GetOTPCompleted(int errorCode, object result, object userState)
	{
		mIsGettingOTP = false;
		FinishReConnection();
	}

	private void FinishReConnection()
	{
		if (mIsReConnect == false) return;
		mIsReConnect = false;
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Game_Start_Reset);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.checkRetryData);
	}

	/// <summary>
	/// The platform asks for the next session key; MuseControler gets a new LC from the game
	/// server and hands it back.
	/// </summary>
	private void SessionKeyUpdator(muse.Muse.UpdateSessionKeyCallback callback)
	{
		MuseControler.instance().sessionKeyCallback = callback;
		MuseControler.instance().updateLCFlag = true;
	}

	/// <summary>
	/// Gems bought on the platform's purchase page are given on the server; read them back.
	/// </summary>
	private void OnGetAward()
	{
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SynGemNumber);
	}
}
