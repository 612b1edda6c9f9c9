/*
 * Mirrors a saved SetTeamByHand flag as a check mark. Awake loads the flag from the client save
 * file, reading a missing key or 0 as off. Each click flips it in ProcessingInfo, the V sprite and
 * the stored 0 or 1 at once.
 */
using UnityEngine;

public class Check_ByHand : MonoBehaviour
{
    public UISprite V;

    void Awake()
    {
        if (ClientSaveFile.instance().HasKey("SetTeamByHand") &&
           System.Convert.ToBoolean(ClientSaveFile.instance().GetInt("SetTeamByHand")) == true)
        {
            ProcessingInfo.instance.SetTeamByHand = true;
        }
        else
        {
            ProcessingInfo.instance.SetTeamByHand = false;
        }
        V.enabled = ProcessingInfo.instance.SetTeamByHand;
    }

    void OnDestroy() {
      V = null;
    }

    void OnClick()
    {
        SetTeamByHand(!ProcessingInfo.instance.SetTeamByHand);
    }

    public void SetTeamByHand(bool Enable)
    {
        V.enabled = ProcessingInfo.instance.SetTeamByHand = Enable;
        ClientSaveFile.instance().SetInt("SetTeamByHand", System.Convert.ToInt32(Enable));
    }
}
