/*
 * A button handler that, according to its UIType, asks MainPanel to open a panel whose path comes
 * from StringMap, and then leaves the battle.
 */
using UnityEngine;

public class BattleDeadClickBtn : MonoBehaviour {

    public BattleDeadUIType UIType;

	// Use this for initialization
	void Start () {
	
	}

    void OnClick() {
        switch (UIType) {
            case BattleDeadUIType.Compose:
                Singleton<MainPanel>.instance().SetPanelOpenPath(StringMap.instance().Get("Path_To_PetEvolution"), 0.5f);
                break;
            case BattleDeadUIType.PetStrength:
                Singleton<MainPanel>.instance().SetPanelOpenPath(StringMap.instance().Get("Path_To_PetStrength"), 0.5f);
                break;
            case BattleDeadUIType.EquipStrenght:
                Singleton<MainPanel>.instance().SetPanelOpenPath(StringMap.instance().Get("Path_To_EquipBackPack"), 0.5f);
                break;
            default:
                break;
        }
        // This runs for every UIType, including the types with no panel path, so each click leaves
        // the battle with the argument sc001.
        BattleInfoMgr.instance().leaveBattle("sc001", false);
    }
	// Update is called once per frame
	void Update () {
	}
}
