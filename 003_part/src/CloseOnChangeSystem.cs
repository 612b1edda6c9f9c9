using UnityEngine;

public class CloseOnChangeSystem : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        // Hides this object whenever the GM bulletin close event fires.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Close_GMBullitin, CloseUI); 
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void CloseUI(string eventName, params object[] args)
    {
        // Uses Unity's overloaded null test, so a destroyed object still receiving the event
        // returns early.
        if(gameObject == null)
            return;

        if (!gameObject.activeInHierarchy)
            return;
        
        gameObject.SetActive(false);
    }
}
