/*
 * Handles one on-screen battle button, chosen by DebugKeyCode. A and D move the player back or
 * forward while held, and W, S and X trigger an action when pressed. Update tracks touches only
 * for A and D and sends OnPress as the finger enters or leaves the collider. OnPress gates the
 * input, logs it and forwards it to TempoControl and ControlMgr.
 */
using UnityEngine;

public class InputBtn : MonoBehaviour
{
    /** Key cord */
    public KeyCode DebugKeyCode;

    /** This button sprite */
    private UISlicedSprite SpriteObj;
    /** This button is pressed */
    private bool isTouch = false;
    /** This button normal sprite */
    private string NormalSpriteName = string.Empty;

    void Start()
    {
        // Caches the child sprite and its starting name, which setIsHover restores. setIsHover
        // needs this to have run first.
        SpriteObj = this.gameObject.GetComponentInChildren<UISlicedSprite>();
        if (SpriteObj != null)
        {
            NormalSpriteName = SpriteObj.spriteName;
        }
    }

    void Update()
    {

        if (DebugKeyCode != KeyCode.A && DebugKeyCode != KeyCode.D)
        {
            return;
        }

        // While quick robot play is on, a held button is released once and touch tracking stops.
        if (TempoControl.m_instance.isQuickRobot)
        {
            if (isTouch)
            {
                isTouch = false;
                this.gameObject.SendMessage("OnPress", false);
            }
            return;
        }

        // Movement is re-sent every frame while the button is held, not only on the press.
        if (isTouch)
        {
            if (DebugKeyCode == KeyCode.A)
            {
                TempoControl.m_instance.SetPlayerGo(false, isTouch);
            }
            if (DebugKeyCode == KeyCode.D)
            {
                TempoControl.m_instance.SetPlayerGo(true, isTouch);
            }
        }

        if (Input.touchCount == 0)
        {
            if (isTouch)
            {
                isTouch = false;
                this.gameObject.SendMessage("OnPress", isTouch);
            }
            return;
        }

        // Only the first touch is tested, and only against this button's own collider up to 1000
        // units away.
        Vector2 tTouchPos = Input.GetTouch(0).position;
        Ray tRay = UICamera.currentCamera.ScreenPointToRay(tTouchPos);

        RaycastHit tHit;
        bool tIsTouch = false;
        if (collider.Raycast(tRay, out tHit, 1000f))
        {
            tIsTouch = true;
        }

        // OnPress is sent while the hit state differs from the accepted press, so sliding on or
        // off the button starts and stops movement, and a refused press is tried again.
        if (tIsTouch != isTouch)
        {
            this.gameObject.SendMessage("OnPress", tIsTouch);
        }
    }

    public void setIsHover(bool IsHover)
    {
        // Keeps all but the last two characters of the starting sprite name and appends 01, so
        // abc00 becomes abc01. The sprite is also enlarged from 103 to 157.
        if (IsHover)
        {
            SpriteObj.spriteName = Singleton<StringUtility>.instance().SubString(NormalSpriteName, 0, NormalSpriteName.Length - 2) + "01";
            SpriteObj.transform.localScale = new Vector3(157, 157, 1);
        }
        else
        {
            SpriteObj.spriteName = NormalSpriteName;
            SpriteObj.transform.localScale = new Vector3(103, 103, 1);
        }
    }

    void OnPress(bool isPressed)
    {

        // These guards return before isTouch is set, so an ignored press leaves the previous state
        // unchanged.
        if (TempoControl.m_instance.isQuickRobot)
        {
            return;
        }

        if (PlayerAvatarObj.instance.IsInSuperMan)
        {
            return;
        }

        if (!StartUIControl.instance.IsStartGO)
        {
            return;
        }

        if (PlayerAvatarObj.instance.IsDead)
        {
            return;
        }

        isTouch = isPressed;

        // Logs the action with the scene name at the first pet's position, but only when the pet
        // list is not empty.
        if (PlayerAvatarObj.instance.lLinePet.Count > 0)
        {
            Vector3 tHeroPos = PlayerAvatarObj.instance.lLinePet[0].transform.position;
            string tDesc = string.Empty;
            switch (DebugKeyCode)
            {
                case KeyCode.D:
                    tDesc = "Go";
                    break;
                case KeyCode.A:
                    tDesc = "Back";
                    break;
                case KeyCode.S:
                    tDesc = "Atk";
                    break;
                case KeyCode.W:
                    tDesc = "Jump";
                    break;
                case KeyCode.X:
                    tDesc = "Def";
                    break;
                default:
                    tDesc = "Unknow";
                    break;
            }
            Singleton<BugReport>.instance().GM_ReportAnalyzeLog(
                string.Format("Fight:{0}:Status:{1}", ProcessingInfo.instance.SceneName, tDesc), tHeroPos);
        }

        // Back and forward pass both the press and the release, and they clear all highlights.
        // Other keys act only on press.
        if (DebugKeyCode == KeyCode.A)
        {
            TempoControl.m_instance.isStartRobot = false;
            TempoControl.m_instance.SetPlayerGo(false, isPressed);
            ControlMgr.instance.setAllBtnNoClick();
        }
        else if (DebugKeyCode == KeyCode.D)
        {
            TempoControl.m_instance.isStartRobot = false;
            TempoControl.m_instance.SetPlayerGo(true, isPressed);
            ControlMgr.instance.setAllBtnNoClick();
        }
        else if (isPressed)
        {
            TempoControl.m_instance.SetPlayerAction(DebugKeyCode);
        }

        // For A or D this hits the default case, so no button is highlighted.
        if (isPressed)
        {
            ControlMgr.instance.setWhichBtnClick(DebugKeyCode);
        }
    }
}
