/*
 * Mirrors a saved LoadTeamPosition flag as a check mark. Awake reads the flag from the client save
 * file and treats a missing key or 0 as off. Each click inverts the flag and updates
 * ProcessingInfo, the V sprite and the saved 0 or 1 together.
 */
using UnityEngine;

public class CheckBox_Recode : MonoBehaviour {
    public UISprite V;

    void Awake()
    {
        if (ClientSaveFile.instance().HasKey("LoadTeamPosition") &&
           System.Convert.ToBoolean(ClientSaveFile.instance().GetInt("LoadTeamPosition")) == true)
        {
            ProcessingInfo.instance.LoadTeamPosition = true;
        }
        else
        {
            ProcessingInfo.instance.LoadTeamPosition = false;
        }
        V.enabled = ProcessingInfo.instance.LoadTeamPosition;
    }

    void OnDestroy() {
      V = null;                   
    }

	void OnClick () {
        SetTeamByHand(!ProcessingInfo.instance.LoadTeamPosition);
	}

    public void SetTeamByHand(bool Enable)
    {
        V.enabled = ProcessingInfo.instance.LoadTeamPosition = Enable;
        ClientSaveFile.instance().SetInt("LoadTeamPosition", System.Convert.ToInt32(Enable));
    }
}
