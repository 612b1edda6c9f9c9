using UnityEngine;

public class CloseGMBullitin : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
	}

	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Close_GMBullitin);
    }
}
