using System;
using System.IO;
using UnityEngine;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace muse
{
    /// <summary>
    /// Provide whole-app functions, such as login, set environment variables.
    /// 
    /// @ingroup Main
    /// </summary>
    public class Muse
    {
        /// <summary>
        /// Updates the current user's sessionkey.
        /// 
        /// @deprecated
        /// </summary>
        /// <param name="callback">the callback.</param>
        public delegate void SessionKeyUpdator(UpdateSessionKeyCallback callback);

        /// <summary>
        /// Updates the current user's sessionkey callback.
        /// 
        /// @deprecated
        /// </summary>
        /// <param name="key">the new key that uesd to update the current sessionkey(empty string/ null means this key is invalid).</param>
        public delegate void UpdateSessionKeyCallback(string key);


        /// <summary>
        /// Callback defined by plugin for platform to callback
        /// with unified entry point.
        /// </summary>
        /// <param name="obj">Call back defined by platform.</param>
        private delegate void _SessionKeyUpdator(IntPtr obj);

        /// <summary>
        /// HTTP methods that supported by Facebook API
        /// 
        /// @ingroup Main
        /// </summary>
        public enum HttpMethod
        {
            /// <summary>
            /// The HTTP GET.
            /// </summary>
            GET,
            /// <summary>
            /// The HTTP POST.
            /// </summary>
            POST,
            /// <summary>
            /// The HTTP DELETE.
            /// </summary>
            DELETE
        }

        /// <summary>
        /// A callback to deal with doLogin result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void doLoginCallback(CancelableResult result, string error);
        /// <summary>
        /// A callback to deal with doLogout result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void doLogoutCallback(SimpleResult result, string error);
        /// <summary>
        /// A callback to deal with get pushNotificationId result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void getPushNotificationIdCallback(SimpleResult result, string error, string id);

        /// <summary>
        /// A callback to deal with facebook getMe by me result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void facebookGetMeCallback(CancelableResult result, string error, string response);
        /// <summary>
        /// A callback to deal with facebook getFriends result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void facebookGetFriendsCallback(CancelableResult result, string error, string response);
        /// <summary>
        /// A callback to deal with facebook post feed (story) result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void facebookFeedCallback(CancelableResult result, string error, string postId);
        /// <summary>
        /// A callback to deal with facebook app request result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void facebookAppRequestCallback(CancelableResult result, string error, string request, string to);
        /// <summary>
        /// A callback to deal with facebook update score result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void facebookUpdateScoreCallback(SimpleResult result, string error);
        /// <summary>
        /// A callback to deal with facebook delete score result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void facebookDeleteScoreCallback(SimpleResult result, string error);
        /// <summary>
        /// A callback to deal with facebook graph API result.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void facebookGraphApiCallback(CancelableResult result, string error, string response);


        // separate OnGetAward/OnLogout/ callback according to Android/iOS
        /// <summary>
        /// Listener for on get award.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void onGetAwardListener();
        /// <summary>
        /// Listener for on network error.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void onNetworkErrorListener();
        /// <summary>
        /// Listener for on logout.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void onLogoutListener();
        /// <summary>
        /// Listener for on callback.
        /// This listener is invoked when MusePopupBrowser callback
        /// from native to c#, and let developers deal with callback
        /// by its name and data.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void onCallbackListener(string name, string param);

        /// <summary>
        /// A runnable.
        /// 
        /// @ingroup Main
        /// </summary>
        public delegate void runnable();


        /// <summary>
        /// This is only an reference to object which execute dll's callback.
        /// 
        /// @ingroup Main
        /// </summary>
        public static MuseCallbackBehaviour callbackDispatcher;
        /// <summary>
        /// Main thread ID
        /// </summary>
        private static int mainThreadId;
        /// <summary>
        /// Handle sessionkey update.
        /// </summary>
        private static SessionKeyUpdator sessionKeyUpdator = null;
        // Held here so the pointer handed to native code stays valid after the call.
        private static _SessionKeyUpdator sessionKeyUpdatorProxyRef = sessionKeyUpdatorProxy;

        /// <summary>
        /// Set the muse callback dispatcher.
        /// 
        /// @param[in] dispatcher used to wrap native callback to c# callback
        /// </summary>
        /// <param name="dispatcher">Dispatcher.</param>
        [DllImport("muse", EntryPoint = "setMuseCallbackDispatcher")]
        private static extern void setMuseCallbackDispatcher(MuseCallbackBehaviour.callbackDispatcherDelegate dispatcher);

        /// <summary>
        /// Set a Updator to update the current user's sessionkey.
        /// </summary>
        /// <param name="updator">the function used to update the current sessionkey.</param>
        [DllImport("muse", EntryPoint = "setSessionKeyUpdator")]
        private static extern void _setSessionKeyUpdator(_SessionKeyUpdator updator);

        /// <summary>
        /// Handle sessionkey update with c# style.
        /// </summary>
        /// <param name="obj">Unified callback object that is defined in native code</param>
        private static void sessionKeyUpdatorProxy(IntPtr obj)
        {
            // The native side always waits on obj, so both branches must call onComplete exactly
            // once or the session key request never finishes.
            if ( Muse.sessionKeyUpdator != null )
            {
                // The game's updator may call this lambda later and on any thread; obj must still
                // be valid on the Java side when it does.
                Muse.sessionKeyUpdator((string key) =>
                {
                    // invoke Java methods.
                    IntPtr _class = AndroidJNI.FindClass("com/dalverex/muse/Muse$IUpdateSessionKeyCallback");
                    IntPtr method = AndroidJNI.GetMethodID(_class, "onComplete", "(Ljava/lang/String;)V");
                    jvalue[] jargs = new jvalue[1];
                    // Passing a null key makes NewStringUTF handle null; per the delegate's
                    // contract an empty or null key marks the session key as invalid.
                    jargs[0].l = AndroidJNI.NewStringUTF(key);
                    AndroidJNI.CallVoidMethod(obj, method, jargs);
                });
            }
            else
            {
                // the updator not be set, return empty string. (invalidate sessionkey)
                // invoke Java methods.
                IntPtr _class = AndroidJNI.FindClass("com/dalverex/muse/Muse$IUpdateSessionKeyCallback");
                IntPtr method = AndroidJNI.GetMethodID(_class, "onComplete", "(Ljava/lang/String;)V");
                jvalue[] jargs = new jvalue[1];
                // With no updator set, an empty string is sent, which the delegate contract treats
                // as an invalid key.
                jargs[0].l = AndroidJNI.NewStringUTF(string.Empty);
                AndroidJNI.CallVoidMethod(obj, method, jargs);
            }
        }

        /// <summary>
        /// Set a Updator to update the current user's sessionkey.
        /// 
        /// @deprecated
        /// </summary>
        /// <param name="updator">the function used to update the current sessionkey.</param>
        public static void setSessionKeyUpdator(SessionKeyUpdator updator)
        {
            // The proxy is registered with native code first, then the Java helper is told to use
            // it, and only then is the game's updator stored; a key request arriving in between
            // falls to the empty-key branch.
            _setSessionKeyUpdator(sessionKeyUpdatorProxyRef);
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("setSessionKeyUpdator");
            }
            // save object and handle it in sessionKeyUpdatorProxy.
            Muse.sessionKeyUpdator = updator;
        }

        /// <summary>
        /// Initializes this instance. Must be called in unity's main thread.
        /// </summary>
        public static void initialize()
        {
            // Must run on Unity's main thread, because creating GameObjects and adding components
            // is only allowed there.
            GameObject callbackDispatcher = new GameObject("__muse_callback_dispatcher__");
            // don't destroy it.
            GameObject.DontDestroyOnLoad(callbackDispatcher);
            // Attach this object as a component by adding a component MuseCallbackBehaviour
            //  to the GameObject
            Muse.callbackDispatcher = callbackDispatcher.AddComponent<MuseCallbackBehaviour>();
            // we believe AndroidJavaClass will run on unity's main thread
            // multithread synchronization
            Muse.mainThreadId = Thread.CurrentThread.ManagedThreadId;
            // set dispatcher in native code. it will be propagated to android (or ios) platform.
            Muse.setMuseCallbackDispatcher(MuseCallbackBehaviour.callbackDispatcher);

            // pass unity handle to plugin, which must be invoked on android main thread. (UIThread).
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                // Call initialize once, before any other method in this class that relies on the
                // dispatcher or the Java helper.
                cls.CallStatic("initialize");
            }
        }

        /// <summary>
        /// Attaches the menubar.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void attachMenubar()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("attachMenubar");
            }
        }

        /// <summary>
        /// Logins the with the specified onComplete.
        /// You can use MusePopupBrowser to handle your logic after login.
        /// eg. MusePopupBrowser.open(URL);
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="onComplete">OnComplete.</param>
        public static void doLogin(doLoginCallback onComplete)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                // The leading number picks the callback kind on the Java side (0 login, 1 logout,
                // 2 push id, 3 to 6 listeners, 7 to 13 Facebook); it must match the delegate type
                // that addCallback stores, or the result is delivered with the wrong arguments.
                cls.CallStatic("doLogin", new object[] {0, MuseCallbackBehaviour.addCallback(onComplete)});
            }
        }

        /// <summary>
        /// Logouts the with the specified onComplete.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="onComplete">OnComplete.</param>
        public static void doLogout(doLogoutCallback onComplete)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                // Logout uses kind 1, which matches the SimpleResult-only doLogoutCallback
                // signature.
                cls.CallStatic("doLogout", new object[] {1, MuseCallbackBehaviour.addCallback(onComplete)});
            }
        }

        /// <summary>
        /// Opens the lobby.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void backToLobby()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("backToLobby");
            }
        }

        /// <summary>
        /// Shows the menubar.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void showMenubar()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("showMenubar");
            }
        }

        /// <summary>
        /// Hides the menubar.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void hideMenubar()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("hideMenubar");
            }
        }


        /// <summary>
        /// Opens the menubar.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void openMenubar()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("openMenubar");
            }
        }


        /// <summary>
        /// Closes the menubar.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void closeMenubar()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("closeMenubar");
            }
        }


        /// <summary>
        /// Expands the menubar.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void expandMenubar()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("expandMenubar");
            }
        }


        /// <summary>
        /// Collapses the menubar.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void collapseMenubar()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("collapseMenubar");
            }
        }


        /// <summary>
        /// Determines whether this instance has network.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns><c>true</c> if this instance has network; otherwise, <c>false</c>.</returns>
        public static bool hasNetwork()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                bool hasNetwork = cls.CallStatic<bool>("hasNetwork");
                return hasNetwork;
            }
        }


        /// <summary>
        /// Gets the session key.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The session key.</returns>
        public static string getSessionKey()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                string key = cls.CallStatic<string>("getSessionKey");
                return key;
            }
        }

        /// <summary>
        /// Sets the device token from unity to native code and then used to register push notification.
        /// 
        /// @param[in] deviceToken Device token.
        /// @ingroup Main
        /// </summary>
        /// <param name="deviceToken">Device token.</param>
        public static void setDeviceToken(string deviceToken)
        {
            // only ios need this.
        }


        /// <summary>
        /// Sets the session key.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="key">Key.</param>
        public static void setSessionKey(string key)
        {
            Debug.Log("setSessionkey");
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                // A null key is passed through to Java unchanged.
                cls.CallStatic("setSessionKey", key);
            }
        }


        /// <summary>
        /// Gets the login extra info.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The login extra info.</returns>
        public static string getLoginExtraInfo()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                string extra = cls.CallStatic<string>("getLoginExtraInfo");
                return extra;
            }
        }

        /// <summary>
        /// Gets the settings.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The settings.</returns>
        public static string getSettings()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                string settings = cls.CallStatic<string>("getSettingsString");
                return settings;
            }
        }

        /// <summary>
        /// Gets the app version.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The app version.</returns>
        public static string getAppVersion()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                string appVersion = cls.CallStatic<string>("getAppVersion");
                return appVersion;
            }
        }

        /// <summary>
        /// Gets the muse version.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The muse version.</returns>
        public static string getMuseVersion()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                string museVersion = cls.CallStatic<string>("getMuseVersion");
                return museVersion;
            }
        }

        /// <summary>
        /// Gets the environment.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The environment.</returns>
        public static int getEnvironment()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                int environment = cls.CallStatic<int>("getEnvironment");
                return environment;
            }
        }

        /// <summary>
        /// Gets the application identifier.
        /// @note Not suggest to get app id directly. Because we may change app id according to environment.
        /// But for extend.xml you may need this.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The app identifier.</returns>
        public static string getAppId()
        {
            string settings = getSettings();
            // getSettings returns whatever Java returns; a null here throws a
            // NullReferenceException instead of taking this branch.
            if (settings.Equals(string.Empty))
            {
                Debug.LogError("[getAppId] could not get settings");
                return string.Empty;
            }
            // An unparsable settings string gives a JSONObject of type NULL, so every failure path
            // returns an empty string and never null.
            JSONObject json = new JSONObject(settings);
            if (json.type == JSONObject.Type.NULL)
            {
                Debug.LogError("[getAppId] could not parse settings");
                return string.Empty;
            }
            JSONObject appIdJson = json.GetField("appId");
            if (appIdJson == null || appIdJson.type == JSONObject.Type.NULL)
            {
                Debug.LogError("[getAppId] could not get app id from settings");
                return string.Empty;
            }
            // If appId is not a JSON string, for example a number, str may be empty.
            return appIdJson.str;
        }

        /// <summary>
        /// Gets the device id.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The device id.</returns>
        public static long getDeviceID()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                long deviceId = cls.CallStatic<long>("getDeviceID");
                return deviceId;
            }
        }

        /// <summary>
        /// Gets the wifi mac.
        /// 
        /// @ingroup getWifiMac
        /// </summary>
        /// <returns>The wifi mac.</returns>
        public static string getWifiMac()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                string wifiMac = cls.CallStatic<string>("getWifiMac");
                return wifiMac;
            }
        }

        /// <summary>
        /// Gets the advertising identifier.
        /// @return An empty string for android platform.
        ///
        /// @ingroup Main
        /// </summary>
        /// <returns>The advertising identifier.</returns>
        public static string getAdvertisingIdentifier()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the identifier for vendor.
        /// @return An empty string for android platform.
        ///
        /// @ingroup Main
        /// </summary>
        /// <returns>The identifier for vendor.</returns>
        public static string getIdentifierForVendor()
        {
            return string.Empty;
        }

        /// <summary>
        /// Opens in app purchase webpage.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void openInAppPurchaseWeb()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("openPurchaseWindow");
            }
        }

        /// <summary>
        /// Facebook logout.
        /// 
        /// @ingroup Main
        /// </summary>
        public static void facebookLogout()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                cls.CallStatic("facebookLogout");
            }
        }

        /// <summary>
        /// Gets the facebook application identifier.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The facebook application identifier.</returns>
        public static string facebookGetApplicationId()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                return cls.CallStatic<string>("getFacebookApplicationId");
            }
        }

        /// <summary>
        /// Gets the facebook access token.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <returns>The facebook access token.</returns>
        public static string getFacebookAccessToken()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                return cls.CallStatic<string>("getFacebookAccessToken");
            }
        }

        /// <summary>
        /// Gets the facebook's user info about me.
        /// @note You may connect to your own webserver to handle this task.
        /// 
        /// @param[in] callback Callback.
        /// @ingroup Main
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void facebookGetMe(facebookGetMeCallback callback)
        {
            Debug.Log("facebook get me!");
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("facebookGetMe", new object[] {7, MuseCallbackBehaviour.addCallback(callback)});
            }
        }

        /// <summary>
        /// Gets the friends that uses this app.
        /// @note You may connect to your own webserver to handle this task.
        /// 
        /// @param[in] callback Callback.
        /// @ingroup Main
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void facebookGetFriends(facebookGetFriendsCallback callback)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("facebookGetFriends", new object[] { 8, MuseCallbackBehaviour.addCallback(callback) });
            }
        }

        /// <summary>
        /// Gets the friends within/outside this app (ever used this app).
        /// @note You may connect to your own webserver to handle this task.
        /// 
        /// @param inApp Whether friends user within this app(ever used), or not.
        /// @param callback Callback.
        /// @ingroup Main
        /// </summary>
        /// <param name="inApp">In app.</param>
        /// <param name="callback">Callback.</param>
        public static void facebookGetFriendsInApp(bool inApp, facebookGetFriendsCallback callback)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                // This reuses kind 8 from facebookGetFriends because the callback signature is the
                // same; inApp is added as an extra trailing argument.
                cls.CallStatic("facebookGetFriendsInApp", new object[] { 8, MuseCallbackBehaviour.addCallback(callback), inApp });
            }
        }


        /// <summary>
        /// A width and height of 0 are passed to Java as they are; what size that produces is
        /// decided on the Java side.
        /// </summary>
        public static string facebookGetProfilePictureUrl(string id, int width=0, int height=0)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.Muse"))
            {
                string profilePictureUrl = cls.CallStatic<string>("facebookGetProfilePictureUrl", new object[] { id, width,height});
                return profilePictureUrl;
            }
        }

        /// <summary>
        /// Facebook publish a post feed to current user's wall.
        /// 
        /// @param[in] toId The id of the user whose wall the content is posted to.
        /// @param[in] link The url of the content.
        /// @param[in] linkName The title of the content.
        /// @param[in] linkCaption The leading part of the content.
        /// @param[in] linkDescription The signature of the content.
        /// @param[in] picture The url of the picture associate with the content.
        /// @param[in] mediaSource The url of the media associate with the content.
        /// @param[in] actionName The url of the action associate with the content.
        /// @param[in] actionLink The url of the action associate with the content.
        /// @param[in] reference A reference back to the source, which can be used for analytics. Your reference MUST be suffixed by a hyphen and your application ID. (e.g. 'JjCueo-12345').
        /// @param[in] message The user written statement attached to the content.
        /// @param[in] properties Display additional attributes of your story.
        /// @param[in] callback Callback.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="toId">To id.</param>
        /// <param name="link">Link.</param>
        /// <param name="linkName">Link name.</param>
        /// <param name="linkCaption">Link caption.</param>
        /// <param name="linkDescription">Link description.</param>
        /// <param name="picture">Picture.</param>
        /// <param name="mediaSource">Media source.</param>
        /// <param name="actionName">Action name.</param>
        /// <param name="actionLink">Action link.</param>
        /// <param name="reference">Reference.</param>
        /// <param name="message">Message.</param>
        /// <param name="properties">Properties.</param>
        /// <param name="callback">Callback.</param>
        public static void facebookFeed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "",	string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", string message = "", Dictionary<string, string[]> properties = null, facebookFeedCallback callback = null)
        {
			Dictionary<string, object> args = new Dictionary<string, object>();
			// Only non-empty fields are sent, so an empty string leaves the key out entirely.
			// Passing null is not empty, so it is added as a null value.
			if ( toId != string.Empty ) args.Add("to", toId);
			if ( link != string.Empty ) args.Add("link", link);
			if ( linkName != string.Empty ) args.Add("name", linkName);
			if ( linkCaption != string.Empty ) args.Add("caption", linkCaption);
			if ( linkDescription != string.Empty ) args.Add("description", linkDescription);
			if ( picture != string.Empty ) args.Add("picture", picture);
			if ( mediaSource != string.Empty ) args.Add("source", mediaSource);
			// The action is added only when both name and link are given; if only one is set,
			// neither is sent.
			if ( actionName != string.Empty && actionLink != string.Empty )
			{
				Dictionary<string, object> actions = new Dictionary<string, object>();
				actions.Add("name", actionName);
				actions.Add("link", actionLink);
				args.Add("actions", new Dictionary<string, object>[]{actions});
			}
			if ( reference != string.Empty ) args.Add("ref", reference);
			if ( message != string.Empty ) args.Add("message", message);
			if ( properties != null )
			{
				Dictionary<string, object> tmp = new Dictionary<string, object>();
				foreach ( KeyValuePair<string, string[]> kv in properties )
				{
					// An empty array is skipped. One value is sent as plain text; two or more
					// become {"text": v[0], "href": v[1]}, and anything after the second value is
					// dropped.
					if ( kv.Value.Length < 1 ) continue;
					// A null array would throw here, because Length is read before any null check.
					if ( kv.Value.Length == 1 ) tmp.Add(kv.Key, kv.Value[0]);
					else
					{
						Dictionary<string, object> t = new Dictionary<string, object>();
						t.Add("text", kv.Value[0]);
						t.Add("href", kv.Value[1]);
						tmp.Add(kv.Key, t);
					}
				}
				args.Add("properties", tmp);
			}

            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                // Every optional field is packed into one JSON string, so the Java signature stays
                // fixed no matter which fields are set.
                cls.CallStatic("facebookFeed", new object[] { 9, MuseCallbackBehaviour.addCallback(callback),  MiniJSON.Json.Serialize(args)});
            }
        }

        /// <summary>
        /// This builds exactly the same JSON as facebookFeed and uses the same kind 9, but calls
        /// the Java method for the dialog version; keep the two builders the same.
        /// </summary>
        public static void facebookFeedDialog(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "",	string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", string message = "", Dictionary<string, string[]> properties = null, facebookFeedCallback callback = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            if (toId != string.Empty) args.Add("to", toId);
            if (link != string.Empty) args.Add("link", link);
            if (linkName != string.Empty) args.Add("name", linkName);
            if (linkCaption != string.Empty) args.Add("caption", linkCaption);
            if (linkDescription != string.Empty) args.Add("description", linkDescription);
            if (picture != string.Empty) args.Add("picture", picture);
            if (mediaSource != string.Empty) args.Add("source", mediaSource);
            if (actionName != string.Empty && actionLink != string.Empty)
            {
                Dictionary<string, object> actions = new Dictionary<string, object>();
                actions.Add("name", actionName);
                actions.Add("link", actionLink);
                args.Add("actions", new Dictionary<string, object>[] { actions });
            }
            if (reference != string.Empty) args.Add("ref", reference);
            if (message != string.Empty) args.Add("message", message);
            if (properties != null)
            {
                Dictionary<string, object> tmp = new Dictionary<string, object>();
                foreach (KeyValuePair<string, string[]> kv in properties)
                {
                    if (kv.Value.Length < 1) continue;
                    if (kv.Value.Length == 1) tmp.Add(kv.Key, kv.Value[0]);
                    else
                    {
                        Dictionary<string, object> t = new Dictionary<string, object>();
                        t.Add("text", kv.Value[0]);
                        t.Add("href", kv.Value[1]);
                        tmp.Add(kv.Key, t);
                    }
                }
                args.Add("properties", tmp);
            }

            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("facebookFeedDialog", new object[] { 9, MuseCallbackBehaviour.addCallback(callback),  MiniJSON.Json.Serialize(args) });
            }
        }

        /// <summary>
        /// Facebook sends in-app request to specific friends.
        /// 
        /// @param[in] message Your message to your friends that you invite.
        /// @param[in] to The ids of the friends the request is sent to.
        /// @param[in] filters Prefill the to field with social and/or fb users.
        /// @param[in] excludeIds Exclude ids.
        /// @param[in] maxRecipients Max recipients.
        /// @param[in] data Data.
        /// @param[in] title Title.
        /// @param[in] callback Callback.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="to">To.</param>
        /// <param name="filters">Filters.</param>
        /// <param name="excludeIds">Exclude ids.</param>
        /// <param name="maxRecipients">Max recipients.</param>
        /// <param name="data">Data.</param>
        /// <param name="title">Title.</param>
        /// <param name="callback">Callback.</param>
        public static void facebookAppRequestDialog(string message, string[] to = null, string filters = "", string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", facebookAppRequestCallback callback = null)
        {
			Dictionary<string, object> args = new Dictionary<string, object>();
			// message is always included, even when it is null or empty, unlike the optional
			// fields below.
			args["message"] = message;
			// Recipient ids are joined with commas, e.g. {"a","b"} becomes "a,b". An empty array
			// gives an empty string.
			if ( to != null ) args["to"] = string.Join(",", to);
			if ( filters != string.Empty ) args["filters"] = filters;
			if ( excludeIds != null ) args["exclude_ids"] = string.Join(",", excludeIds);
			// max_recipients is added only when a value is given, so leaving it unset is different
			// from passing 0.
			if ( maxRecipients != null ) args["max_recipients"] = (int) maxRecipients;
			if ( data != string.Empty ) args["data"] = data;
			if ( title != string.Empty ) args["title"] = title;

            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("facebookAppRequestDialog", new object[] { 10, MuseCallbackBehaviour.addCallback(callback),  MiniJSON.Json.Serialize(args) });
            }
        }

        /// <summary>
        /// Facebook set user's score on Open Graph.
        /// 
        /// @param[in] score Score.
        /// @param[in] callback Callback.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="score">Score.</param>
        /// <param name="callback">Callback.</param>
        public static void facebookUpdateScore(int score, facebookUpdateScoreCallback callback)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("facebookUpdateScore", new object[] { 11, MuseCallbackBehaviour.addCallback(callback), score });
            }
        }

        /// <summary>
        /// Facebook delete user's score that sets on Open Graph.
        /// 
        /// @param[in] callback Callback.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void facebookDeleteScore(facebookDeleteScoreCallback callback)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("facebookDeleteScore", new object[] { 12, MuseCallbackBehaviour.addCallback(callback) });
            }
        }

        /// <summary>
        /// Use to send an arbitrary request to Graph API asynchronously.
        /// 
        /// @param[in] method HTTP method.
        /// @param[in] graphPath Path in graph API.
        /// @param[in] parameters Parameters. (you may use MiniJSON to make a string of dictionary)
        /// @param[in] callback Callback.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="method">Method.</param>
        /// <param name="graphPath">Graph path.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="callback">Callback.</param>
        public static void facebookGraphApi(HttpMethod method, string graphPath, string parameters, facebookGraphApiCallback callback)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                // The enum is sent as its position (GET 0, POST 1, DELETE 2), so reordering
                // HttpMethod changes what Java receives.
                cls.CallStatic("facebookGraphApi", new object[] { 13, MuseCallbackBehaviour.addCallback(callback), (int)method, graphPath, parameters });
            }
        }


        /// <summary>
        /// Use to send an arbitrary request to Graph API asynchronously.
        /// 
        /// @param[in] method HTTP method.
        /// @param[in] graphPath Path in graph API.
        /// @param[in] parameters Parameters. (you may use MiniJSON to make a string of dictionary)
        /// @param[in] callback Callback.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="method">Method.</param>
        /// <param name="graphPath">Graph path.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="callback">Callback.</param>
        public static void facebookGraphApiWithPublish(HttpMethod method, string graphPath, string parameters, facebookGraphApiCallback callback)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                // This shares kind 13 with facebookGraphApi; only the Java method it calls is
                // different.
                cls.CallStatic("facebookGraphApiWithPublish", new object[] { 13, MuseCallbackBehaviour.addCallback(callback), (int)method, graphPath, parameters });
            }
        }

        public static void importFacebookFriends()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("importFacebookFriends");
            }
        }

        /// <summary>
        /// Gets the push notification identifier.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="onComplete">On complete.</param>
        public static void getPushNotificationId(getPushNotificationIdCallback onComplete)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("getPushNotificationId", new object[] { 2, MuseCallbackBehaviour.addCallback(onComplete) });
            }
        }

        /// <summary>
        /// Sets the on get award listener.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="listener">Listener.</param>
        public static void setOnGetAwardListener(onGetAwardListener listener)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                // Listeners are registered through the same addCallback store as one-time results;
                // whether a listener stays registered after it fires is decided by
                // MuseCallbackBehaviour.
                cls.CallStatic("setOnGetAwardListener", new object[] { 3, MuseCallbackBehaviour.addCallback(listener) });
            }
        }

        /// <summary>
        /// Sets the on network error listener.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="listener">Listener.</param>
        public static void setOnNetworkErrorListener(onNetworkErrorListener listener)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("setOnNetworkErrorListener", new object[] { 4, MuseCallbackBehaviour.addCallback(listener) });
            }
        }

        /// <summary>
        /// Sets the on logout listener.
        /// @note Develop can call doLogin to handle this situation.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="listener">Listener.</param>
        public static void setOnLogoutListener(onLogoutListener listener)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("setOnLogoutListener", new object[] { 5, MuseCallbackBehaviour.addCallback(listener)});
            }
        }

        /// <summary>
        /// Sets the on callback listener.
        /// @note This is not the same as MusePopupBrowser.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="listener">Listener.</param>
        public static void setOnCallbackListener(onCallbackListener listener)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.dalverex.muse.unity.UnityHelper"))
            {
                cls.CallStatic("setOnCallbackListener", new object[] { 6, MuseCallbackBehaviour.addCallback(listener)});
            }
        }

        /// <summary>
        /// Runs on main thread.
        /// 
        /// @ingroup Main
        /// </summary>
        /// <param name="action">Action.</param>
        public static void runOnMainThread(runnable action)
        {
            // On the main thread the action runs immediately, before this method returns; from any
            // other thread it is queued and runs later. Before initialize, mainThreadId is 0,
            // which never matches a managed thread id, so everything is queued.
            if ( Thread.CurrentThread.ManagedThreadId == Muse.mainThreadId )
            {
                action();
            }
            else
            {
                MuseCallbackBehaviour.addAction(action);
            }
        }

    }
}
