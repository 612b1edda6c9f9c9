/*
 * On click, hides CloseObject and then shows OpenObject.
 */
using UnityEngine;

public class ButtonCloseAndOpen : MonoBehaviour {

    public GameObject CloseObject;
    public GameObject OpenObject;
	
	public void OnClick () {

        NGUITools.SetActive(CloseObject, false);
        NGUITools.SetActive(OpenObject, true);
	
	}
}
