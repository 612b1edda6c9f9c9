using UnityEngine;

/// <summary>
/// The temporary loading screen ("LoadingUI") shown while the profile loads. PetTeamManager calls
/// Download_Done once the team info has arrived, which is the last step, and the screen goes away.
/// </summary>
public class TempLoadingUI : MonoBehaviour
{
	public void Download_Done()
	{
		gameObject.SetActive(false);
	}
}
