using UnityEngine;

/// <summary>
/// The script of the scene ADSceen, which every SceneMgrEX.LoadLevel passes through: it resumes
/// the load once the scene is up.
/// </summary>
public class ADSceenControl : MonoBehaviour
{
	void Start()
	{
		Singleton<SceneMgrEX>.instance().LoadLevelContinue();
	}
}
