/*
 * Runs a rhythm-driven battle control. It counts touches that land on a beat interval derived from
 * a BPM value, and turns the fourth beat into a gesture command that is sent to the avatars. An
 * automatic mode fakes that input on a cooldown timer from Update. It also owns a bank of
 * AudioSources: clips are requested by name prefix through MusicMgr and routed to music, skill,
 * voice, sound, tempo or fever channels. LastTempoTime, TempCount, iAnimatiorCount and
 * DebugKeyCode are shared by Update, the cooldown coroutines and the input handlers. Start must
 * call CreateAudioSource before OnSubmit, because OnSubmit sets the pitch on the tempo and fever
 * sources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// A single live instance is reachable through m_instance, which Awake sets and OnDestroy clears;
/// other code calls into it both statically and through direct references.
/// </summary>
public class TempoControl : MonoBehaviour {
    //------------------------------------------------------------------------

    [System.NonSerialized]
    public bool IsInFever = false;

    /// <summary>
    /// Chooses the gesture used by automatic play and by the fourth beat: W is up, A is left, S is
    /// a tap, D is right and X is down. Start sets it to X, so down (Defeat) is the default.
    /// </summary>
    private KeyCode DebugKeyCode = KeyCode.None;
    public KeyCode getDebugKeyCode
    {
        get
        {
            return DebugKeyCode;
        }
    }

    public UIAtlas BuffAtlas;
    public UIAtlas BattleAtlas;




    private string TempoShowStr = "PW_PetVoice_Normal";
    private string TempoFeverShowStr = "PW_PetVoice_Fever";
    /// <summary>
    /// Prefix for the confirmation sound in playAllTempoMusic. For example, Jump gives
    /// "PW_Sound_EnterJUMP", which contains "PW_Sound" and so plays as a .wav on the sound channel.
    /// </summary>
    private string TempoEnterStr = "PW_Sound_Enter";
    public int FeverComboCount = 5;              //面板變色的setp數
    public int ComboCount = 0;
    /// <summary>
    /// The base BPM. At 120 a beat lasts 60 / 120 = 0.5 s. OnSubmit also uses this value as the
    /// reference when it sets pitch.
    /// </summary>
    public int BPMValue = 120;                  //節拍器單一拍子速度
    /// <summary>
    /// Tolerance as a fraction of a beat. At 120 BPM, 0.4 × 0.5 s gives a window of ±0.2 s around
    /// the expected beat time.
    /// </summary>
    public float AcceptTempoDiffPer = 0.4f;     //允許節拍的前後誤差值
    /// <summary>
    /// Multiplied by TempoTime to get mPlayTotalTime. At 120 BPM that is 4 × 0.5 = 2 s, which
    /// GCDTime returns as the automatic-play cooldown.
    /// </summary>
    public int TempoMaxNum = 4;                 //節拍器次數
    public static TempoControl m_instance;
    /// <summary>
    /// Seconds per beat. Start sets it from BPMValue, and OnSubmit replaces it with a value from
    /// the scene BPM.
    /// </summary>
    private float TempoTime;
    public float GetTempoTime
    {
        get
        {
            return TempoTime;
        }
    }
    /// <summary>
    /// Computed only in Start from the inspector BPM. OnSubmit does not recompute it, so GCDTime
    /// stays based on BPMValue even after the scene BPM changes TempoTime.
    /// </summary>
    private float mPlayTotalTime;
    public float PlayTotalTime
    {
        get
        {
            return mPlayTotalTime;
        }
    }
    /// <summary>
    /// Time.time of the last accepted beat or automatic action. The cooldown paths reset it to 0,
    /// which makes Update's elapsed-time check pass on the next frame.
    /// </summary>
    private float LastTempoTime = 0.0f;         //上一次拍擊時間點
    /// <summary>
    /// Holds TempoTime × AcceptTempoDiffPer and is recomputed together with TempoTime.
    /// </summary>
    private float AcceptTempoDiffTime = 0.0f;   //允許節拍的前後誤差值 (時間)

    /// <summary>
    /// Written only by SetTempoResult, with a code from 0 to 4 for the resolved gesture.
    /// </summary>
    private int TempoHitResult = 0;
    /// <summary>
    /// Set only when ChangeTempoState switches from off to on, so it marks the start of the current
    /// run of good beats.
    /// </summary>
    private float StartTempoTime = 0.0f;
    private bool TempoState = false;
    private bool ComboCmdCheck = false;
    /// <summary>
    /// This timestamp and the next are refreshed on every input event, and every frame before the
    /// game starts.
    /// </summary>
    private float BubbleTalkTime = 0.0f;
    private float NewPlayerTalkTime = 0.0f;
    private float TempoTmp = 0.0f;
    /// <summary>
    /// Cached in Start from the combo sprite's TweenScale component.
    /// </summary>
    private TweenScale ComboSpriteScale;

    /// <summary>
    /// Applied to the music, tempo and fever sources. fSoundVolumn covers the skill, pet-voice, tip
    /// and sound sources.
    /// </summary>
    private float fMusicVolumn = 1f;
    private float fSoundVolumn = 1f;


    /// <summary>
    /// Drops references and empties collections. Because m_instance is cleared here, static access
    /// through it returns null after this component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        BuffAtlas = null;
        BattleAtlas = null;

        m_instance = null;

        TouchMapData.Clear();
        TouchMapData = null;

        DebugTouchData = null;
        DebugNewTouchData = null;

        MusicSource = null;
        SkillSource = null;
        PetVoiceSource = null;
        TipVoiceSource = null;
        SoundSource = null;
        TempoSource = null;
        FeverSource = null;
        
        lHitPlayerid.Clear();
        lHitPlayerid = null;
    }

    /// <summary>
    /// Setting the instance in Awake makes it available before any Start method, including this
    /// component's own Start.
    /// </summary>
    void Awake()
    {
        m_instance = this;
    }

    /// <summary>
    /// Counts accepted beats in the current sequence. Zero means the next touch begins a new
    /// sequence, and InputEndTouchEvent and every failure path set it back to 0.
    /// </summary>
    int TempCount = 0;
    /// <summary>
    /// Order matters here. The BattleUIObj scales are cached before the fever objects are hidden,
    /// and CreateAudioSource has to run before OnSubmit touches TempoSource and FeverSource.
    /// </summary>
    void Start()
    {
        DebugKeyCode = KeyCode.None;
        DebugNewTouchData.phaseState = TouchPhase.Began;

        // The config value is read as a percentage. For example, "30" becomes 0.3. Convert.ToInt32
        // throws on text that is not numeric.
        TouchThresholdValue = System.Convert.ToInt32(Config.instance().Get("TouchThreshold")) / 100.0f;

        DebugKeyCode = KeyCode.X;
        // At the default 120 BPM this gives TempoTime 0.5 s, a tolerance of 0.2 s, and
        // mPlayTotalTime 2 s.
        TempoTime = 60.0f / (float)BPMValue;                        //節拍器單一拍子速度
        AcceptTempoDiffTime = TempoTime * AcceptTempoDiffPer;       //允許節拍的前後誤差值
        mPlayTotalTime = TempoTime * (float)TempoMaxNum;

        // Keeps the starting scales of the fever visuals, which are read before the fever objects
        // are deactivated below.
        FeverImgBG_Scale = new Vector2(BattleUIObj.mInstance.OnFeverImg_BG.transform.localScale.x, BattleUIObj.mInstance.OnFeverImg_BG.transform.localScale.y);
        FeverImgWord_Scale = new Vector2(BattleUIObj.mInstance.OnFeverImg_Word.transform.localScale.x, BattleUIObj.mInstance.OnFeverImg_Word.transform.localScale.y);
        FeverFire_Scale = new Vector2(BattleUIObj.mInstance.FeverLeft.transform.localScale.x, BattleUIObj.mInstance.FeverLeft.transform.localScale.y);
        CheckBoxSparkingStateChange(true);

        BattleUIObj.mInstance.ComboSprite.enabled = false;
        ComboSpriteScale = BattleUIObj.mInstance.ComboSprite.GetComponent<TweenScale>();



        FeverInitAniObjScale = new Vector2(BattleUIObj.mInstance.FeverInitAniObj.transform.localScale.x, BattleUIObj.mInstance.FeverInitAniObj.transform.localScale.y);
        FeverInitImgWordScale = new Vector2(BattleUIObj.mInstance.FeverInitImg_Word.transform.localScale.x, BattleUIObj.mInstance.FeverInitImg_Word.transform.localScale.y);

        BattleUIObj.mInstance.OnFeverImg.SetActive(false);
        BattleUIObj.mInstance.FeverInitImg.SetActive(false);
        BattleUIObj.mInstance.FeverLeft.SetActive(false);
        BattleUIObj.mInstance.FeverRight.SetActive(false);




        // Device input now comes in through EventInputEventCallBack, which expects a CDTouchData
        // as the first argument.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Device_Input, EventInputEventCallBack);

        // The notify banner stays visible only for new players, who get the command-blocked hints
        // from InputEndTouchEvent.
        if (!PlayerAvatarObj.instance.IsNew)
        {
            BattleUIObj.mInstance.NotifyUI.SetActive(false);
        }

        CreateAudioSource();

        // A scene BPM of 0 makes OnSubmit return early, so the inspector BPM stays in effect.
        this.OnSubmit(TreasureNPCMgr.instance.SceneBMPValue);

        GameStateController.ControlGameStatePause(false);
    }

    /// <summary>
    /// Each call starts another blink coroutine. Calls made close together overlap and can fight
    /// over the warning image.
    /// </summary>
    public void playWarningImgVisible()
    {
        StartCoroutine(PlayWarning());
    }

    /// <summary>
    /// Plays the boss tip voice, then blinks the warning image five times, 0.5 s on and 0.5 s off.
    /// That takes about 5 s and leaves the image hidden.
    /// </summary>
    IEnumerator PlayWarning()
    {
        m_instance.PlayAudio("PW_TipVoice_Bosstip");
        for (int i = 0; i < 5;i++)
        {
            BattleUIObj.mInstance.WarningImgUI.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            BattleUIObj.mInstance.WarningImgUI.SetActive(false);
            yield return new WaitForSeconds(0.5f);
        }
        yield return null;
    }

    #region 角色跑動與停止

    /// <summary>
    /// This is the automatic-play cooldown that Update and RobotStart use, so it follows
    /// mPlayTotalTime rather than the current TempoTime.
    /// </summary>
    public float GCDTime
    {
        get
        {
            return PlayTotalTime; 
        } 
    }

    /// <summary>
    /// While true, Update calls RobotStart each time a cooldown has elapsed and no animation or
    /// action is pending.
    /// </summary>
    public bool isStartRobot
    {
        get { return mStartRobot; }
        set { mStartRobot = value; }
    }

    /// <summary>
    /// Setting this flag has side effects. It also turns the automatic loop on or off, sets
    /// GameStateController.isRobot, unpauses the game, sends a movement update with no action, and
    /// clears isAction so the loop can fire.
    /// </summary>
    public bool isQuickRobot
    {
        get { return mQuickRobot; }
        set
        {
            mQuickRobot = value;
            this.isStartRobot = value;
            GameStateController.isRobot = value;
            GameStateController.ControlGameStatePause(false);
            EntityManager.setAllAvatarGo(isForWord, false, false);
            isAction = false;
        }
    }

    bool mStartRobot = false;
    bool mQuickRobot = false;

    bool isRoboting = false;

    /// <summary>
    /// Runs one automatic step. It cancels any pending timeout so only one runs at a time, starts
    /// the ControlMgr cooldown, builds a touch, and dispatches it through the same guards as real
    /// input. For jump (W) the cooldown doubles, for example from 2 s to 4 s at 120 BPM, and the
    /// jump cooldown starts as well.
    /// </summary>
    void RobotStart()
    {
        StopCoroutine("CDTimeOut");
        float CDTime = this.GCDTime;

        if (DebugKeyCode == KeyCode.W)
        {
            ControlMgr.instance.GCDTime = this.GCDTime * 2;
            CDTime = this.GCDTime * 2;
            ControlMgr.instance.startJumpCD();
        }
        else
        {
            ControlMgr.instance.GCDTime = this.GCDTime;
        }

        
        ControlMgr.instance.startCD();


        // Only the final Ended value stays on the touch. The gesture is filled in later from
        // DebugKeyCode.
        CDTouchData nowTouchData = new CDTouchData();
        nowTouchData.phaseState = TouchPhase.Began;
        nowTouchData.phaseState = TouchPhase.Ended;

        // In quick mode DebugKeyCode is chosen again before each dispatch, so the gesture follows
        // the avatar's health and battle state.
        if (isQuickRobot)
        {
            DesideRobotAction();
        }

        this._InputBeginTouchEvent4New(nowTouchData);

        // The coroutine is started by name so that StopCoroutine("CDTimeOut") in RobotStart and
        // _SetPlayerAction can cancel it.
        StartCoroutine("CDTimeOut", CDTime);
    }


    /// <summary>
    /// When the wait ends, it closes both cooldowns and resets LastTempoTime and the animation
    /// count. This lets Update start the next step at once. The avatar animation is cancelled
    /// unless the avatar is in super mode or an action is queued.
    /// </summary>
    IEnumerator CDTimeOut(float time)
    {
        yield return new WaitForSeconds(time);
        ControlMgr.instance.EndCD();
        ControlMgr.instance.endJumpCD();
        LastTempoTime = 0.0f;
        iAnimatiorCount = 0;

        if (PlayerAvatarObj.instance.IsInSuperMan || isAction)
        {
            yield break;
        }

        EntityManager.SetCancelAnimation();
    }

    /// <summary>
    /// Performs the same reset as the end of CDTimeOut, but without waiting and without cancelling
    /// animations.
    /// </summary>
    public void ClearRobotFlag()
    {
        ControlMgr.instance.EndCD();
        ControlMgr.instance.endJumpCD();
        LastTempoTime = 0.0f;
        iAnimatiorCount = 0;
    }

    /// <summary>
    /// Restarts the coroutine, so when calls arrive quickly one after another only the latest key
    /// takes effect.
    /// </summary>
    public void SetPlayerAction(KeyCode inputkey)
    {
        StopCoroutine("_SetPlayerAction");
        StartCoroutine("_SetPlayerAction", inputkey);

    }

    /// <summary>
    /// When switching to a key other than W, it first queues a movement with no action. After 0.1
    /// s, switching into W from another key cancels the pending timeout and the queued movement,
    /// and clears the timing and cooldowns. The key is then stored and automatic play is switched
    /// on.
    /// </summary>
    IEnumerator _SetPlayerAction(KeyCode inputkey)
    {
        if (DebugKeyCode != inputkey && inputkey != KeyCode.W)
        {
            SetPlayerGo(false, false);
        }

        yield return new WaitForSeconds(0.1f);

        if (DebugKeyCode != KeyCode.W && inputkey == KeyCode.W)
        {
            StopCoroutine("CDTimeOut");
            isGo_Flag = false;


            LastTempoTime = 0.0f;

            isAction = false;
            iAnimatiorCount = 0;
            ControlMgr.instance.EndCD();
            ControlMgr.instance.endJumpCD();

        }
        DebugKeyCode = inputkey;
        if (!isStartRobot)
        {
            this.isStartRobot = true;
        }

    }

    /// <summary>
    /// Requests for an action are ignored during super mode. Otherwise the request is stored, and
    /// Update carries it out through PlayerGoAction once the start flag is set.
    /// </summary>
    public void SetPlayerGo(bool _isForWord, bool _isAction)
    {
        if (PlayerAvatarObj.instance.IsInSuperMan && _isAction == true)
        {
            return;
        }
        isForWord = _isForWord;
        isAction = _isAction;
        isGo_Flag = true;
    }

    /// <summary>
    /// An action request outside jump mode resets the beat timing and both cooldowns, and tells the
    /// avatars to clear their cooldown too.
    /// </summary>
    void PlayerGoAction()
    {
        bool isClearCD = false;

        if (isAction && DebugKeyCode != KeyCode.W)
        {
            LastTempoTime = 0.0f;
            iAnimatiorCount = 0;
            isClearCD = true;
            ControlMgr.instance.EndCD();
            ControlMgr.instance.endJumpCD();
        }

        EntityManager.setAllAvatarGo(isForWord, isAction, isClearCD);
    }

    /// <summary>
    /// With health at 50% or below it picks X (down, Defeat). Otherwise, in battle it picks S (tap,
    /// MakePower) and calls DoLineUp(false); outside battle it picks D (right, ForWardAndAttack).
    /// </summary>
    void DesideRobotAction()
    {
        if (PlayerAvatarObj.instance.GetNowBloodPercent() <= 50)
        {
            DebugKeyCode = KeyCode.X;
        }
        else
        {
            if (PlayerAvatarObj.instance.IsBattleState())
            {
                DebugKeyCode = KeyCode.S;
                PlayerAvatarObj.instance.DoLineUp(false);
            }
            else
            {
                DebugKeyCode = KeyCode.D;
            }
        }
    }

    /// <summary>
    /// Maps touchID to the position where the touch began. _InputEventCallBack fills it, and
    /// CheckIsNoInputEndEvent removes the entry when it resolves that touch.
    /// </summary>
    private Dictionary<int, Vector2> TouchMapData = new Dictionary<int, Vector2>();

    /// <summary>
    /// Drops input during super mode, after a win, before start, or while a tutorial UI exists. On
    /// death it also closes the cooldowns, resets the beat count and turns automatic play off,
    /// using the quick-mode setter's side effects when quick mode is on.
    /// </summary>
    private void _InputBeginTouchEvent4New(CDTouchData TouchData)
    {
        if (PlayerAvatarObj.instance.IsInSuperMan)
        {
            return;
        }

        if (BattleInfoMgr.instance().IsWin == 1)
        {
            return;
        }

        if (!StartUIControl.instance.IsStartGO)
        {
            return;
        }

        if (PlayerAvatarObj.instance.TurtorialUIObj != null)
        {
            return;
        }

       
        if ( PlayerAvatarObj.instance.IsDead )
        {
            ControlMgr.instance.EndCD();
            ControlMgr.instance.endJumpCD();
            TempCount = 0;
            isStartRobot = false;
            if (isQuickRobot)
            {
                isQuickRobot = false;
            };

           
            return;
        }

        this.InputBeginTouchEvent4New(TouchData);
    }

    /// <summary>
    /// Turns DebugKeyCode into a gesture and resolves the command right away through
    /// InputEndTouchEvent, skipping beat counting. Keys other than W, A, S, D and X send nothing.
    /// </summary>
    private void InputBeginTouchEvent4New(CDTouchData TouchData)
    {
        if (DebugKeyCode == KeyCode.W)//上
        {
            TouchData.nowGesture = IEnumGestureRes.UpSide;
            DebugTouchData = TouchData;
            DebugPlayFinal();
        }
        else if (DebugKeyCode == KeyCode.A)//左
        {
            TouchData.nowGesture = IEnumGestureRes.LeftSide;
            DebugTouchData = TouchData;
            DebugPlayFinal();
        }
        else if (DebugKeyCode == KeyCode.S)//點擊
        {
            TouchData.nowGesture = IEnumGestureRes.None;
            DebugTouchData = TouchData;
            DebugPlayFinal();
        }
        else if (DebugKeyCode == KeyCode.D)//右
        {
            TouchData.nowGesture = IEnumGestureRes.RightSide;
            DebugTouchData = TouchData;
            DebugPlayFinal();
        }
        else if (DebugKeyCode == KeyCode.X)//下
        {
            TouchData.nowGesture = IEnumGestureRes.DownSide;
            DebugTouchData = TouchData;
            DebugPlayFinal();
        }
    }

    /// <summary>
    /// Counts avatar animations still in progress. Automatic play waits until it reaches 0. The End
    /// call clamps it at 0, so an End without a matching Start does not drive it negative.
    /// </summary>
    int iAnimatiorCount = 0;

    public void SetAvatarAnimatiorStart()
    {
        iAnimatiorCount++;
    }

    public void SetAvatarAnimatiorEnd()
    {
        iAnimatiorCount--;
        if (iAnimatiorCount < 0)
        {
            iAnimatiorCount = 0;
        }
    }

    #endregion

    public void CheckBoxSparkingStateChange(bool state)
    {
        IsSparkling = state;
    }
  

    #region 原本的寫法會有正式版跳出遊戲畫面的問題

    /// <summary>
    /// The cast throws if args is empty or args[0] is not a CDTouchData.
    /// </summary>
    public void EventInputEventCallBack(string eventName, object[] args)
    {
        CDTouchData TouchData = (CDTouchData)args[0];
        this.InputEventCallBack(eventName, TouchData);
    }

    #endregion

    /// <summary>
    /// Ignores input while the game is paused with timeScale 0.
    /// </summary>
    public void InputEventCallBack(string eventName, CDTouchData TouchData)
    {
        if (Time.timeScale == 0.0f)
        {
            return;
        }
        this._InputEventCallBack(TouchData);
    }

    /// <summary>
    /// In a tutorial no input is handled. Otherwise every event refreshes the idle-talk timestamps.
    /// A Began touch records its start position by touch ID and is passed to the dialogue manager
    /// when it is waiting for a touch.
    /// </summary>
    private void _InputEventCallBack(CDTouchData TouchData)
    {
        if (PlayerAvatarObj.instance.IsTurtorialObj())
        {
            return;
        }

        BubbleTalkTime = Time.time;
        NewPlayerTalkTime = Time.time;
        if (TouchData.phaseState == TouchPhase.Began)
        {
            TouchMapData[TouchData.touchID] = TouchData.touchPosition;

            if (DialogueManager.Instance.touchEvent)
            {
                DialogueManager.Instance.InputEventCallBack();
            }
        }
        
    }

    /// <summary>
    /// Uses the same guard chain as _InputBeginTouchEvent4New, plus IsPlayerShow. On death it only
    /// resets the beat count and does not touch the cooldowns or automatic play.
    /// </summary>
    private void _InputBeginTouchEvent(CDTouchData TouchData)
    {
        if (PlayerAvatarObj.instance.IsInSuperMan)
        {
            return;
        }

        if (BattleInfoMgr.instance().IsWin == 1)
        {
            return;
        }

        if (!StartUIControl.instance.IsStartGO)
        {
            return;
        }

        if (PlayerAvatarObj.instance.TurtorialUIObj != null)
        {
            return;
        }

        if (IsPlayerShow)
        {
            return;
        }

        if (PlayerAvatarObj.instance.IsDead)
        {

            TempCount = 0;
            return;
        }
        this.InputBeginTouchEvent(TouchData);
    }

    /// <summary>
    /// Logs only for new players who have at least one pet in line. Screen coordinates are
    /// normalised: x 540 on a 1080-wide screen is logged as 0.5. A count of -1 logs a failure with
    /// the current TempCount. Any gesture other than Nothing, including None (a tap), adds a Phase
    /// field.
    /// </summary>
    private void ReportTempoLog(int TempoCount, CDTouchData TouchData, IEnumGestureRes PhreaseRes = IEnumGestureRes.Nothing)
    {
        if (!PlayerAvatarObj.instance.IsNew)
        {
           
            return;
        }

        if (PlayerAvatarObj.instance.lLinePet.Count == 0)
        {
            return;
        }
        float ScreenPointX = 0.0f;
        float ScreenPointY = 0.0f;
        if (TouchData != null)
        {
            Vector2 Position = TouchData.beginPosition;
            ScreenPointX = Position.x / Screen.width;
            ScreenPointY = Position.y / Screen.height;
        }
        Vector3 WorldPosition = PlayerAvatarObj.instance.lLinePet[0].transform.position;
        if (TempoCount == -1)
        {
            Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[Tempo] SceneName,{0},Position,{1},{2},{3},TempCountFailed,{4}", ProcessingInfo.instance.SceneName, WorldPosition.x, WorldPosition.y, WorldPosition.z, TempCount));
        }
        else if (PhreaseRes != IEnumGestureRes.Nothing)
        {
            Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[Tempo] SceneName,{0},Position,{1},{2},{3},TempoCount,{4},Phase,{5},ScreenX,{6},ScreenY,{7}", ProcessingInfo.instance.SceneName, WorldPosition.x, WorldPosition.y, WorldPosition.z, TempoCount, PhreaseRes.ToString(), ScreenPointX, ScreenPointY));
        }
        else
        {
            Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[Tempo] SceneName,{0},Position,{1},{2},{3},TempoCount,{4},ScreenX,{5},ScreenY,{6}", ProcessingInfo.instance.SceneName, WorldPosition.x, WorldPosition.y, WorldPosition.z, TempoCount, ScreenPointX, ScreenPointY));
        }
    }

 
    /// <summary>
    /// Plays the failure feedback first, then clears the sequence and turns the tempo state off, so
    /// the next touch counts as beat 1 again.
    /// </summary>
    public void playerTempoFaield()
    {
        playFailedMusic();
        TempCount = 0;
        IsCheckTempoError = false;
        ChangeTempoState(false);

        updateComboLabel(-1);
    }

    /// <summary>
    /// True while a sequence is in progress. It is cleared on failure and when a command resolves.
    /// </summary>
    bool IsCheckTempoError = false;
    bool IsPlayerShow = false;
    /// <summary>
    /// Accepts the touch when it starts a sequence, when automatic play is on, or when it arrives
    /// one beat after the last one within tolerance. With a beat of 0.5 s, a tolerance of 0.2 s and
    /// the last beat at 10.0 s, a touch at 10.6 s gives |0.1| and is accepted, while a touch at
    /// 10.8 s gives 0.3 and fails.
    /// </summary>
    private void InputBeginTouchEvent(CDTouchData TouchData)
    {
        ComboCmdCheck = false;
       
        if (TempCount == 0 || (Mathf.Abs(Time.time - LastTempoTime - TempoTime)) <= AcceptTempoDiffTime || this.isStartRobot)    //第一次拍或者間距為TempoTime 代表節拍正確
        {
            LastTempoTime = Time.time;
            IsCheckTempoError = true;
            TempCount++;
            ChangeTempoState(true);
            SetTempoCount(TempCount);
        }
        else      //如果不正確讓Count歸0 從頭開始 失敗
        {
            playerTempoFaield();
        }

        // After a failure the count is 0 and neither branch runs. Beats 1 to 3 give audio and
        // visual feedback and move the hint UI on, and beat 4 resolves a command.
        if (TempCount < 4 && TempCount >= 1)
        {
            ReportTempoLog(TempCount, TouchData);

            if (TempCount == 1)
            {
                playEnter1();
            }
            else if (TempCount == 2)
            {
                playEnter2();
            }

            {
                // The touch effect is placed at the world point under where the touch began.
                Vector3 ScreenPos = new Vector3(TouchData.beginPosition.x,
                                                TouchData.beginPosition.y, 0);
                Vector3 WorldPos = CameraControl.ScreenToWorldPoint(ScreenPos);
                ParticleEffectMgr.ShowParticle("P_stg_TouchEffect_02_06", WorldPos, Quaternion.identity, Vector3.zero, 1.0f, null, null);
            }
            
            // After beats 1 and 2 the hint for the next beat (count + 1) is shown. On beat 3 that
            // hint is hidden and the moving hint UI starts.
            if (TempCount == 3)
            {
                playEnter3();
                TouchMoveNewUI.instance.visibleInitTempoUI(false, 1); //顯示第一個
                TouchMoveNewUI.instance.startMoveNewUI(); //顯示第一個
            }
            else
            {
                TouchMoveNewUI.instance.visibleInitTempoUI(true, TempCount + 1); //顯示第幾拍出現下一個UI
            }

        }
        else if (TempCount == 4)
        {
            // On the fourth beat a timeout is started first. If no end event comes within one
            // beat, CheckIsNoInputEndEvent works out the gesture from the touch path. Any of the
            // listed keys resolves at once instead, and the resulting IsPlayerTouchEnd = true
            // stops the timeout from resolving a second time.
            playEnter4();

            IsPlayerTouchEnd = false;
            StartCoroutine(CheckIsNoInputEndEvent(TouchData));
            if (DebugKeyCode == KeyCode.W)
            {
                TouchData.nowGesture = IEnumGestureRes.UpSide;
                DebugTouchData = TouchData;
                DebugPlayFinal();
            }
            else if (DebugKeyCode == KeyCode.A)
            {
                TouchData.nowGesture = IEnumGestureRes.LeftSide;
                DebugTouchData = TouchData;
                DebugPlayFinal();
            }
            else if (DebugKeyCode == KeyCode.S)
            {
                TouchData.nowGesture = IEnumGestureRes.None;
                DebugTouchData = TouchData;
                DebugPlayFinal();
            }
            else if (DebugKeyCode == KeyCode.D)
            {
                TouchData.nowGesture = IEnumGestureRes.RightSide;
                DebugTouchData = TouchData;
                DebugPlayFinal();
            }
            else if (DebugKeyCode == KeyCode.X)
            {
                TouchData.nowGesture = IEnumGestureRes.DownSide;
                DebugTouchData = TouchData;
                DebugPlayFinal();
            }
        }
    }

    /// <summary>
    /// Holds the last touch routed through the key-to-gesture path, so DebugPlayFinal can pass it
    /// to InputEndTouchEvent.
    /// </summary>
    private CDTouchData DebugTouchData;
    private CDTouchData DebugNewTouchData = new CDTouchData();
    private void DebugPlayFinal()
    {
        this.InputEndTouchEvent(DebugTouchData);       
    }

    public void updateComboLabel(int ChangeLabelValue)
    {
    }

    /// <summary>
    /// These scales are captured in Start from the fever UI objects.
    /// </summary>
    Vector2 FeverImgBG_Scale = new Vector2();
    Vector2 FeverImgWord_Scale = new Vector2();
    Vector2 FeverFire_Scale = new Vector2();

    Vector2 FeverInitAniObjScale = new Vector2();
    Vector2 FeverInitImgWordScale = new Vector2();

    /// <summary>
    /// Broadcasts the new tempo state and toggles IsInFever and the fever image. Entering fever
    /// also starts the fever track, which mutes the tempo track, plus a bubble line and a pet
    /// voice. Leaving fever stops the fever track and restores the tempo volume.
    /// </summary>
    public void OnFeverFlag(bool flag)
    {
        if (flag)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Tempo_Change, PlayerTempoState.Fever);

            IsInFever = true;
            EntityManager.PlayBubbleTalk("狂熱!!", 0.0f);

            PlayFeverMusic();
            PlayAudio("PW_PetVoice_Fever");

            OnFeverImgVisible(true);
        }
        else
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Tempo_Change, PlayerTempoState.Normal);

            IsInFever = false;
            m_instance.StopFeverMusic();
            OnFeverImgVisible(false);
        }
    }

    private void OnFeverImgVisible(bool IsVisible)
    {
        BattleUIObj.mInstance.OnFeverImg.SetActive(IsVisible);
    }

    #region [Tempo 相關]

    /// <summary>
    /// Waits one beat. If no end event has arrived by then, it works out the gesture from the
    /// touch's path, removes the touch from TouchMapData, and resolves the command.
    /// </summary>
    IEnumerator CheckIsNoInputEndEvent(CDTouchData TouchData)
    {
        yield return new WaitForSeconds(TempoTime);

        if (!IsPlayerTouchEnd)
        {
            TouchData.CalcFinalGestureByFromTo();
            if (TouchMapData.ContainsKey(TouchData.touchID))
            {
                TouchMapData.Remove(TouchData.touchID);
            }
            this.InputEndTouchEvent(TouchData);
        }
    }

    /// <summary>
    /// Set to false on beat 4 and to true once InputEndTouchEvent gets past its guards. The
    /// fourth-beat timeout uses it to avoid a second resolution.
    /// </summary>
    bool IsPlayerTouchEnd = false;
    /// <summary>
    /// Resolves the command. Before start or after a win it returns before touching any state.
    /// Otherwise it ends the sequence, logs, and maps the gesture to a command: a tap gives
    /// MakePower, up gives Jump, left gives GoBack, down gives Defeat and right gives
    /// ForWardAndAttack. Any other gesture leaves NoCommand.
    /// </summary>
    private void InputEndTouchEvent(CDTouchData TouchData)
    {
        if (!StartUIControl.instance.IsStartGO)
        {
            return;
        }

        if (BattleInfoMgr.instance().IsWin == 1)
        {
            return;
        }

        IsPlayerTouchEnd = true;
        TempCount = 0;
        IsCheckTempoError = false;
        SetTempoResult(TouchData.nowGesture);
        ReportTempoLog(TempCount, TouchData, TouchData.nowGesture);

        TempoCommand SendCommand = TempoCommand.NoCommand;
        isATK = false;

        switch (TouchData.nowGesture)
        {
            case IEnumGestureRes.None:
                SendCommand = TempoCommand.MakePower;
                isATK = true;
                // A tap and down both refresh the screen-corner target that energy particles fly
                // to.
                GetSuperEnergyPos();
                break;
            case IEnumGestureRes.UpSide:
                SendCommand = TempoCommand.Jump;

                PlayerAvatarObj.instance.DoLineUp(false);
                break;
            case IEnumGestureRes.LeftSide:
                SendCommand = TempoCommand.GoBack;
                break;
            case IEnumGestureRes.DownSide:
                GetSuperEnergyPos();
                SendCommand = TempoCommand.Defeat;
                break;
            case IEnumGestureRes.RightSide:
                SendCommand = TempoCommand.ForWardAndAttack;
                break;
        }

        // Clears the NPC hit list, so each NPC can drop energy once per resolved command.
        this.ResetGasList();

        Vector3 ScreenPos = new Vector3(TouchData.beginPosition.x,
                                        TouchData.beginPosition.y, 0);

        PlayerAvatarObj.instance.IsCastEquipSkill_Tempo(SendCommand);
        // A command listed in CanNotUseCmdMap counts as a failed sequence and shows the matching
        // text instead of being sent.
        if (PlayerAvatarObj.instance.CanNotUseCmdMap.ContainsKey(SendCommand))
        {
            m_instance.playerTempoFaield();

            string CannotUseTextString = string.Empty;

            switch (SendCommand)
            {
                case TempoCommand.ForWardAndAttack:
                    CannotUseTextString = StringMap.instance().Get("NoCmd_Right");
                    break;
                case TempoCommand.GoBack:
                    CannotUseTextString = StringMap.instance().Get("NoCmd_Left");
                    break;
                case TempoCommand.MakePower:
                    CannotUseTextString = StringMap.instance().Get("NoCmd_Point");
                    break;
                case TempoCommand.Jump:
                    CannotUseTextString = StringMap.instance().Get("NoCmd_Up");
                    break;
                case TempoCommand.Defeat:
                    CannotUseTextString = StringMap.instance().Get("NoCmd_Down");
                    break;
            }
            BattleUIObj.mInstance.setNotifyWord(CannotUseTextString);//新手教學 提示
            return;
        }
        this.SendPlayerTempoCmd(SendCommand);
        this.playAllTempoMusic(SendCommand, true);

        CameraControl.followFirstAvatar();
    }

    /// <summary>
    /// Counts how many times each command has been sent. A command's entry is created at 0 the
    /// first time it is sent.
    /// </summary>
    private Dictionary<TempoCommand, int> TempoCmdCountMap = new Dictionary<TempoCommand, int>();

    private void SendPlayerTempoCmd(TempoCommand Command)
    {
        IsPlayerShow = true;

        if (!TempoCmdCountMap.ContainsKey(Command))
        {
            TempoCmdCountMap[Command] = 0;
        }
        TempoCmdCountMap[Command] += 1;

        EntityManager.SendPlayerTempoCommand(Command);
    }

    /// <summary>
    /// Field initialisers run when the component object is constructed, which is before Awake, so
    /// Config is read at that point.
    /// </summary>
    int robotSuccessRange = System.Convert.ToInt32(Config.instance().Get("RobotSuccessRange"));

    float TouchThresholdValue = 0.0f;

    /// <summary>
    /// True only while the last resolved command was MakePower. DownloadCompleted reads it when the
    /// asset load finishes, not when the hit happened.
    /// </summary>
    bool isATK = false;

    /// <summary>
    /// The world-space target that energy particles move toward, set by GetSuperEnergyPos.
    /// </summary>
    Vector3 ScreenPos;

    /// <summary>
    /// The S key sends a synthetic Began touch through _InputEventCallBack and selects the tap
    /// gesture. The automatic loop sets LastTempoTime before RobotStart, so the next step waits a
    /// full cooldown unless CDTimeOut resets it. For example, with a 2 s cooldown a step at t=10
    /// times out at t=12, and the next step follows on the next eligible frame.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            CDTouchData DebugTouchData = new CDTouchData();
            DebugTouchData.phaseState = TouchPhase.Began;
            this._InputEventCallBack(DebugTouchData);
            DebugKeyCode = KeyCode.S;
        }

        if (isStartRobot)
        {
            if ((Time.time - LastTempoTime) > GCDTime && iAnimatiorCount == 0 && !isAction)
            {
                LastTempoTime = Time.time;
                RobotStart();
            }
        }

        // Queued movement requests are held until the start flag is set, and each one is carried
        // out once.
        if (StartUIControl.instance.IsStartGO)
        {
            if (isGo_Flag)
            {
                isGo_Flag = false;
                PlayerGoAction();
            }
        }

        if (!StartUIControl.instance.IsStartGO)
        {
            BubbleTalkTime = Time.time;
            NewPlayerTalkTime = Time.time;
        }

    }

    bool isForWord = false;
    bool isAction = false;
    bool isGo_Flag = false;

    #endregion

    #region DebugWindow

    //------------------------------------------------------------------------
    //                          節拍改變控制相關
    //------------------------------------------------------------------------

    public void ChangeTempoState(bool IsTempo)
    {
        if (!TempoState && IsTempo)
        {
            StartTempoTime = Time.time;
        }
        TempoState = IsTempo;
    }

    /// <summary>
    /// Codes: a tap gives 0, down 1, up 2, right 3 and left 4. Nothing and any other value leave
    /// the previous code in place.
    /// </summary>
    public void SetTempoResult(IEnumGestureRes Res)
    {
        switch (Res)
        {
            case IEnumGestureRes.None://1 power
                TempoHitResult = 0;
                break;
            case IEnumGestureRes.UpSide:// 2 gogo
                TempoHitResult = 2;
                break;
            case IEnumGestureRes.LeftSide://4 back
                TempoHitResult = 4;
                break;
            case IEnumGestureRes.DownSide://3 def
                TempoHitResult = 1;
                break;
            case IEnumGestureRes.RightSide://5 foward
                TempoHitResult = 3;
                break;
        }
    }

    /// <summary>
    /// Beats 1 to 3 play the GoodTempo action. Beat 4 plays nothing here, because the command
    /// resolution handles it.
    /// </summary>
    public void SetTempoCount(int TempoCount)
    {
        if (TempoCount != 4)
        {
            EntityManager.playAction("GoodTempo", 0.1f);
          
        }
    }


    /// <summary>
    /// Base name of the fever clip that last played. Its starting value matches the name
    /// PlayFeverMusic requests, so AudioMgrStop(nowFever) can match by name.
    /// </summary>
    private string nowFever = "PW_Fever_01";
    /// <summary>
    /// Logs the failure with count -1. For new players it shows the tutorial direction and the
    /// first beat hint again. It also sets the touch tutorial flag, plays the lose sound, and plays
    /// the FailedTempo action.
    /// </summary>
    private void playFailedMusic()
    {
        ReportTempoLog(-1, null);  //記錄玩家在哪裡打失敗的問題

        if (PlayerAvatarObj.instance.IsNew)
        {
            BattleUIObj.mInstance.TurtorialDirect.SetActive(true);
            TouchMoveNewUI.instance.visibleInitTempoUI(true, 1);
        }
        PlayerAvatarObj.instance.setTurtorialFlag(PlayerAvatarObj.instance.TouchPhaseFlag, true);
        PlayAudio("PW_Sound_Lose");

        

        EntityManager.playAction("FailedTempo", 0.1f);
    }

    /// <summary>
    /// Adds a suffix to the "PW_Sound_Enter" prefix, so every confirmation goes to the sound
    /// channel as a .wav.
    /// </summary>
    private void playAllTempoMusic(TempoCommand Res, bool IsEnter)
    {
        string Enter = TempoEnterStr;
        switch (Res)
        {
            case TempoCommand.MakePower://1 power
                PlayAudio(Enter + "STOP");
                break;
            case TempoCommand.Defeat://3 def
                PlayAudio(Enter + "DEF");
                break;
            case TempoCommand.GoBack://4 back
                PlayAudio(Enter + "BACK");
                break;
            case TempoCommand.ForWardAndAttack://5 foward
                PlayAudio(Enter + "GO");
                break;
            case TempoCommand.Jump://2 gogo
                PlayAudio(Enter + "JUMP");
                break;
        }
    }

    /// <summary>
    /// Empty and null names are ignored. The name must be a base name without an extension, as
    /// stored by the Play* methods.
    /// </summary>
    public void StopAudio(string AudioName)
    {
        if (string.IsNullOrEmpty(AudioName))
        {
            return;
        }
        this.AudioMgrStop(AudioName);
    }

    /// <summary>
    /// Only an empty name is filtered out here. A null name would throw in AudioMgrPlay's IndexOf.
    /// </summary>
    public void PlayAudio(string AudioName)
    {
        if (AudioName == string.Empty)
        {
            return;
        }

        this.AudioMgrPlay(AudioName);
    }

	/// <summary>
	/// Plays only when the tip-voice source's playback position is 0, so a tip that is still
	/// running is not cut off. The clip itself is routed by its prefix like any other name.
	/// </summary>
	public void PlayAudioCheckTime(string AudioName)
	{
        if (AudioName == string.Empty)
        {
            return;
        }

        if (TipVoiceSource == null)
        {
            return;
        }
        if (TipVoiceSource.time > 0)
        {
            return;
        }

		this.AudioMgrPlay(AudioName);
    }

    void playEnter1()
    {
        PlayAudio("PW_Sound_Enter1");
    }

    void playEnter2()
    {
        PlayAudio("PW_Sound_Enter2");
    }

    void playEnter3()
    {
        PlayAudio("PW_Sound_Enter3");
    }

    void playEnter4()
    {
        PlayAudio("PW_Sound_Enter4");
    }

    /// <summary>
    /// Captures a sprite's starting scale and sprite name at construction, and also carries a hit
    /// flag. The constructor reads Img directly, so it needs a non-null sprite.
    /// </summary>
    private class SpriteData
    {
        private UISprite mImg;
        private bool mIsHit;
        private Vector3 mInitScale;

        public SpriteData(UISprite Img)
        {
            mImg = Img;
            mIsHit = false;
            mInitScale = Img.transform.localScale;
            mInitSpriteName = Img.spriteName;
        }

        public Vector3 InitScale
        {
            set { mInitScale = value; }
            get { return mInitScale; }
        }

        private string mInitSpriteName;
        public string InitSpriteName
        {
            set { mInitSpriteName = value; }
            get { return mInitSpriteName; }
        }

        public bool IsHit
        {
            set { mIsHit = value; }
            get { return mIsHit; }
        }
    }

    #region 更改歌曲的速度控制

    /// <summary>
    /// A BPM of 0 is ignored, which avoids dividing by zero. At 150 BPM with a base of 120,
    /// TempoTime becomes 0.4 s and the tolerance 0.16 s, and both looping sources play at pitch
    /// 1.25. GCDTime is left unchanged.
    /// </summary>
    public void OnSubmit(int ChangeBPMValue)
    {
        if (ChangeBPMValue == 0)
        {
            return;
        }

        TempoTime = 60.0f / (float)ChangeBPMValue;                        //節拍器單一拍子速度
        AcceptTempoDiffTime = TempoTime * AcceptTempoDiffPer;       //允許節拍的前後誤差值


        TempoSource.pitch = (float)ChangeBPMValue / (float)BPMValue;
        FeverSource.pitch = (float)ChangeBPMValue / (float)BPMValue;
    }

    /// <summary>
    /// StartUp sets this to true through CheckBoxSparkingStateChange.
    /// </summary>
    public bool IsSparkling = true;     //是否變色
    #endregion

    #endregion

    #region NewCombo

    /// <summary>
    /// Records the start time that GameFinish uses for its time score. If this is never called, the
    /// elapsed time is measured from when the game itself started.
    /// </summary>
    public void StartPlay()
    {
        startGameTime = Time.time;
        TouchMoveNewUI.instance.visibleInitTempoUI(true, 1);
    }

    /// <summary>
    /// Remaining time is scaled by the bonus, divided by 10 and truncated. For example, stageTime
    /// 120, 60 s elapsed and bonus 5 give 60 × 5 / 10 = 30. A stage time of 0 gives 0, and overtime
    /// is clamped to 0.
    /// </summary>
    public void GameFinish()
    {
        int Point = 0;
        if (this.stageTime != 0)
        {
            Point = (int)((this.stageTime - (Time.time - this.startGameTime)) * timePointBonus / 10f);
        }
        if (Point < 0)
        {
            Point = 0;
        }

        TreasureNPCMgr.instance.SetTimePoint(Point);
    }
    float stageTime;
    float timePointBonus;
    /// <summary>
    /// Expects "seconds;bonus", for example "120;5". "0" or an empty string turns the time score
    /// off and leaves timePointBonus unchanged. Text with no ';' throws when it reads the second
    /// part, and ToInt16 throws for values above 32767.
    /// </summary>
    public void StageTimeSet(string timeInfo)
    {
        if (timeInfo == "0" || timeInfo == string.Empty)
        {
            stageTime = 0;
        }
        else
        {
            string[] timeSet = timeInfo.Split(';');
            stageTime = System.Convert.ToInt16(timeSet[0]);
            timePointBonus = (float)System.Convert.ToDouble(timeSet[1]);
        }
    }

    /// <summary>
    /// Calls ForWardOver on the Avatar_AI component of every avatar entity.
    /// </summary>
    void InformPet()
    {
        foreach (KeyValuePair<int, GameObject> inst in EntityManager.Instance.avatarEntityContainer)
        {
            inst.Value.GetComponent<Avatar_AI>().ForWardOver();
        }
    }

    /// <summary>
    /// Each NPC ID drops energy once until ResetGasList clears the list on the next resolved
    /// command. Type 2 marks a critical hit. The hit data is loaded asynchronously and passed as
    /// user state to DownloadCompleted.
    /// </summary>
    public void NPCHitEven(int NPCID, Vector3 NPCPosition, int Type, int addNumb)
    {
       

        if (!lHitPlayerid.Contains(NPCID))
        {
            lHitPlayerid.Add(NPCID);

            NPCHitData nowData;
            nowData = new NPCHitData();

            nowData.Position = NPCPosition;
            nowData.isCri = Type == 2 ? true : false;
            nowData.addNumb = addNumb;

            SkillMgr.instance.LoadSkillObject("P_stg_EnergyPoint", DownloadCompleted, nowData, true);
        }
    }

    /// <summary>
    /// The particle count is 1, or Random.Range(Min, Max) with an exclusive upper bound after a
    /// MakePower: 1 to 3, or 2 to 4 on a critical hit or in pkScene. addNumb is then added, so a
    /// critical tap with addNumb 1 gives 3 to 5. Scene NS01_00 always gives 5.
    /// </summary>
    void DownloadCompleted(bool result, object userState)
    {
        if (result)
        {
            NPCHitData nowData = (NPCHitData)userState;
            int Max = 4;
            int Min = 1;
            if (nowData.isCri || ProcessingInfo.instance.SceneName == "pkScene")
            {
                Max = 5;
                Min = 2;
            }
            int nowNumber = 1;
            if (isATK)
            {
                nowNumber = Random.Range(Min, Max);
            }

            nowNumber += nowData.addNumb;

            if (SceneParticleMgr.instance.GetSceneName() == "NS01_00")
            {
                nowNumber = 5;
            }

            for (int i = 0; i < nowNumber; i++)
            {
                GameObject Power = SkillMgr.instance.GetParticle("P_stg_EnergyPoint");
                // Each particle starts one unit lower in z than the NPC and is aimed at ScreenPos.
                Power.transform.position = new Vector3(nowData.Position.x, nowData.Position.y, nowData.Position.z - 1.0f);
                Power.GetComponent<SuperEnergy>().SetSuperUIPos(ScreenPos);
            }
        }
    }

    void ResetGasList()
    {
        lHitPlayerid.Clear();
    }

    /// <summary>
    /// Takes the world point of the bottom-left screen corner (screen point 0,0 at depth 0) from
    /// the super-mode camera, then moves it 3 units down and sets z to -10.
    /// </summary>
    public void GetSuperEnergyPos()
    {
        Vector3 nowScreenPos = SuperManModule.instance.Cameraobj.camera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        ScreenPos = new Vector3(nowScreenPos.x, nowScreenPos.y - 3f, -10.0f);
    }

    /// <summary>
    /// Stops early if the particle pool returns null, so fewer than Numb particles may appear.
    /// </summary>
    public void GetSuperEnergy(Vector3 Position, int Numb)
    {
        for (int i = 0; i < Numb; i++)
        {
            GameObject Power = SkillMgr.instance.GetParticle("P_stg_EnergyPoint");
            if (Power == null)
            {
                return;
            }
            Power.transform.position = new Vector3(Position.x, Position.y, Position.z - 1.0f);
            Power.GetComponent<SuperEnergy>().SetSuperUIPos(ScreenPos);
        }
    }

    private List<int> lHitPlayerid = new List<int>();
    private float startGameTime = 0.0f;
    #endregion

    #region 音樂控制


    /// <summary>
    /// Number of sources per channel. Clips are given out round-robin, so the newest clip takes the
    /// oldest slot: with 4 skill slots, the fifth skill sound reuses slot 0.
    /// </summary>
    int MusicNumb = 2;
    int SkillNumb = 4;
    int SoundNumb = 2;
    int PetVoiceNumb = 4;
    /// <summary>
    /// Each nowX array holds the base name playing in the matching source slot, so AudioMgrStop can
    /// find the slot by name.
    /// </summary>
    private string[] nowMusic;
    private int MusicIdx = 0;
    private string[] nowSkill;
    private int SkillIdx = 0;
    private string[] nowPetVoice;
    private int PetVoiceIdx = 0;
    private string nowTipVoice;
    private string[] nowSound;
    private int SoundIdx = 0;
    private string nowTempo;
    private AudioSource[] MusicSource;
    private AudioSource[] SkillSource;
    private AudioSource[] PetVoiceSource;
    private AudioSource TipVoiceSource;
    private AudioSource[] SoundSource;
    private AudioSource TempoSource;
    private AudioSource FeverSource;

    private string tempoName = string.Empty;



    /// <summary>
    /// Adds 15 AudioSources to this GameObject: 2 music, 4 skill, 4 pet voice, 1 tip, 2 sound, 1
    /// tempo and 1 fever. It then reads the stage row for the current scene and starts the tempo
    /// and stage music.
    /// </summary>
    private void CreateAudioSource()
    {
        MusicSource = new AudioSource[MusicNumb];
        nowMusic = new string[MusicNumb];
        for (int i = 0; i < MusicNumb; ++i)
        {
            AudioSource nowSource = gameObject.AddComponent<AudioSource>();
            nowSource.playOnAwake = false;
            MusicSource[i] = nowSource;
        }

        SkillSource = new AudioSource[SkillNumb];
        nowSkill = new string[SkillNumb];
        for (int i = 0; i < SkillNumb; ++i)
        {
            AudioSource nowSource = gameObject.AddComponent<AudioSource>();
            nowSource.playOnAwake = false;
            SkillSource[i] = nowSource;
        }

        PetVoiceSource = new AudioSource[PetVoiceNumb];
        nowPetVoice = new string[PetVoiceNumb];
        for (int i = 0; i < PetVoiceNumb; ++i)
        {
            AudioSource nowSource = gameObject.AddComponent<AudioSource>();
            nowSource.playOnAwake = false;
            PetVoiceSource[i] = nowSource;
        }

        TipVoiceSource = gameObject.AddComponent<AudioSource>();
        TipVoiceSource.playOnAwake = false;

        SoundSource = new AudioSource[SoundNumb];
        nowSound = new string[SoundNumb];
        for (int i = 0; i < SoundNumb; ++i)
        {
            AudioSource nowSource = gameObject.AddComponent<AudioSource>();
            nowSource.playOnAwake = false;
            SoundSource[i] = nowSource;
        }

        TempoSource = gameObject.AddComponent<AudioSource>();
        TempoSource.playOnAwake = false;

        FeverSource = gameObject.AddComponent<AudioSource>();
        FeverSource.playOnAwake = false;



        int Type = ProcessingInfo.instance.Type;
        int Level = ProcessingInfo.instance.SceneID;

        int tempotalk = 0;
        // Type 0 reads the normal stage table. Any other type reads the activity table, with the
        // same four columns.
        if (Type == 0)
        {
            StaticTable Table = new StaticTable("Normal_Stage_Son");
            tempoName = Table.ReadField_AsString("Normal_Stage_Tempo", Level);
            stageMusicName = Table.ReadField_AsString("Normal_Stage_Music", Level);
            tempotalk = Table.ReadField_AsInt("Normal_Stage_Talk", Level);
            StageTimeSet(Table.ReadField_AsString("Normal_Stage_Sorce", Level));
        }
        else
        {
            StaticTable Table = new StaticTable("Activity_Stage_Son");
            tempoName = Table.ReadField_AsString("Activity_Stage_Tempo", Level);
            stageMusicName = Table.ReadField_AsString("Activity_Stage_Music", Level);
            tempotalk = Table.ReadField_AsInt("Activity_Stage_Talk", Level);
            StageTimeSet(Table.ReadField_AsString("Activity_Stage_Sorce", Level));
        }
        // An empty tempo name falls back to PW_Tempo_01, the one tempo name AudioMgrPlay loads as
        // a .wav.
        if (tempoName == string.Empty)
        {
            tempoName = "PW_Tempo_01";
        }

        this.AudioMgrPlay(tempoName, true);
        this.AudioMgrPlay(stageMusicName, true);
        // With isReload "1", DownLoadMusic drops the loaded clip, so the combo track is only
        // fetched and never played here.
        this.AudioMgrPlay("PW_Tempo_Combo", true, "1");

        DialogueManager.Instance.getDialogueFor(tempotalk);
        BattleSettingAudioOpenUI.instance.UIStart();
        BattleSettingMusicOpenUI.instance.UIStart();

        SetBattleHint();
    }

    private void SetBattleHint()
    {
        if (ClientSaveFile.instance().HasKey(Const.m_strHintSetting) && ClientSaveFile.instance().GetInt(Const.m_strHintSetting) == 1)
        {
        }
    }

    /// <summary>
    /// Completion callback for MusicMgr. The user data keys come from AudioMgrPlay. The clip is
    /// cast with as, so a non-AudioClip object arrives as null.
    /// </summary>
    void DownLoadMusic(System.Object MusicObj, System.Object UserData)
    {
        Dictionary<string, string> nowUserData = UserData as Dictionary<string, string>;
        if (nowUserData["isReload"] == "1")
        {
            return;
        }
        if (nowUserData["Type"] == "Music")
        {
            AudioClip ac = MusicObj as AudioClip;
            this.PlayMusic(nowUserData["Name"], ac);
        }
        else if (nowUserData["Type"] == "Skill")
        {
            AudioClip ac = MusicObj as AudioClip;
            this.PlaySkill(nowUserData["Name"], ac);
        }
        else if (nowUserData["Type"] == "PetVoice")
        {
            AudioClip ac = MusicObj as AudioClip;
            this.PlayPetVoice(nowUserData["Name"], ac);
        }
        else if (nowUserData["Type"] == "TipVoice")
        {
            AudioClip ac = MusicObj as AudioClip;
            this.PlayTipVoice(nowUserData["Name"], ac);
        }
        else if (nowUserData["Type"] == "Sound")
        {
            AudioClip ac = MusicObj as AudioClip;
            this.PlaySound(nowUserData["Name"], ac);
        }
        else if (nowUserData["Type"] == "Tempo")
        {
            AudioClip ac = MusicObj as AudioClip;
            this.PlayTempo(nowUserData["Name"], ac);
        }
        else if (nowUserData["Type"] == "Fever")
        {
            AudioClip ac = MusicObj as AudioClip;
            this.PlaydFever(nowUserData["Name"], ac);
        }
    }

    /// <summary>
    /// Picks the channel from the first prefix found, checked in the order written, so a name
    /// containing two prefixes goes to the earlier one. Sound names get .wav, PW_Tempo_01 gets
    /// .wav, and all others get .mp3. Names with no known prefix, including an empty name, are
    /// ignored.
    /// </summary>
    public void AudioMgrPlay(string AudioName, bool highPriority = false, string isReload = "0")
    {
        Dictionary<string, string> userData = new Dictionary<string, string>();
        if (AudioName.IndexOf("PW_Music") != -1)
        {
            AudioName = AudioName + ".mp3";
            userData.Add("Name", AudioName);
            userData.Add("Type", "Music");
            userData.Add("isReload", isReload);
            MusicMgr.instance.DownLoadMusic(AudioName, DownLoadMusic, userData, highPriority);
        }
        else if (AudioName.IndexOf("PW_Skill") != -1)
        {
            AudioName = AudioName + ".mp3";
            userData.Add("Name", AudioName);
            userData.Add("Type", "Skill");
            userData.Add("isReload", isReload);
            MusicMgr.instance.DownLoadMusic(AudioName, DownLoadMusic, userData, highPriority);
        }
        else if (AudioName.IndexOf("PW_PetVoice") != -1)
        {
            AudioName = AudioName + ".mp3";
            userData.Add("Name", AudioName);
            userData.Add("Type", "PetVoice");
            userData.Add("isReload", isReload);
            MusicMgr.instance.DownLoadMusic(AudioName, DownLoadMusic, userData, highPriority);
        }
        else if (AudioName.IndexOf("PW_TipVoice") != -1)
        {
            AudioName = AudioName + ".mp3";
            userData.Add("Name", AudioName);
            userData.Add("Type", "TipVoice");
            userData.Add("isReload", isReload);
            MusicMgr.instance.DownLoadMusic(AudioName, DownLoadMusic, userData, highPriority);
        }
        else if (AudioName.IndexOf("PW_Sound") != -1)
        {
            AudioName = AudioName + ".wav";
            userData.Add("Name", AudioName);
            userData.Add("Type", "Sound");
            userData.Add("isReload", isReload);
            MusicMgr.instance.DownLoadMusic(AudioName, DownLoadMusic, userData, highPriority);
        }
        else if (AudioName.IndexOf("PW_Tempo") != -1)
        {
            if (AudioName == "PW_Tempo_01")
            {
                AudioName = AudioName + ".wav";
            }
            else
            {
                AudioName = AudioName + ".mp3";
            }

            userData.Add("Name", AudioName);
            userData.Add("Type", "Tempo");
            userData.Add("isReload", isReload);
            MusicMgr.instance.DownLoadMusic(AudioName, DownLoadMusic, userData, highPriority);
        }
        else if (AudioName.IndexOf("PW_Fever") != -1)
        {
            AudioName = AudioName + ".mp3";
            userData.Add("Name", AudioName);
            userData.Add("Type", "Fever");
            userData.Add("isReload", isReload);
            MusicMgr.instance.DownLoadMusic(AudioName, DownLoadMusic, userData, highPriority);
        }
    }

    /// <summary>
    /// Strips everything from the first '.' and takes slot MusicIdx % 2, so MusicIdx 3 gives slot
    /// 1. Godskill music mutes all music and then takes over the stage-music slot if one holds it.
    /// It keeps that slot's clip in stageMusicAC for AudioMgrStop and undoes the index step.
    /// </summary>
    private void PlayMusic(string AudioName, AudioClip AC)
    {
        AudioName = AudioName.Split('.')[0];
        int nowIdx = MusicIdx % MusicNumb;

        MusicIdx++;

        if (AudioName == "PW_Music_Godskill")
        {
            MusicVolume(0);
            for (int i = 0; i < MusicNumb; ++i)
            {
                if (nowMusic[i] == stageMusicName)
                {
                    nowIdx = i;
                    MusicIdx--;
                    stageMusicAC = MusicSource[nowIdx].clip;
                    break;
                }
            }
        }
        nowMusic[nowIdx] = AudioName;
        MusicSource[nowIdx].clip = AC;
        MusicSource[nowIdx].loop = true;
        MusicSource[nowIdx].volume = fMusicVolumn;

        // MusicVolume(0) above left fMusicVolumn at 0, so Godskill can be heard only when the
        // music setting is 1.
        if (AudioName == "PW_Music_Godskill" && ClientSaveFile.instance().GetInt("Battle_SettingMusic") == 1)
        {
            MusicSource[nowIdx].volume = 1.0f;
        }


        MusicSource[nowIdx].Play();

    }

    /// <summary>
    /// Uses a round-robin slot and plays once at sound volume. The index advances after playing.
    /// </summary>
    private void PlaySkill(string AudioName, AudioClip AC)
    {
        int nowIdx = SkillIdx % SkillNumb;
        nowSkill[nowIdx] = AudioName.Split('.')[0];
        SkillSource[nowIdx].clip = AC;
        SkillSource[nowIdx].loop = false;
        SkillSource[nowIdx].volume = fSoundVolumn;
        SkillSource[nowIdx].Play();
        SkillIdx++;
    }

    private void PlayPetVoice(string AudioName, AudioClip AC)
    {
        int nowIdx = PetVoiceIdx % PetVoiceNumb;
        nowPetVoice[nowIdx] = AudioName.Split('.')[0];
        PetVoiceSource[nowIdx].clip = AC;
        PetVoiceSource[nowIdx].loop = false;
        PetVoiceSource[nowIdx].volume = fSoundVolumn;
        PetVoiceSource[nowIdx].Play();
        PetVoiceIdx++;
    }

    /// <summary>
    /// There is a single tip source, so a new tip replaces the one that is playing.
    /// </summary>
    private void PlayTipVoice(string AudioName, AudioClip AC)
    {
        nowTipVoice = AudioName.Split('.')[0];
        TipVoiceSource.clip = AC;
        TipVoiceSource.loop = false;
        TipVoiceSource.volume = fSoundVolumn;
        TipVoiceSource.Play();
    }

    private void PlaySound(string AudioName, AudioClip AC)
    {
        int nowIdx = SoundIdx % SoundNumb;
        nowSound[nowIdx] = AudioName.Split('.')[0];
        SoundSource[nowIdx].clip = AC;
        SoundSource[nowIdx].loop = false;
        SoundSource[nowIdx].volume = fSoundVolumn;
        SoundSource[nowIdx].Play();
        SoundIdx++;
    }

    /// <summary>
    /// The tempo loop plays at music volume. PlayFeverMusic can then set it to 0 while fever is on.
    /// </summary>
    private void PlayTempo(string AudioName, AudioClip AC)
    {
        nowTempo = AudioName.Split('.')[0];
        TempoSource.clip = AC;
        TempoSource.loop = true;
        TempoSource.volume = fMusicVolumn;
        TempoSource.Play();
    }

    private void PlaydFever(string AudioName, AudioClip AC)
    {
        nowFever = AudioName.Split('.')[0];
        FeverSource.clip = AC;
        FeverSource.loop = true;
        FeverSource.volume = fMusicVolumn;
        FeverSource.Play();
    }

    /// <summary>
    /// Matches by base name, without an extension, using the same prefix order as AudioMgrPlay. For
    /// the first matching music slot it stops the clip. Godskill instead puts back stageMusicAC, or
    /// stops the slot when there is no stage music, and restores volume 1 only when the music
    /// setting is 1; otherwise music stays muted.
    /// </summary>
    public void AudioMgrStop(string AudioName)
    {
        if (AudioName.IndexOf("PW_Music") != -1)
        {
            if (AudioName == "PW_Music_Godskill")
            {
                for (int i = 0; i < MusicNumb; ++i)
                {
                    if (nowMusic[i] == AudioName)
                    {
                        if (stageMusicName != string.Empty)
                        {
                            nowMusic[i] = stageMusicName;
                            MusicSource[i].clip = stageMusicAC;
                            MusicSource[i].loop = true;
                            MusicSource[i].volume = fMusicVolumn;
                            MusicSource[i].Play();
                        }
                        else
                        {
                            MusicSource[i].Stop();
                        }
                        break;
                    }
                }

                if (ClientSaveFile.instance().GetInt("Battle_SettingMusic") == 1)
                {
                    MusicVolume(1.0f);
                }

                return;
            }

            for (int i = 0; i < MusicNumb; ++i)
            {
                if (nowMusic[i] == AudioName)
                {
                    MusicSource[i].Stop();
                    break;
                }
            }
        }
        else if (AudioName.IndexOf("PW_Skill") != -1)
        {
            for (int i = 0; i < SkillNumb; ++i)
            {
                if (nowSkill[i] == AudioName)
                {
                    SkillSource[i].Stop();
                    break;
                }
            }
        }
        else if (AudioName.IndexOf("PW_PetVoice") != -1)
        {
            for (int i = 0; i < PetVoiceNumb; ++i)
            {
                if (nowPetVoice[i] == AudioName)
                {
                    PetVoiceSource[i].Stop();
                    break;
                }
            }
        }
        else if (AudioName.IndexOf("PW_TipVoice") != -1)
        {
            if (nowTipVoice == AudioName)
            {
                TipVoiceSource.Stop();
            }
        }
        else if (AudioName.IndexOf("PW_Sound") != -1)
        {
            for (int i = 0; i < SoundNumb; ++i)
            {
                if (nowSound[i] == AudioName)
                {
                    SoundSource[i].Stop();
                    break;
                }
            }
        }
        else if (AudioName.IndexOf("PW_Tempo") != -1)
        {
            if (nowTempo == AudioName)
            {
                TempoSource.Stop();
            }
        }
        else if (AudioName.IndexOf("PW_Fever") != -1)
        {
            if (nowFever == AudioName)
            {
                FeverSource.Stop();
            }
        }
    }

    /// <summary>
    /// Stores the level for later clips and applies it at once to the music slots and the tempo and
    /// fever sources.
    /// </summary>
    public void MusicVolume(float volume)
    {
        fMusicVolumn = volume;

        for (int i = 0; i < MusicNumb; ++i)
        {
            if (MusicSource[i] != null)
            {
                MusicSource[i].volume = volume;
            }
        }

        if (TempoSource != null)
        {
            TempoSource.volume = volume;
        }

        if (FeverSource != null)
        {
            FeverSource.volume = volume;
        }
    }

    /// <summary>
    /// Stores the level for later clips and applies it at once to the skill, pet-voice, tip and
    /// sound sources.
    /// </summary>
    public void SoundVolume(float volume)
    {
        fSoundVolumn = volume;

        for (int i = 0; i < SkillNumb; ++i)
        {
            if (SkillSource[i] != null)
            {
                SkillSource[i].volume = volume;
            }
        }

        for (int i = 0; i < PetVoiceNumb; ++i)
        {
            if (PetVoiceSource[i] != null)
            {
                PetVoiceSource[i].volume = volume;
            }
        }

        if (TipVoiceSource != null)
        {
            TipVoiceSource.volume = volume;
        }

        for (int i = 0; i < SoundNumb; ++i)
        {
            if (SoundSource[i] != null)
            {
                SoundSource[i].volume = volume;
            }
        }
    }

    /// <summary>
    /// Names that have never been set are null, and StopAudio skips them.
    /// </summary>
    public void Close_Music_Tempo()
    {
        this.StopAudio(nowTempo);
        this.StopAudio(stageMusicName);
        this.StopAudio(nowFever);
    }

    /// <summary>
    /// Requests the clip again, so it takes the next round-robin music slot instead of resuming the
    /// old one.
    /// </summary>
    public void PlayStageMusic()
    {
        if (stageMusicName != string.Empty)
        {
            this.AudioMgrPlay(stageMusicName);
        }
    }

    public void StopStageMusic()
    {
        if (stageMusicName != string.Empty)
        {
            this.AudioMgrStop(stageMusicName);
        }
    }

    /// <summary>
    /// The tempo source is muted at once, while the fever clip may still be loading. StopFeverMusic
    /// restores the tempo volume.
    /// </summary>
    public void PlayFeverMusic()
    {
        this.AudioMgrPlay("PW_Fever_01");
        TempoSource.volume = 0;
    }


    /// <summary>
    /// Stage music base name from the stage table. An empty value means the stage has no music to
    /// restore.
    /// </summary>
    string stageMusicName = string.Empty;
    public void StopFeverMusic()
    {
        this.AudioMgrStop(nowFever);
        TempoSource.volume = fMusicVolumn;
        }

    /// <summary>
    /// The clip that Godskill music displaced. AudioMgrStop plays it again when Godskill stops.
    /// </summary>
    AudioClip stageMusicAC = new AudioClip();

    #endregion

    /// <summary>
    /// When alive, it requests the stage tempo clip again by its table name. When dead, it stops
    /// whatever tempo clip is current.
    /// </summary>
    public void LifeOrDead(bool isLife)
    {
        if (isLife)
        {
            PlayAudio(tempoName);
        }
        else
        {
            StopAudio(nowTempo);
        }
    }


    #region 一些PoolItem類別結構 like NPCHitData


    /// <summary>
    /// Passed boxed as user state to LoadSkillObject and unboxed in DownloadCompleted. Being a
    /// struct, each hit keeps its own copy of the values.
    /// </summary>
    private struct NPCHitData
    {
        public Vector3 Position;
        public bool isCri;
        public int addNumb;
    }

    #endregion


}
