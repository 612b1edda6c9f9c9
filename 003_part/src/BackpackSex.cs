/*
 * Sets this object's sprite to the picture indexed by the player's sex value; an out-of-range
 * value is logged and the sprite is left unchanged.
 */
using UnityEngine;

public class BackpackSex : MonoBehaviour
{
    public string[] SexPicture = {"Create_Main_UImenu04", "Create_Main_UImenu02"};
	void OnEnable () 
	{
        if (Singleton<PlayerInfo>.instance().PlayerSex >= SexPicture.Length)
        {
            Debug.Log(Singleton<PlayerInfo>.instance().PlayerSex);
            return;
        }

        gameObject.GetComponent<UISprite>().spriteName = SexPicture[Singleton<PlayerInfo>.instance().PlayerSex];
	}
	
}
