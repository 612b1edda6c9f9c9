/*
 * Shows a tempo-command tutorial overlay: a main sprite plus one arrow sprite per command
 * direction. PlayerCommand picks which arrow setMoveSpriteEnabled toggles and which way Update
 * slides MainSprite. The slide starts at initPos, captured in Start after initUI hides every
 * sprite. It stops once the offset passes Scale. _startMoveNewUI hides the arrow and main sprite
 * and zeroes ScaleDiff so the next slide starts from nothing.
 */
using UnityEngine;
using System.Collections;

public class TouchMoveNewUI : MonoBehaviour {
    /// <summary>
    /// Set in Awake; the last instance to wake is the one other code reaches.
    /// </summary>
    public static TouchMoveNewUI instance;
    public UISprite MainSprite;
    public UISprite MakePoweSprite;
    public UISprite MoveRightSprite;
    public UISprite MoveLeftSprite;
    public UISprite MoveUpSprite;
    public UISprite MoveDownSprite;
    public UISprite MoveMakePowerSprite;
    public UISprite InitTempoSprite;
    public UILabel TempoNotifyStr;
    public GameObject TempoNotifyUI;
    /// <summary>
    /// Distance MainSprite may travel from initPos before Update stops moving it.
    /// </summary>
    public float Scale = 0.3f;
    /// <summary>
    /// Speed in units per second.
    /// </summary>
    public float MoveScale = 1.5f;
    private bool IsSetMainSprite = false;
    private Vector3 initPos;
    public bool IsShowTurtorial = true;
    private float ShowTime = 1.5f;
    private bool IsFinalTempoVisible = false;
    /// <summary>
    /// Current distance from initPos along the active axis.
    /// </summary>
    private float ScaleDiff;
    private TempoCommand PlayerCommand;
    void OnDestroy(){
        MainSprite = null;
        MakePoweSprite = null;
        MoveRightSprite = null;
        MoveLeftSprite = null;
        MoveUpSprite = null;
        MoveDownSprite = null;
        MoveMakePowerSprite = null;
        InitTempoSprite = null;
    }
    void Awake(){
        TouchMoveNewUI.instance = this;
    }
	// Use this for initialization
	void Start () {
        initUI();
        // Read after initUI so the slide origin is the sprite's layout position.
        initPos = MainSprite.transform.position;        
	}

    public void initUI() {
        MainSprite.enabled = false;
        MakePoweSprite.enabled = false;
        MoveRightSprite.enabled = false;
        MoveLeftSprite.enabled = false;
        MoveUpSprite.enabled = false;
        MoveDownSprite.enabled = false;
        MoveMakePowerSprite.enabled = false;
        InitTempoSprite.enabled = false;
        TempoNotifyUI.SetActive(false);
    }
    public void visibleInitTempoUI(bool IsVisible, int TempoCount) {
    }
    public void startMoveNewUI() {
    }
    IEnumerator _startMovePowerNewUI() {
        MakePoweSprite.enabled = true;
        // The [FFFF00]...[-] part is NGUI colour markup that tints the middle word yellow.
        TempoNotifyStr.text = "第4拍[FFFF00]點擊[-]";
        setMoveSpriteEnabled(true);
        // The power hint and arrow stay up for ShowTime seconds of scaled time.
        yield return new WaitForSeconds(ShowTime);
        MakePoweSprite.enabled = false;
        setMoveSpriteEnabled(false);
    }
    void Update() {
        if (IsSetMainSprite) {
            // Each frame adds MoveScale*deltaTime, then stops once the offset exceeds Scale. With
            // 1.5 and 0.3 that is about 0.2 s, overshooting by at most one frame's step.
            if (ScaleDiff > Scale) {
                return;
            }
            // Right and up are positive and back and defend negative. MakePower commands have no
            // case here, so the sprite does not move for them.
            switch (PlayerCommand) {
                case TempoCommand.ForWardAndAttack:
                case TempoCommand.Turtorial_Foward:
                    MainSprite.transform.position = new Vector3(MainSprite.transform.position.x + MoveScale * Time.deltaTime, MainSprite.transform.position.y, MainSprite.transform.position.z);
                    // Absolute value, so the Scale limit also works for leftward and downward
                    // slides.
                    ScaleDiff = Mathf.Abs(MainSprite.transform.position.x - initPos.x);
                    break;
                case TempoCommand.Jump:
                case TempoCommand.Turtorial_Jump:
                    MainSprite.transform.position = new Vector3(MainSprite.transform.position.x, MainSprite.transform.position.y + MoveScale * Time.deltaTime, MainSprite.transform.position.z);
                    ScaleDiff = Mathf.Abs(MainSprite.transform.position.y - initPos.y);
                    break;
                case TempoCommand.GoBack:
                case TempoCommand.Turtorial_Back:
                    MainSprite.transform.position = new Vector3(MainSprite.transform.position.x - MoveScale * Time.deltaTime, MainSprite.transform.position.y, MainSprite.transform.position.z);
                    ScaleDiff = Mathf.Abs(MainSprite.transform.position.x - initPos.x);
                    break;
                case TempoCommand.Defeat:
                case TempoCommand.Turtorial_Defend:
                case TempoCommand.Turtorial_Defend1:
                    MainSprite.transform.position = new Vector3(MainSprite.transform.position.x, MainSprite.transform.position.y - MoveScale * Time.deltaTime, MainSprite.transform.position.z);
                    ScaleDiff = Mathf.Abs(MainSprite.transform.position.y - initPos.y);
                    break;
            }
        }
    }
    void setMoveSpriteEnabled(bool IsVisble) {
        // Records whether the final-tempo arrow is showing.
        IsFinalTempoVisible = IsVisble;
        if (!IsVisble) {
            visibleInitTempoUI(true, 1);
        }
        // Each command and its tutorial variant share one arrow. Commands not listed change no
        // sprite.
        switch (PlayerCommand) {
            case TempoCommand.ForWardAndAttack:
            case TempoCommand.Turtorial_Foward:
                MoveRightSprite.enabled = IsVisble;
                break;
            case TempoCommand.Jump:
            case TempoCommand.Turtorial_Jump:
                MoveUpSprite.enabled = IsVisble;
                break;
            case TempoCommand.MakePower:
            case TempoCommand.Turtorial_Attack:
            case TempoCommand.Turtorial_Super01:
                MoveMakePowerSprite.enabled = IsVisble;
                break;
            case TempoCommand.GoBack:
            case TempoCommand.Turtorial_Back:
                MoveLeftSprite.enabled = IsVisble;
                break;
            case TempoCommand.Defeat:
            case TempoCommand.Turtorial_Defend:
            case TempoCommand.Turtorial_Defend1:
                MoveDownSprite.enabled = IsVisble;
                break;
        }
    }
    void _startMoveNewUI() {
        setMoveSpriteEnabled(false);
        MainSprite.enabled = false;
        IsSetMainSprite = false;
        ScaleDiff = 0;
    }
}
