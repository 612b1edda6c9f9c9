using UnityEngine;

/// <summary>
/// The script of the scene Preload: each download batch that SceneMgrEX records as finished is
/// handed back to it, so the downloaded level loads once all batches are in.
/// </summary>
public class Preload : MonoBehaviour
{

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(Singleton<SceneMgrEX>.instance().LoadSceneName != string.Empty)
			Singleton<SceneMgrEX>.instance()._AssetDownloadFinish();
	}

}
