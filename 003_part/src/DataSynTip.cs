using UnityEngine;

public class DataSynTip : MonoBehaviour {
	public GameObject MonkeyUI; 
	// Use this for initialization
	void Start () {
		RegisterEvent();
	}

	public void RegisterEvent()
	{
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Shows or hides the sync tip object; each does nothing if it is unset.
	/// </summary>
	void OpenMonkeyUI(string EventName, object[] args)
	{
		if(MonkeyUI == null)
		{
			return;
		}
		MonkeyUI.SetActive(true);
	}

	void CloseMonkeyUI(string EventName, object[] args)
	{
		if(MonkeyUI == null)
		{
			return;
		}
		MonkeyUI.SetActive(false);
	}
}
