/*
 * On click, sends ActionString to the parent. When SendMessageArgs has entries, the whole string
 * array goes as one argument.
 */
using UnityEngine;

public class ParentAction : MonoBehaviour {
    public string ActionString;
    public string[] SendMessageArgs;

	void OnClick () {

        if (ActionString == string.Empty)
            return;

        if(SendMessageArgs.Length == 0)
            gameObject.transform.parent.SendMessage(ActionString);
        else
            gameObject.transform.parent.SendMessage(ActionString, SendMessageArgs);
	}


}
