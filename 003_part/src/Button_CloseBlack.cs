/*
 * Closes the ShowPage on the parent object when clicked.
 */
using UnityEngine;

public class Button_CloseBlack : MonoBehaviour {
    void OnClick()
    {
        transform.parent.GetComponent<ShowPage>().Close();
    }
}
