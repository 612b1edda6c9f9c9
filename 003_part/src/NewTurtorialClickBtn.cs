using UnityEngine;

public class NewTurtorialClickBtn : MonoBehaviour
{
    // Use this for initialization
	void Start () 
    {
	}

    void OnClick()
    {
        PlayerAvatarObj.instance.destroyMainObj();
    }
}
