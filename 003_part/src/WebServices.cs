/*
 * A lazily created singleton that wraps a login service and a game service, and keeps the session
 * key, OTP, download URLs and origin code that they return. Login splits the semicolon-separated
 * login reply into these fields and points the game service at the URL it contains. GetOTP then
 * refreshes the OTP using the stored session key and OTP. Replies are passed on through
 * LoginCompleted or GetOTPCompleted, so callers should subscribe before making a call.
 */
using System;
using System.Net.Security;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

// Web Service implement class.
public class WebServices 
{
	public delegate void networkCallback(int errorCode,object result,object userState);
	public event networkCallback LoginCompleted;
	public event networkCallback GetOTPCompleted;
	
	static private WebServices _Instance = null;
	public LoginService mLoginService;
	public GameService mGameService;
	private string mSessionKey;
	private string mOTP;
	private string[] mDLUrl;
	private int mComeFrom;
	private bool mLoginEventAdd;
	private bool mGetOTPEventAdd;
	
	private string version;
	
	public WebServices()
	{
		mLoginService = new LoginService();
		mGameService = new GameService();
		
		Debug.Log("Mobile mode");
		mLoginService.Url = Environment.GetEnvironmentVariable("GAME_LOGIN_URL") ?? "http://10.51.1.3/WebService/LoginService.asmx";
	}
	
	public string sessionKey
	{
		get
		{
			return mSessionKey;
		}
	}
	
	public string OTP
	{
		get
		{
			return mOTP;
		}
	}
	
	public string[] DLUrl
	{
		get
		{
			return mDLUrl;
		}
	}
	
	public int ComeFrom
	{
		get
		{
			return mComeFrom;
		}
	}
	
	/// <summary>
	/// Domains 0, 1 and 2 select fixed login URLs, and any other value keeps the current one.
	/// GAME_LOGIN_URL, when set, overrides either choice. This method also caches the app version
	/// that Login sends.
	/// </summary>
	public void updateDomain( int domain )
	{
		version = muse.Muse.getAppVersion();		
		Debug.Log("Domain:" + domain + ",version:" + version);
		if(domain == 0)
		{
			mLoginService.Url = "http://10.51.1.3/WebService/LoginService.asmx";
		}
		if(domain == 1)
		{
			mLoginService.Url = "http://ntserver.game.example/LoginService/LoginService.asmx";
		}
		if(domain == 2)
		{
			mLoginService.Url = "http://te.game.example/LoginService/LoginService.asmx";
		}
		mLoginService.Url = Environment.GetEnvironmentVariable("GAME_LOGIN_URL") ?? mLoginService.Url;
	}

	static public void CreateInstance()
	{
		if (_Instance != null) return;
		
		_Instance = new WebServices();
		
		System.Net.ServicePointManager.Expect100Continue = false;
		
		// The validation callback is set process-wide, so it applies to every connection made
		// through ServicePointManager.
		ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(Validator);

		if(_Instance == null)
		{
			Debug.LogError("ERROR: failed to create an instance : " + typeof(WebServices));
		}
	}
	
	static public WebServices Instance
	{
		get
		{
			if (_Instance == null) CreateInstance();
			// Every access, including ones where the instance already exists, marks DirtyDataMgr
			// as having a network action.
			Singleton<DirtyDataMgr>.instance().IsNetworkAction = true;
			return _Instance;
		}
	}
	
	static public bool Validator(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
        return sslPolicyErrors == SslPolicyErrors.None;
	}
	
	public void Login( string LCCode, int AppID, object userObject)
	{
		Debug.Log("Login URL:" + mLoginService.Url + ",AppID:" + AppID + ",version:" + version );
		Debug.Log("Login LCCode length:" + (LCCode == null ? 0 : LCCode.Length));
		Debug.Log("Login start " + DateTime.Now.ToString());
		if( mLoginEventAdd == false )
		{
			mLoginEventAdd = true;
			// The handler is attached only once, so repeated Login calls raise LoginCompleted a
			// single time for each reply.
			mLoginService.LoginCompletedEX += (int errorCode, object result, object userState) => {
				Debug.Log("login result 1:" + errorCode + ",userState:" + userState);
				string resultString = (string)result;
				if( errorCode == 0 && resultString.Contains(";") )
				{
					// For example, the reply "k;u;o;a|b;3" gives session key k, game URL u, OTP o,
					// download URLs a and b, and ComeFrom 3.
					string[] resArry = resultString.Split( ';' );
					mSessionKey = resArry[0];
					mGameService.Url = resArry[1];
					mOTP = resArry[2];
					mDLUrl = resArry[3].Split( '|' );
					mComeFrom = Int32.Parse( resArry[4] );
				}
				// This also fires on failure, so subscribers must check errorCode.
				LoginCompleted(errorCode, result, userState);
            };
		}
		mLoginService.LoginAsyncEX( LCCode, AppID, version, userObject);
	}
	
	public void GetOTP( object userObject )
	{
		Debug.Log("GetOTP start");
		if( mGetOTPEventAdd == false )
		{
			mGetOTPEventAdd = true;
			mGameService.CBToGetNewOTPCompletedEX += (int errorCode, object result, object userState) => {
				Debug.Log("GetOTP result:" + errorCode + ",userState:" + userState);
				if( errorCode == 0 )
				{
					mOTP = (string)result;
				}
				GetOTPCompleted(errorCode, result, userState);
			};
		}
		// A successful reply replaces OTP, and that new OTP is what the next call sends.
		mGameService.CBToGetNewOTPAsyncEX( sessionKey, OTP, userObject);
	}
}
