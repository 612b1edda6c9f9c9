/*
 * Swaps two panels, Skill and EquipCompare, by tweening one to y 0 and the other to
 * Const.Equip_Compare_End_Position; a panel at y 0 counts as shown. OnClick toggles based on
 * Skill's position. Click switches to a named panel and tweens only when that panel is not already
 * shown.
 */
using UnityEngine;

public class Button_EquipCompare : MonoBehaviour {
    public TweenPosition Skill;
    public TweenPosition EquipCompare;
    public bool ClickEnable = true;
    public string ToUI = "Skill";

    private int EndY = 815;

    void OnDestroy() {
        Skill = null;
        EquipCompare = null;
    }

	void OnClick () {
        // ClickEnable blocks user clicks only; Click still works.
        if (!ClickEnable)
            return;

        // Opening the compare panel needs its list's first entry to be active; otherwise a
        // Msg_No_Equip message is shown and nothing moves.
        if (Skill.transform.localPosition.y == 0)
        {
            if (!EquipCompare.GetComponentInChildren<SingleLineList>().transform.GetChild(0).gameObject.activeSelf)
            {
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Msg_No_Equip"));
                return;
            }

            Skill.from = Vector3.zero;
            Skill.to = new Vector3(0, Const.Equip_Compare_End_Position);
            EquipCompare.from = new Vector3(0, Const.Equip_Compare_End_Position);
            EquipCompare.to = Vector3.zero;
            ToUI = "EquipCompare";
        } else {

            Skill.to   = Vector3.zero;
            Skill.from = new Vector3(0, Const.Equip_Compare_End_Position);
            EquipCompare.to   = new Vector3(0, Const.Equip_Compare_End_Position);
            EquipCompare.from = Vector3.zero;
            ToUI = "Skill";
        }

        // Reset rewinds each tween to its new from value before enabling it replays the tween.
        Skill.Reset();
        Skill.enabled = true;
        EquipCompare.Reset();
        EquipCompare.enabled = true;
	}

    public void Click(string TO) {

        bool b_Click = false;
        // ToUI records the target even when no tween runs.
        ToUI = TO;
        // TO values other than "Skill" or "EquipCompare" change nothing except ToUI.
        if (TO == "Skill") {
            if (Skill.transform.localPosition.y != 0) {
                Skill.to = Vector3.zero;
                Skill.from = new Vector3(0, Const.Equip_Compare_End_Position);
                EquipCompare.to = new Vector3(0, Const.Equip_Compare_End_Position);
                EquipCompare.from = Vector3.zero;
                b_Click = true;
            }
        } else if (TO == "EquipCompare") {
            if (EquipCompare.transform.localPosition.y != 0) {
                Skill.to = new Vector3(0, Const.Equip_Compare_End_Position);
                Skill.from = Vector3.zero;
                EquipCompare.to = Vector3.zero;
                EquipCompare.from = new Vector3(0, Const.Equip_Compare_End_Position);
                b_Click = true;
            }

        }

        if (b_Click) {
            Skill.Reset();
            Skill.enabled = true;
            EquipCompare.Reset();
            EquipCompare.enabled = true;
        }
    }
}
