/*
 * Pre-fills the name label and copies its text into NewPlayerInfo.PlayerName on click.
 */
using UnityEngine;

public class Button_EnterName : MonoBehaviour {
    void Awake() {
        // Math.Min keeps Substring in range: a 9-character name shows its first 7 characters,
        // while a 4-character name is shown whole.
        GameObject.Find("Label_EditingName").GetComponent<UILabel>().text = Singleton<PlayerInfo>.instance().strGTName.Substring(0, System.Math.Min(7, Singleton<PlayerInfo>.instance().strGTName.Length));
    }


    void OnClick() {       
        int iNameLength = GameObject.Find("Label_EditingName").GetComponent<UILabel>().text.Length;
        NewPlayerInfo.instance.PlayerName = GameObject.Find("Label_EditingName").GetComponent<UILabel>().text.Substring(0, iNameLength);
    }
}
