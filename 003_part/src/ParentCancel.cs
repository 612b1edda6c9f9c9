/*
 * On click, forwards a cancel press to the parent through OnCancelPress.
 */
using UnityEngine;

public class ParentCancel : MonoBehaviour {

	void OnClick() {
        gameObject.transform.parent.SendMessage("OnCancelPress");
	}
}
