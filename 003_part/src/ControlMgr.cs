/*
 * Manages the highlight of the jump, attack and defend buttons and their cooldown overlays.
 * startCD and startJumpCD record a start time and fill their sprites. Update drains the sprites
 * each frame using the shared GCDTime, and EndCD or endJumpCD hides them. setWhichBtnClick
 * highlights one button for a key.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlMgr : MonoBehaviour {
    public GameObject ATKBtn;
    public GameObject DefBtn;
    public GameObject JumpBtn;

    //Skill CD
    private bool IsStartJumpCD;
    private float StartJumpTime;
    public UIFilledSprite JumpSprite;

    private bool IsStartCD;
    private float StartTime;
    public List<UIFilledSprite> CDSpriteList;
    
    /// <summary>
    /// Cooldown length in seconds, shared by the jump cooldown and the general cooldown. It starts
    /// at 0, so GCDTime must be set to a positive value before a cooldown runs.
    /// </summary>
    private float mGCDTime;
    public float GCDTime {
        set { mGCDTime = value; }
    }

    public static ControlMgr instance;

    public void setAllBtnNoClick() {
        JumpBtn.GetComponent<InputBtn>().setIsHover(false);
        ATKBtn.GetComponent<InputBtn>().setIsHover(false);
        DefBtn.GetComponent<InputBtn>().setIsHover(false);
    }

    public void startJumpCD(){
        IsStartJumpCD = true;
        StartJumpTime = Time.time;
        JumpSprite.enabled = true;
        JumpSprite.fillAmount = 1;
    }

    public void endJumpCD() {
        IsStartJumpCD = false;
        JumpSprite.enabled = false;
    }

    public void startCD() {
        IsStartCD = true;
        StartTime = Time.time;
        for (int i = 0; i < CDSpriteList.Count; i++) {
            CDSpriteList[i].enabled = true;
            CDSpriteList[i].fillAmount = 1;
        }        
    }

    public void EndCD() {
        IsStartCD = false;
        for (int i = 0; i < CDSpriteList.Count; i++) {
            CDSpriteList[i].enabled = false;            
        }
    }

    /// <summary>
    /// W highlights the jump button, S the attack button and X the defend button, and each clears
    /// the other two. Any other key changes nothing.
    /// </summary>
    public void setWhichBtnClick(KeyCode Key) {
        switch (Key) {
            case KeyCode.W:
                JumpBtn.GetComponent<InputBtn>().setIsHover(true);
                ATKBtn.GetComponent<InputBtn>().setIsHover(false);
                DefBtn.GetComponent<InputBtn>().setIsHover(false);
                break;
            case KeyCode.S:
                JumpBtn.GetComponent<InputBtn>().setIsHover(false);
                ATKBtn.GetComponent<InputBtn>().setIsHover(true);
                DefBtn.GetComponent<InputBtn>().setIsHover(false);
                break;
            case KeyCode.X:
                JumpBtn.GetComponent<InputBtn>().setIsHover(false);
                ATKBtn.GetComponent<InputBtn>().setIsHover(false);
                DefBtn.GetComponent<InputBtn>().setIsHover(true);
                break;
            default:
                break;
        }
    }

	// Use this for initialization
	void Awake () {
        instance = this;
	}

	/// <summary>
	/// The overlays stay hidden until a cooldown starts.
	/// </summary>
	void Start () {
        for (int i = 0; i < CDSpriteList.Count; i++) {
            CDSpriteList[i].enabled = false;
        }       
        JumpSprite.enabled = false;
    }

    // Update is called once per frame
    void Update() {
        // Fill is 1 minus elapsed time over GCDTime, so with GCDTime 2 and 0.5 s elapsed it is
        // 0.75. Once the fill is no longer above 0 the sprite stops updating, but it stays shown
        // until the matching end call.
        if (IsStartCD) {
            for (int i = 0; i < CDSpriteList.Count; i++) {
                if (CDSpriteList[i].fillAmount > 0) {
                    CDSpriteList[i].fillAmount = 1 - (Time.time - StartTime) / mGCDTime; 
                }
            }
        }
        if (IsStartJumpCD) {
            if (JumpSprite.fillAmount > 0) {
                JumpSprite.fillAmount = 1 - (Time.time - StartJumpTime) / mGCDTime;
            }
        }
    }
}
