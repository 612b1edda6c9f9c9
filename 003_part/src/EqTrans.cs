using UnityEngine;

public class EqTrans : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnDestroy()
	{

	}
	
	/// <summary>
	/// Hides the panel without destroying it.
	/// </summary>
	private void CloseUI()
	{
		this.gameObject.SetActive(false);
	}
}
