using UnityEngine;

public class ResourceUpdate : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        gameObject.AddComponent<CheckLogOut>();//检查切换账号代码
	}

    void Update()
    {
        // Unity calls this once per frame, advancing the shared resource manager.
        Singleton<ResourceMgr>.instance().Update();
    }
}
