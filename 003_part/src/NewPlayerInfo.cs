/*
 * Holds the new player's chosen name, sex and first pet across scene loads through a static
 * instance.
 */
using UnityEngine;

public class NewPlayerInfo : MonoBehaviour
{

    public string PlayerName;
    public int FirstPetID;
    public int PlayerSex;
    bool IsNewPlayer;
    public static NewPlayerInfo instance;

    public GameObject PressObj;

    public void DestroySelf()
    {
        if (gameObject!= null)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        PressObj = null;
    }

    void Awake()
    {
        // The most recently awakened object replaces instance; defaults are a first pet of -1, sex
        // 1 and an empty name.
        instance = this;
        FirstPetID = -1;
        PlayerSex = 1;
        PlayerName = string.Empty;
        IsNewPlayer = true;
        DontDestroyOnLoad(gameObject);
        if (ProcessingInfo.instance!=null)
        {
            // Clears any pet selection left in ProcessingInfo when it exists.
            ProcessingInfo.instance.PetUID = 0;
        }
    }
	
}
