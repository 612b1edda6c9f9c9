using UnityEngine;

/// <summary>
/// Has no behaviour; empty Start and Update.
/// </summary>
public class Preload : MonoBehaviour
{

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

}
