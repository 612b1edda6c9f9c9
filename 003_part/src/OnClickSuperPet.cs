/*
 * Click handler on a pet that starts super mode. After its guards, it marks the player as in super
 * mode, records combo bonuses for this entity and plays the skill sounds. It then hides the super
 * button and tutorial hints, freezes the pet and opens the super skill panel.
 */
using UnityEngine;

public class OnClickSuperPet : MonoBehaviour {

    /// <summary>
    /// Set from outside through the write-only EntityID property; it is the key setPetComboNum
    /// looks up.
    /// </summary>
    private int mEntityID;
    public int EntityID
    {
        set { mEntityID = value; }
    }
	// Use this for initialization
	void Start () {
	
	}

    void OnClick()
    {
        // Ignored while the player is dead, after a win, or while super mode is already running;
        // the next check also requires at least one stored star.
        if (PlayerAvatarObj.instance.IsDead || BattleInfoMgr.instance().IsWin == 1 || PlayerAvatarObj.instance.IsInSuperMan )
            return;
        if (SuperManModule.instance.SuperGasInfo["Star"] < 1)
        {
            return;
        }
        PlayerAvatarObj.instance.IsInSuperMan = true;
        SuperManModule.instance.setPetComboNum(mEntityID);
        TempoControl.m_instance.PlayAudio("PW_Skill_Godskill");
        TempoControl.m_instance.PlayAudio("PW_Skill_Ready_01");
        TempoControl.m_instance.PlayAudio("PW_Music_Godskill");
        TempoControl.m_instance.updateComboLabel(-2);
        BattleUIObj.mInstance.SuperBtn.SetActive(false);
        if (ProcessingInfo.instance.SceneName != "pkScene")
        {
            // Outside pkScene, entities are halted and the invincibility count is raised;
            // SuperManModule.DialogueCallBack undoes both under the same scene check.
            PlayerAvatarObj.instance.Invincible++; // 宠物无敌状态为真
            EntityManager.setAllEntityIsAction(false, keepMove: true, Isdisplayemotion: true);
        }
        PlayerAvatarObj.instance.FreezePet(true);
        if (PlayerAvatarObj.instance.TouchPhaseFlag == TempoCommand.SuperSkill ||
                            PlayerAvatarObj.instance.TouchPhaseFlag == TempoCommand.Turtorial_Super01)
        {
            PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.NoAction;
            
        }
        SuperSkillUIModule.instance.setSuperSkillVisible(true);
        BattleUIObj.mInstance.TurtorialUIBtnHandObj.SetActive(false);
        BattleUIObj.mInstance.TurtorialDirect.SetActive(false);
    }

}
