/*
 * Shows the name of the combination formed by the current team's pet types, and reveals a
 * ComposeUnit detail panel only while the button is held. UpdateInfo runs on Awake and on each
 * Event_Update_UsingTeam. It caches the result per team ID in ComposeMap until the object is
 * disabled, and pushes the ID into ComposeUnit.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonComposeName : MonoBehaviour {
    public GameObject ComposeUnit_UI;
    private UILabel Name_UI;
    private ComposeUnit Compose_UI;
    private int CompositeID;
    private Dictionary<int, int> ComposeMap;

    void OnDestroy() {
        ComposeUnit_UI = null;
        Name_UI = null;
        Compose_UI = null;
    }

    void Awake() {
        ComposeMap = new Dictionary<int, int>();
        Name_UI = GetComponentInChildren<UILabel>();
        // ComposeUnit is looked up before the panel is hidden below, because
        // GetComponentInChildren skips inactive objects by default.
        Compose_UI = ComposeUnit_UI.GetComponentInChildren<ComposeUnit>();

        UpdateInfo();

        ComposeUnit_UI.SetActive(false);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Update_UsingTeam, UpdateInfo);
    }

    private void UpdateInfo(string eventName, params object[] args) {
        // Unity reports a destroyed component as null, so events that arrive after destruction are
        // dropped.
        if (this == null) {
            return;
        }
        UpdateInfo();
    }

    void OnDisable() {
        ComposeMap.Clear();
    }

    public void UpdateInfo() {
        List<int> TeamList = new List<int>(Const.Pet_In_Team_Number);
        int top = 0;

        int teamID = Singleton<PlayerInfo>.instance().TeamID;
        CompositeID = 0;

        //表示已算過
        if (ComposeMap.ContainsKey(teamID)) {
            CompositeID = ComposeMap[teamID];
        } else {
            foreach (int PetIndex in PetTeamManager.instance.TeamList[teamID].PetIndexList) {
                // An empty slot (index 0) stops the scan, which leaves fewer than three types and
                // CompositeID at 0.
                if (PetIndex == 0) {
                    CompositeID = 0;
                    break;
                }
                TeamList.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetTeamManager.instance.PetDict[PetIndex].ID));
            }

            // Types are sorted so member order does not matter: types 3, 1, 2 give the key
            // "1_2_3_". The friend pet's type is then appended (e.g. "1_2_3_5"), falling back to
            // the "_0" entry when that key is absent.
            if (TeamList.Count == 3) {
                TeamList.Sort();
                string StringKey = TeamList[0].ToString() + "_" + TeamList[1].ToString() + "_" + TeamList[2].ToString() + "_";
                if (PetTeamManager.instance.FriendPet.ID != 0) {
                    string StringKeyTemp = StringKey + EntityManager.Instance.PetTable.ReadField_AsString("Pet_Type", PetTeamManager.instance.FriendPet.ID); ;
                    if (PetTeamManager.instance.TeamSetData.ContainsKey(StringKeyTemp)) {
                        CompositeID = PetTeamManager.instance.TeamSetData[StringKeyTemp];
                    } else if (PetTeamManager.instance.TeamSetData.ContainsKey(StringKey + "0")) {
                        CompositeID = PetTeamManager.instance.TeamSetData[StringKey + "0"];
                    } else {
                        CompositeID = 0;
                    }
                } else {
                    if (PetTeamManager.instance.TeamSetData.ContainsKey(StringKey + "0")) {
                        CompositeID = PetTeamManager.instance.TeamSetData[StringKey + "0"];
                    }
                }
            }
            // A result of 0 is cached too, so this team is not looked up again until OnDisable
            // clears the map.
            ComposeMap.Add(teamID, CompositeID);
        }


        //Pet Title
        if (Compose_UI != null) {
            Compose_UI.ID = CompositeID;
        }

        if (CompositeID != 0) {
            Name_UI.text = EntityManager.Instance.ComposeTable.ReadField_AsString("Name", CompositeID);
        } else {
            Name_UI.text = "無相符組合";
        }
    }

    void OnPress(bool isDown) {
        // With no matching combination, the detail panel stays hidden even while pressed.
        if(CompositeID == 0) {
            ComposeUnit_UI.SetActive(false);
            return;
        }

        ComposeUnit_UI.SetActive(isDown);
    }
}
