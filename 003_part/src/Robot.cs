/*
 * Speed toggle button, shown only when the stage has been passed; a click flips speedUp, swaps the
 * icon and copies the flag to TempoControl.isQuickRobot.
 */
using UnityEngine;

public class Robot : MonoBehaviour
{
    bool speedUp = false;
    public UISlicedSprite RobotIcon;
    void OnDestroy()
    {
        RobotIcon = null;
    }
    void Start()
    {
        gameObject.SetActive(ProcessingInfo.instance.IsPassed);
        RobotIcon.spriteName = "Fighting_Main_UImenu32";
    }

    void Update()
    {

    }

    /// <summary>
    /// 设置机器人倍速
    /// </summary>
    void OnClick()
    {
        // Clicks are ignored after a win, during super mode, before the start countdown finishes,
        // or while a tutorial UI exists.
        if (BattleInfoMgr.instance().IsWin == 1)
            return;
        if (PlayerAvatarObj.instance.IsInSuperMan)
            return;
        if (!StartUIControl.instance.IsStartGO)
            return;
        if (PlayerAvatarObj.instance.TurtorialUIObj != null)
            return;

        if (speedUp)
        {
            speedUp = false;
            RobotIcon.spriteName = "Fighting_Main_UImenu32";
        }
        else
        {
            speedUp = true;
            RobotIcon.spriteName = "Fighting_Main_UImenu33";
        }

        TempoControl.m_instance.isQuickRobot = speedUp;
    }
}
