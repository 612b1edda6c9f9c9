using UnityEngine;

public class CloseTarget : MonoBehaviour {

	public GameObject TargetObject;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	void OnClick()
	{	
		// Hiding is delayed 0.05 seconds rather than done inside the click handler.
		Invoke("DelayClose",0.05f);
	}
	
	void DelayClose()
	{	
		// An unset target makes the delayed close do nothing.
		if(TargetObject == null)
			return;
		
		TargetObject.SetActive(false);
	}
}
