/*
 * On click, forwards an OK press to the parent through OnOKPress.
 */
using UnityEngine;

public class ParentOK : MonoBehaviour {

	void OnClick() {
        gameObject.transform.parent.SendMessage("OnOKPress");
	}
}
