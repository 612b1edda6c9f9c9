using UnityEngine;

public class PlatformLoginController : MonoBehaviour 
{
	// Use this for initialization
    void Awake()
    {
        // Calling instance() early creates the loading manager before Start runs.
        Singleton<LoadingMgr>.instance();
    }

	void Start () 
    {
        // Login is started before the scene loads; the scene change does not wait for it to
        // finish.
        LoginController.Instance.TryLogin();
        Application.LoadLevel("StartPage");
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
