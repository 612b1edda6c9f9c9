using UnityEngine;

/// <summary>
/// The script of the scene ADSceen, which every SceneMgrEX.LoadLevel passes through: it releases
/// the bundles the last scene held and resumes the load once the scene is up.
/// </summary>
public class ADSceenControl : MonoBehaviour
{
	void Start()
	{
		Singleton<SceneMgrEX>.instance().releaseAllAssetBundle();
		Singleton<SceneMgrEX>.instance().LoadLevelContinue();
	}
}
