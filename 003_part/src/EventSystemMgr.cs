/*
 * Queues named events and delivers them later to registered callbacks. RegisterEvent stores a
 * callback under a new numeric ID in a static ID-to-callback map and adds that ID to the list for
 * the event name. OnEvent only enqueues a copy of the arguments; DoEvent later takes one event off
 * the queue and calls every callback still mapped for its name. A mutex is held while registering,
 * enqueuing and dispatching. OnDestroyScene wipes both maps and has the long-lived managers
 * register their handlers again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;

public class EventSystemMgr : Singleton<EventSystemMgr>
{
    public delegate void OnEventCallback(string eventName, params object[] args);

    private EventSystemMgr()
    {
    }

    private GameObject EventInstance;

    // CLEAR_WHEN_SCENE_ENDED
    private static Dictionary<string, List<int>> m_EventIDMap = new Dictionary<string, List<int>>();
    /// <summary>
    /// Static, so all instances share the registrations. Cancelling removes an ID here but leaves
    /// it in the event's list; lookup then finds nothing and that ID is skipped.
    /// </summary>
    private static Dictionary<int, OnEventCallback> m_CallbackIDMap = new Dictionary<int, OnEventCallback>();
    /// <summary>
    /// Never reset, including by OnDestroyScene, so IDs keep rising across scene clears.
    /// </summary>
    private static int m_Counter = 0;
    public List<string> m_ClearObject = new List<string>();

    private Mutex mut = new Mutex();

    public void OnDestroyScene()
    {
        Debug.Log("[EventSystem] OnDestroyScene");
        m_EventIDMap.Clear();
        // The pending queue is left as is, so queued events go to whatever handlers are registered
        // when DoEvent runs.
        m_CallbackIDMap.Clear();

        LoginController.Instance.RegisterEvent();
        Singleton<UIExcludeMgr>.instance().RegisterEvent();
        EntityManager.Instance.RegisterEvent();
        Singleton<ResourceMgr>.instance().RegisterEvent();
        Singleton<PlayerInfo>.instance().RegisterEvent();
        Singleton<BackpackMgr>.instance().RegisterEvent();
        Singleton<BuyMgr>.instance().RegisterEvent();
        Singleton<AutoStrengthMgr>.instance().RegisterEvent();
        if (PetTeamManager.instance != null)
            PetTeamManager.instance.RegisterEvent(); 
        Singleton<LoadingMgr>.instance().RegisterEvent();
        Singleton<MessageUIMgr>.instance().RegisterEvent();
        Singleton<SocialSystem>.instance().RegisterEvent();
        LoadDataUIMgr.instance.RegisterEvent();
        Singleton<PataponNetwork>.instance().RegisterEvent();
        Singleton<LoginProtocolMgr>.instance().RegisterEvent();
        if(BattleInfoMgr.instance() != null)
        {
            BattleInfoMgr.instance().RegisterEvent();
        }
        DownloadMgr.instance().RegisterEvent();
        
        if(Singleton<PKDataMgr>.instance() != null)
        {
            Singleton<PKDataMgr>.instance().RegisterEvent();
        }
        
        if(Singleton<PKTeamInfo>.instance() != null)
        {
            Singleton<PKTeamInfo>.instance().RegisterEvent();
        }
        
        if(Singleton<BoardCastMgr>.instance() != null)
        {
            Singleton<BoardCastMgr>.instance().RegisterEvent();
        }
    }


    //緩存註冊Function
    private int GetCallbackID(OnEventCallback callback)
    {
        ++m_Counter;


        // If the new ID is still taken, recursion moves on to the next value.
        if (m_CallbackIDMap.ContainsKey(m_Counter))
        {
            return GetCallbackID(callback);
        }
        m_CallbackIDMap[m_Counter] = callback;
        return m_Counter;
    }

    private bool CancelCallbackID(int callbackID)
    {
        if (m_CallbackIDMap.ContainsKey(callbackID) == false)
        {
            return false;
        }

        m_CallbackIDMap.Remove(callbackID);
        return true;
    }

    private OnEventCallback GetCallbackByID(int callbackID)
    {
        if (m_CallbackIDMap.ContainsKey(callbackID) == false)
        {
            return null;
        }

        return m_CallbackIDMap[callbackID];
    }

    //--------------------------
    //註冊EventName的ID
    public int RegisterEvent(string eventName, OnEventCallback callback)
    {
        mut.WaitOne();

        if (!m_EventIDMap.ContainsKey(eventName))
        {
            m_EventIDMap[eventName] = new List<int>();
        }

        int callbackID = GetCallbackID(callback);
        m_EventIDMap[eventName].Add(callbackID);

        mut.ReleaseMutex();
       return callbackID;
    }

    public bool CancelEvent(int callbackID)
    {
        return CancelCallbackID(callbackID);
    }
    
    //觸發Event要對應的Function
    private static List<KeyValuePair<string, object[]>> m_QueueEventName = new List<KeyValuePair<string, object[]>>();
    public void OnEvent(string eventName, params object[] args)
    {
        // Names with no registration at this moment are dropped instead of queued.
        if (!m_EventIDMap.ContainsKey(eventName))
        {
            return;
        }
        mut.WaitOne();

        // Copying means later changes to the caller's array do not change the queued arguments;
        // the copy is shallow and needs a non-null args.
        object[] values = new object[args.Length];
        args.CopyTo(values, 0);

        KeyValuePair<string, object[]> pair = new KeyValuePair<string, object[]>(eventName, values);
        m_QueueEventName.Add(pair);

        mut.ReleaseMutex();
    }
    
    public bool DoEvent()
    {
        // Handles at most one event per call and returns false only when the queue is empty, so a
        // caller can drain the queue with a loop.
        if (m_QueueEventName.Count <= 0)
            return false;

        mut.WaitOne();

        KeyValuePair<string, object[]> pair = m_QueueEventName[0];
        m_QueueEventName.RemoveAt(0);

        // The name is checked again because OnDestroyScene may have cleared the maps since the
        // event was queued.
        if (!m_EventIDMap.ContainsKey(pair.Key))
        {
            mut.ReleaseMutex();
            return true;
        }

        // Callbacks run from a copy of the ID list, so a callback that registers for this event
        // does not change the list being iterated.
        int[] callbackIDs = new int[m_EventIDMap[pair.Key].Count];
        m_EventIDMap[pair.Key].CopyTo(callbackIDs);
        foreach (int callbackID in callbackIDs)
        {
            OnEventCallback callback = GetCallbackByID(callbackID);
            if (callback != null)
                try
                {
                    callback(pair.Key, pair.Value);
                }
                catch (Exception e)
                {
                    // A callback that throws is logged, and the remaining callbacks still run.
                    Singleton<DebugLogger>.instance().WriteLog("Event Error!!", LogPriority.CRITICAL, string.Format("An error occurred: {0}", e));
                }
        }

        mut.ReleaseMutex();
        return true;
    }
}

class EventTest : Singleton<EventTest>
{
    private EventTest()
    { 
        Singleton<EventSystemMgr>.instance().RegisterEvent("0", this.EventCallback);
    }

    public void EventCallback(string eventName, object[] args)
    {
    }
}
