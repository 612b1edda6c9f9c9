// Stand-in for the Muse platform's Java classes com.dalverex.muse.unity.UnityHelper and com.dalverex.muse.Muse (reached through AndroidJavaClass.CallStatic).
using System;
using System.Globalization;
using UnityEngine;

namespace MuseStandIn
{
	public static class MusePlatform
	{
		/// <summary>Settings the platform hands the app (Muse.getAppId reads "appId").</summary>
		public const string AppId = "33001";
		public const string AppVersion = "1.0.0";
		/// <summary>0 = the environment whose login URL GAME_LOGIN_URL replaces.</summary>
		public const int Environment = 0;

		/// <summary>
		/// false: the purchase page opens nothing and no payment is reported. Only a test sets it
		/// to true; the next openPurchaseWindow then reports an award to the game's award listener.
		/// </summary>
		public static bool PurchasePaid = false;

		/// <summary>How many times the game opened the purchase page (for the hosts to read back).</summary>
		public static int PurchaseWindowOpened;

		/// <summary>The platform's session key: empty until doLogin, then MuseSignIn.LoginCode.</summary>
		public static string SessionKey = string.Empty;

		private const string DispatcherObject = "__muse_callback_dispatcher__";
		private static int awardListenerId = -1;

		/// <summary>Registers both Java classes with the engine stand-in.</summary>
		public static void Install()
		{
			EngineHost.RegisterJavaClass("com.dalverex.muse.unity.UnityHelper", UnityHelper);
			EngineHost.RegisterJavaClass("com.dalverex.muse.Muse", Muse);
			EngineHost.RegisterJavaClass("com.dalverex.muse.Muse$IUpdateSessionKeyCallback", UpdateSessionKeyCallback);
		}

		[System.Runtime.InteropServices.DllImport("muse")]
		private static extern void requestSessionKey();

		/// <summary>The platform asks the game for the next session key (through the native updator); the answer comes back to onComplete.</summary>
		public static void RequestSessionKey()
		{
			requestSessionKey();
		}

		/// <summary>The game's answer to a session-key request: onComplete(callback object, new key).</summary>
		private static object UpdateSessionKeyCallback(string method, object[] args)
		{
			if (method == "onComplete")
			{
				SessionKey = args[1] as string;
			}
			return null;
		}

		private static object UnityHelper(string method, object[] args)
		{
			switch (method)
			{
				case "doLogin":
					// args: kind 0, callback id
					SessionKey = MuseSignIn.LoginCode;
					Send("onLoginComplete", "{\"id\":" + Id(args) + ",\"status\":0,\"error\":\"\"}");
					return null;
				case "doLogout":
					SessionKey = string.Empty;
					Send("onLogoutComplete", "{\"id\":" + Id(args) + ",\"status\":0,\"error\":\"\"}");
					return null;
				case "setOnGetAwardListener":
					awardListenerId = Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
					return null;
				default:
					// initialize, setSessionKeyUpdator, attachMenubar, the other listeners: accepted.
					return null;
			}
		}

		private static object Muse(string method, object[] args)
		{
			switch (method)
			{
				case "getAppVersion":
					return AppVersion;
				case "getEnvironment":
					return Environment;
				case "getSettingsString":
					return "{\"appId\":\"" + AppId + "\"}";
				case "getSessionKey":
					return SessionKey;
				case "setSessionKey":
					SessionKey = (string)args[0];
					return null;
				case "hasNetwork":
					return true;
				case "openPurchaseWindow":
					// Opens nothing. Paid only when a test said so.
					PurchaseWindowOpened++;
					if (PurchasePaid && awardListenerId >= 0)
					{
						Send("onGetAward", "{\"id\":" + awardListenerId + "}");
					}
					return null;
				default:
					// Menubar calls, backToLobby, onDestroy: accepted, nothing to show.
					return null;
			}
		}

		private static string Id(object[] args)
		{
			return Convert.ToInt32(args[1], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// As the Java side's UnitySendMessage: by name to the wrapper's dispatcher object, on the
		/// main thread at the next frame.
		/// </summary>
		private static void Send(string message, string json)
		{
			EngineHost.Post(() =>
			{
				GameObject dispatcher = GameObject.Find(DispatcherObject);
				if (dispatcher != null)
				{
					dispatcher.SendMessage(message, json);
				}
			});
		}
	}
}
