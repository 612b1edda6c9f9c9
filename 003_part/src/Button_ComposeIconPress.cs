/*
 * Shows the Tip object only while the button is pressed, and clears the Text label on each press
 * down.
 */
using UnityEngine;

public class Button_ComposeIconPress : MonoBehaviour {
    public int Type;
    public GameObject Tip;
    public UILabel Text;

    void OnDestroy() {
        Tip = null;
        Text = null;
    }
    void OnPress(bool Pressed)
    {
        if(Pressed)
            Text.text = string.Empty;
        Tip.SetActive(Pressed);
    }
}
