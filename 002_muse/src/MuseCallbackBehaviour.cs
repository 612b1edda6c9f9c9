/*
 * Routes asynchronous results from the native Muse layer back to C# callbacks. Callers register a
 * delegate with addCallback and the returned id is what each result's JSON id field is matched
 * against. Results arrive as JSON strings, either through callbackDispatcher with a numeric type
 * or through the private per-event methods. Each dispatcher parses the id and fields, looks the
 * delegate up in the shared static callbacks table and invokes it with typed values. A separate
 * queue lets other threads hand Muse.runnable actions to addAction, and a coroutine started in
 * Start runs them on the main thread once per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using muse;
using UnityEngine;

/// <summary>
/// Must exist in a scene: Awake sets the static instance that addAction depends on, and Start
/// launches the per-frame dispatch loop.
/// </summary>
public class MuseCallbackBehaviour : MonoBehaviour {
    /// <summary>
    /// Set in Awake; addAction dereferences it, so calling addAction before any instance has woken
    /// throws a NullReferenceException.
    /// </summary>
    private static MuseCallbackBehaviour instance;
    /// <summary>
    /// Filled by addAction from any thread and guarded by locking this list itself.
    /// </summary>
    private List<Delegate> queuedActions = new List<Delegate>();
    /// <summary>
    /// Main-thread snapshot of queuedActions, reused every frame so the lock is held only while
    /// copying, not while actions run.
    /// </summary>
    private List<Delegate> currentActions = new List<Delegate>();

    /// <summary>
    /// Values are indices into dispatchers, so the enum and the array must stay in the same order.
    /// </summary>
    public enum DispatcherType {
        LOGIN_COMPLETE = 0,
        LOGOUT_COMPLETE = 1,
        GET_PUSH_NOTIFICATION_ID_COMPLETE = 2,
        ON_GET_AWARD = 3,
        ON_NETWORK_ERROR = 4,
        ON_LOGOUT = 5,
        ON_CALLBACK = 6,
        FACEBOOK_GET_ME = 7,
        FACEBOOK_GET_FRIENDS = 8,
        FACEBOOK_FEED = 9,
        FACEBOOK_APPREQUEST = 10,
        FACEBOOK_UPDATE_SCORE = 11,
        FACEBOOK_DELETE_SCORE = 12,
        FACEBOOK_GRAPH_API = 13,
    };

    // callback function
    public delegate void callbackDispatcherDelegate(int type, string result);

    /// <summary>
    /// Indexed by the native type code: entry n handles DispatcherType n. For example, type 9
    /// (FACEBOOK_FEED) runs facebookFeedDispatcher. Adding an event means adding an enum value and
    /// an entry at the matching position.
    /// </summary>
    public static Action<string>[] dispatchers = new Action<string>[] {
        loginCompleteDispatcher,
        logoutCompleteDispatcher,
        getPushNotificationIdCompleteDispatcher,
        onGetAwardDispatcher                   ,
        onNetworkErrorDispatcher               ,
        onLogoutDispatcher                     ,
        onCallbackDispatcher                   ,
        facebookGetMeDispatcher                ,
        facebookGetFriendsDispatcher           ,
        facebookFeedDispatcher                 ,
        facebookAppRequestDispatcher           ,
        facebookUpdateScoreDispatcher          ,
        facebookDeleteScoreDispatcher          ,
        facebookGraphApiDispatcher             ,
    };

    /// <summary>
    /// Next id to hand out; it starts at 0, grows by one per registered callback and is never
    /// decremented, so ids are not reused.
    /// </summary>
    private static int callbackId = 0;
    /// <summary>
    /// Maps ids from addCallback to delegates. One-shot completions remove their entry after
    /// firing, while the login callback and the listeners stay registered.
    /// </summary>
    private static Dictionary<int, Delegate> callbacks = new Dictionary<int, Delegate>();

    /// <summary>
    /// Entry point handed to native code; type selects the dispatcher and result is that
    /// dispatcher's JSON payload.
    /// </summary>
    [MonoPInvokeCallback(typeof(callbackDispatcherDelegate))]
    public static void callbackDispatcher(int type, string result) {
        UnityEngine.Debug.Log("callback dispatcher, type : " + (DispatcherType)type + ", result : " + result);
        // Rejects codes past the last enum value: type 14, for example, is logged and dropped
        // instead of indexing beyond the array.
        if (type >= System.Enum.GetNames(typeof(DispatcherType)).Length) {
            UnityEngine.Debug.Log("[callbackDispatcherDelegate] Unknown dispatcher type");
            return;
        }
        dispatchers[type].Invoke(result);
    }

    /// <summary>
    /// Returns -1 for null without consuming an id. Otherwise the first call yields 0, the next 1,
    /// and so on.
    /// </summary>
    public static int addCallback(Delegate callback) {
        if (callback == null) {
            return -1;
        }

        int id = callbackId++;
        callbacks.Add(id, callback);
        return id;
    }

    public static void loginCompleteDispatcher(string result) {
        // Expects id, status and error fields; id and status arrive as JSON numbers and are
        // truncated to int.
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;

        Delegate t;
        // Unknown ids are ignored. The entry is not removed here, so later login results carrying
        // the same id reach the same callback again.
        if (callbacks.TryGetValue(id, out t)) {
            // The cast assumes the id was registered with a delegate of this type; a delegate of a
            // different type throws InvalidCastException.
            Muse.doLoginCallback callback = (Muse.doLoginCallback)t;
            callback((CancelableResult)status, error);
        }
    }

    public static void logoutCompleteDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.doLogoutCallback callback = (Muse.doLogoutCallback)t;
            callback((SimpleResult)status, error);
            // Removed after invoking, so each logout id fires at most once.
            callbacks.Remove(id);
        }
    }

    public static void getPushNotificationIdCompleteDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;
        string regId = jsonObject.GetField("regId").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.getPushNotificationIdCallback callback = (Muse.getPushNotificationIdCallback)t;
            callback((SimpleResult)status, error, regId);
            callbacks.Remove(id);
        }
    }

    /// <summary>
    /// Listener events carry only an id. The entry stays registered so the listener fires on every
    /// such event.
    /// </summary>
    public static void onGetAwardDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.onGetAwardListener callback = (Muse.onGetAwardListener)t;
            callback();
        }
    }

    public static void onNetworkErrorDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.onNetworkErrorListener callback = (Muse.onNetworkErrorListener)t;
            callback();
        }
    }

    public static void onLogoutDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.onLogoutListener callback = (Muse.onLogoutListener)t;
            callback();
        }
    }

    public static void onCallbackDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        // name is required, but param is optional: when the JSON has no param field, the listener
        // receives null.
        string name = jsonObject.GetField("name").str;
        string param = null;
        JSONObject jParam = jsonObject.GetField("param");
        if (jParam != null) {
            param = jParam.str;
        }

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.onCallbackListener callback = (Muse.onCallbackListener)t;
            callback(name, param);
        }
    }

    public static void facebookGetMeDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;
        string response = jsonObject.GetField("response").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.facebookGetMeCallback callback = (Muse.facebookGetMeCallback)t;
            // status is cast to CancelableResult for the login and Facebook dialog and request
            // calls, and to SimpleResult for logout, push id and score calls.
            callback((CancelableResult)status, error, response);
            callbacks.Remove(id);
        }
    }

    public static void facebookGetFriendsDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;
        string response = jsonObject.GetField("response").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.facebookGetFriendsCallback callback = (Muse.facebookGetFriendsCallback)t;
            callback((CancelableResult)status, error, response);
            callbacks.Remove(id);
        }
    }

    public static void facebookFeedDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;
        string postId = jsonObject.GetField("postId").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.facebookFeedCallback callback = (Muse.facebookFeedCallback)t;
            callback((CancelableResult)status, error, postId);
            callbacks.Remove(id);
        }
    }

    public static void facebookAppRequestDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;
        string request = jsonObject.GetField("request").str;
        // request and to are passed to the callback as raw strings with no further parsing.
        string to = jsonObject.GetField("to").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.facebookAppRequestCallback callback = (Muse.facebookAppRequestCallback)t;
            callback((CancelableResult)status, error, request, to);
            callbacks.Remove(id);
        }
    }

    public static void facebookUpdateScoreDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.facebookUpdateScoreCallback callback = (Muse.facebookUpdateScoreCallback)t;
            callback((SimpleResult)status, error);
            callbacks.Remove(id);
        }
    }

    public static void facebookDeleteScoreDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.facebookDeleteScoreCallback callback = (Muse.facebookDeleteScoreCallback)t;
            callback((SimpleResult)status, error);
            callbacks.Remove(id);
        }
    }

    public static void facebookGraphApiDispatcher(string result) {
        JSONObject jsonObject = new JSONObject(result);
        int id = (int)jsonObject.GetField("id").n;
        int status = (int)jsonObject.GetField("status").n;
        string error = jsonObject.GetField("error").str;
        string response = jsonObject.GetField("response").str;

        Delegate t;
        if (callbacks.TryGetValue(id, out t)) {
            Muse.facebookGraphApiCallback callback = (Muse.facebookGraphApiCallback)t;
            callback((CancelableResult)status, error, response);
            callbacks.Remove(id);
        }
    }

    /// <summary>
    /// Not called from within this class. Each of these private handlers logs the raw string and
    /// forwards it to the matching static dispatcher, giving a second, name-based route for the
    /// same payloads.
    /// </summary>
    private void onLoginComplete(string result) {
        UnityEngine.Debug.Log("[onLoginComplete] " + result);
        loginCompleteDispatcher(result);
    }
    private void onLogoutComplete(string result) {
        UnityEngine.Debug.Log("[onLogoutComplete] " + result);
        logoutCompleteDispatcher(result);
    }

    private void onGetPushNotificationIdComplete(string result) {
        UnityEngine.Debug.Log("[onGetPushNotificationIdComplete] " + result);
        getPushNotificationIdCompleteDispatcher(result);
    }

    private void onGetAward(string result) {
        UnityEngine.Debug.Log("[onGetAward] " + result);
        onGetAwardDispatcher(result);
    }

    private void onNetworkError(string result) {
        UnityEngine.Debug.Log("[onNetworkError] " + result);
        onNetworkErrorDispatcher(result);
    }

    private void onLogout(string result) {
        UnityEngine.Debug.Log("[onLogout] " + result);
        onLogoutDispatcher(result);
    }

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// The loop runs for the life of this component, making one pass per frame.
    /// </summary>
    private void Start() {
        StartCoroutine(dispatchActions());
    }

    public static void addAction(Muse.runnable action) {
        lock (instance.queuedActions) {
            instance.queuedActions.Add(action);
        }
    }

    /// <summary>
    /// Swaps the queue into currentActions under the lock, then runs the actions unlocked. Actions
    /// queued while this runs, including by the actions themselves, wait until the next frame.
    /// </summary>
    private IEnumerator dispatchActions() {
        while (true) {
            lock (queuedActions) {
                currentActions.Clear();
                currentActions.AddRange(queuedActions);
                queuedActions.Clear();
            }
            currentActions.ForEach(action => {
                // Entries only enter the queue through addAction, so each one is a Muse.runnable.
                Muse.runnable runnable = action as Muse.runnable;
                runnable();
            });
            // Yields one frame between passes.
            yield return null;
        }
    }

    private void OnApplicationQuit() {
        UnityEngine.Debug.Log("OnApplicationQuit");
        // Calls the static onDestroy on the Java Muse class, then Kill ends the process at once
        // rather than letting Unity finish its own shutdown.
        using (AndroidJavaClass museClass = new AndroidJavaClass("com.dalverex.muse.Muse")) {
            museClass.CallStatic("onDestroy");
        }
        System.Diagnostics.Process.GetCurrentProcess().Kill();
        UnityEngine.Debug.Log("onApplicationQuit end");
    }
}
