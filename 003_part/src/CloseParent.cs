using UnityEngine;

public class CloseParent : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// NGUI sends OnClick to this object; clicking hides the parent, and so this button too.
	/// </summary>
	void OnClick()
	{
		gameObject.transform.parent.gameObject.SetActive ( false );
	}
}
