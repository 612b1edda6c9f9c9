/*
 * On click, asks the parent to run its CloseUI method.
 */
using UnityEngine;

public class ParentCloseUI : MonoBehaviour {

    void OnClick()
    {
        gameObject.transform.parent.SendMessage("CloseUI");
    }
}
