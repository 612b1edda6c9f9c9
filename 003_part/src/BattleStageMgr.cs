/*
 * Builds the scrollable lists of stage buttons for two modes, normal and activity, each with a
 * parent-stage level and a son-stage level, from four StaticTable data tables. Before a list is
 * built, the game service is asked for bonus data and for the IDs of passed stages. Its callbacks
 * store the replies and set flags, and Update polls those flags to run the build on a later frame.
 * Two panels, stage1 and stage2, take turns: each build fills one panel's Grid and resets the
 * other after half a second. Button objects are pooled per type in four queues through GetStageObj
 * and SetStageObj. IsOpen turns each stage's open-time fields into remaining-time text, and an
 * empty result means the stage is closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleStageMgr : MonoBehaviour {
    #region Mono
    /// <summary>
    /// Drops the references to tables, panels and prefabs, and empties stageList before the list
    /// fields are nulled. The Ac_ lists and the four pool queues are not touched here.
    /// </summary>
    void OnDestroy()
    {
        StageTable = null;
        StageTableSon = null;
        ActivityTable = null;
        ActivityTableSon = null;
        stage1 = null;
        stage2 = null;
        titleLabel = null;
        activeLabelUI = null;
        activeRebackBtn = null;
        normalLabelUI = null;
        normalRebackBtn = null;
        normalStageObj = null;
        normalSonStageObj = null;
        activityStageObj = null;
        activitySonStageObj = null;

        stageList.Clear();

        normalStageList = null;
        normalSonStageList = null;
        normalAllSonStageList = null;
        activityStageList = null;
        activitySonStageList = null;
        activityAllSonStageList = null;
        lPassedStage = null;
        lPassedFatherStage = null;
        lPassedFatherNewStage = null;
        lPassedFatherClearStage = null;

        PKRebackBtn =null;

    }
	/// <summary>
	/// The static service callbacks reach the component only through m_instance, so the most
	/// recently awoken BattleStageMgr is the one that receives every reply.
	/// </summary>
	void Awake () 
    {
        m_instance = this;
    }
    #endregion
    /// <summary>
    /// One parent-stage row. IsOpen holds the text returned by IsOpen(), where an empty string
    /// means closed. SonStageList is filled only for normal stages, from the ';'-separated
    /// "Normal_Stage_sons" column.
    /// </summary>
    public class PersonStageData
    {
        public int StageNumber;
        public string Statement;
        public string Statement1;
        public string IsOpen;
        public int PlayCount;
        public Dictionary<string, float> Bouns = new Dictionary<string, float>();
        public List<int> SonStageList;
        public string MainImg;
        public string Stage_Award;
    }
    /// <summary>
    /// One son-stage row. PersonNumber is the parent stage key read from the "_Frist_No" column,
    /// and the son lists are filtered on it.
    /// </summary>
    public class SonStageData
    {
        public int StageNumber;
        public int PersonNumber;
        public string Statement;
        public string Statement1;
        public int Energy;
        public int Money;
        public string Sence;
        public int Exp;
        public int EnemyNumber;
        public string MainImg;
        public string Stage_Award;
    }
    #region DataField
    /// <summary>
    /// Set in Awake and read by every static callback forwarder.
    /// </summary>
    public static BattleStageMgr m_instance;
    /// <summary>
    /// Built in Start from the tables of the same names. GetNormalOpenStage creates StageTableSon
    /// again before each normal parent build.
    /// </summary>
    public StaticTable StageTable;
    public StaticTable StageTableSon;
    public StaticTable ActivityTable;
    public StaticTable ActivityTableSon;
    /// <summary>
    /// The two scroll panels used in turn. stageMgr decides which one the next build fills.
    /// </summary>
    GameObject stage1;
    GameObject stage2;
    GameObject MainBtn;
    public GameObject titleLabel;
    public GameObject activeLabelUI;
    public GameObject activeRebackBtn;
    public GameObject normalLabelUI;
    public GameObject normalRebackBtn;
    public GameObject PKRebackBtn;
    /// <summary>
    /// Prefabs cloned by GetStageObj when the matching pool is empty, for types 0 to 3: normal
    /// parent, normal son, activity parent and activity son respectively.
    /// </summary>
    public Object normalStageObj;
    public Object normalSonStageObj;
    public Object activityStageObj;
    public Object activitySonStageObj;
    GameObject GridObj;

    /// <summary>
    /// Caches. normalStageList and activityStageList are built once from every table row, and after
    /// that only their IsOpen text is refreshed. The "All" son lists keep every son row, and the
    /// son lists hold the rows filtered for one parent.
    /// </summary>
    List<PersonStageData> normalStageList = new List<PersonStageData>();
    List<SonStageData> normalSonStageList = new List<SonStageData>();
    List<SonStageData> normalAllSonStageList = new List<SonStageData>();

    List<PersonStageData> activityStageList = new List<PersonStageData>();
    List<SonStageData> activitySonStageList = new List<SonStageData>();
    List<SonStageData> activityAllSonStageList = new List<SonStageData>();

    /// <summary>
    /// The parent stage whose son list is or was last shown. It is set by both son-list builders
    /// and by BackToStageUI, and read when isBackFlag sends GetNormalStage_1 straight to the son
    /// list.
    /// </summary>
    public int iPageStageID;
    /// <summary>
    /// Panel size in pixels. stageHigh places the top of the grid, and the same 840 x 600 appears
    /// as the clip range in ResetPosition.
    /// </summary>
    int stageWidth = 840;
    int stageHigh = 600;
    UIGrid GridUI;
    UIPanel Panel;
    /// <summary>
    /// stage1's local position captured in Start. ResetPosition puts whichever panel is being reset
    /// back to it.
    /// </summary>
    Vector3 firstPosition;
    /// <summary>
    /// When it is 1, the next build fills stage1 and resets stage2, then sets it to 2, and the
    /// reverse when it is 2. After a build, the value 2 therefore means stage1 holds the current
    /// buttons.
    /// </summary>
    int stageMgr = 1;
    /// <summary>
    /// Buttons placed by the last build. The next build hands each one back to its pool through
    /// SetStageObj before filling the other panel.
    /// </summary>
    List<GameObject> stageList = new List<GameObject>();

    UIScrollBar ScrollBar;
    /// <summary>
    /// Stage ID mapped to the raw bonus string from the server, parsed by SetStageBonuse. Replaced
    /// only when a bonus request succeeds.
    /// </summary>
    Dictionary<int, string> NormalStageBonus = new Dictionary<int, string>();
    Dictionary<int, string> ActiveStageBonus = new Dictionary<int, string>();

    /// <summary>
    /// When true, the next GetNormalStage_1 shows the son list of iPageStageID instead of the
    /// parent list, then clears the flag.
    /// </summary>
    public bool isBackFlag = false;
    /// <summary>
    /// Son-stage IDs passed in normal mode, as returned by the server. An empty list makes
    /// GetNormalStage fetch it again. A 0 in it is treated as "everything open": it sets
    /// ProcessingInfo.IsAllOpen and keeps the locked buttons' text enabled.
    /// </summary>
    List<int> lPassedStage = new List<int>();
    /// <summary>
    /// Set by the service callbacks and consumed by Update, so that the list builds run from Update
    /// rather than inside the callback.
    /// </summary>
    private bool PassedStageFlag = false;
    /// <summary>
    /// Name of the normal son-table column that holds the previous ("brother") stage, which must be
    /// passed before a son is playable.
    /// </summary>
    string beforeTableName = "Normal_Stage_Brother";
    /// <summary>
    /// Parent stages with at least one playable son, those among them with no passed son, and those
    /// whose sons are all passed. Nothing in this class clears them, so repeated builds can append
    /// the same ID again. They are only ever queried with Contains.
    /// </summary>
    List<int> lPassedFatherStage = new List<int>();
    List<int> lPassedFatherNewStage = new List<int>();
    List<int> lPassedFatherClearStage = new List<int>();

    /// <summary>
    /// Activity-mode counterparts of the lPassedFather lists, filled by CheckActivityFatherStage
    /// and Ac_MarkOffFatherStage.
    /// </summary>
    List<int> Ac_lPassedFatherStage = new List<int>();
    List<int> Ac_lPassedFatherNewStage = new List<int>();
    List<int> Ac_lPassedFatherClearStage = new List<int>();

    /// <summary>
    /// Passed activity son-stage IDs, with the same rules as lPassedStage. Both activity callbacks
    /// append to it.
    /// </summary>
    List<int> lAc_PassedStage = new List<int>();
    private bool AcF_PassedStageFlag = false;
    private bool Ac_PassedStageFlag = false;
    /// <summary>
    /// Parent ID kept by GetActivity_UnderlyingStage so that Update can build that parent's son
    /// list once the passed list arrives.
    /// </summary>
    private int iActiveStagenumber = 0;

    #endregion

    // Use this for initialization
    void Start () {
        // All later builds depend on these lookups. The objects "stageMgr1", "stageMgr2",
        // "ImageButton_Main_Rightmenu01" and "Scroll Bar" must exist when Start runs, and stage1's
        // position here becomes the reset position for both panels.
        StageTable = new StaticTable("Normal_Stage");
        StageTableSon = new StaticTable("Normal_Stage_Son");
        ActivityTable = new StaticTable("Activity_Stage");
        ActivityTableSon = new StaticTable("Activity_Stage_Son");
        stage1 = GameObject.Find("stageMgr1");
        stage2 = GameObject.Find("stageMgr2");
        firstPosition = stage1.transform.localPosition;
        MainBtn = GameObject.Find("ImageButton_Main_Rightmenu01");
        ScrollBar = GameObject.Find("Scroll Bar").GetComponent<UIScrollBar>();
	}
    
	// Update is called once per frame
	void Update () {
        // Each flag is cleared before its build is called, so one callback reply leads to exactly
        // one build on the next frame.
        if (PassedStageFlag)
        {
            PassedStageFlag = false;
            GetNormalStage_1();
        }
        if(Ac_PassedStageFlag)
        {
            Ac_PassedStageFlag = false;
            GetActivity_UnderlyingStage1(iActiveStagenumber);
        }
        if(AcF_PassedStageFlag)
        {
            AcF_PassedStageFlag = false;
            GetActivityStage1();
        }
	}

    #region Field  auto
    /// <summary>
    /// These three getters return fixed values: 100 energy and one free slot in each pack.
    /// </summary>
    private int GetEnergy()
    {
        int value = 100;

        return value;
    }
    private int GetBackPackFreeSpace()
    {
        int value = 1;

        return value;
    }
    private int GetEqiupPackFreeSpace()
    {
        int value = 1;

        return value;
    }
    #endregion

    #region Field  isOpen
    /// <summary>
    /// The clock helpers read the local system time. IsOpen calls each of them separately.
    /// </summary>
    private System.DateTime GetNowTime()
    {
        System.DateTime nowTime = System.DateTime.Now;
        return nowTime;
    }
    
    int GetNowHour()
    {
        int hour = System.DateTime.Now.Hour;
        return hour;
    }
    int GetNowMin()
    {
        int min = System.DateTime.Now.Minute;
        return min;
    }

    /// <summary>
    /// Returns the remaining-time text for a parent stage. An empty string means closed, hidden or
    /// not yet started. isNormal chooses between the Normal and Activity tables, which use
    /// different time formats. A "Stage_List" value of 0 returns empty at once. Both builders treat
    /// only the empty string as closed, so any other text, including "0", keeps the stage listed.
    /// </summary>
    string IsOpen(int stage,bool isNormal)
    {
        bool isNowOpen=false;
        string reStr = string.Empty;
        
        System.DateTime nowTime = GetNowTime();
        
        int nowHour = GetNowHour();
        int nowMin = GetNowMin();

        if(isNormal)
        {
            // Stage_List 0 marks a row that is not listed, so no time text is produced for it.
            int bigOrSmall = StageTable.ReadField_AsInt("Stage_List", stage);
            if(bigOrSmall== 0)
            {
                return reStr;
            }
            string Open_Time = StageTable.ReadField_AsString("Normal_Stage_Open_Time", stage);
            // Weekly format: text after the first '|' is a ';'-separated list of day names,
            // compared with DayOfWeek.ToString(), such as "Monday". On a listed day the stage is
            // open until midnight.
            if(Open_Time.IndexOf("Week") != -1)
            {
                string[] datas = Open_Time.Split('|');
                if (datas.Length < 2) return reStr;
                string nowWeek = nowTime.DayOfWeek.ToString();
                string openDay = datas[1];
                string[] weekDay = openDay.Split(';');
                foreach (string day in weekDay)
                {
                    if (day == nowWeek) { isNowOpen = true; break; }
                }
                if (isNowOpen)
                {
                    // Example: at 22:15 the value is 2, giving "2" with the hour unit. At 23:40 it
                    // is 1, so the minute branch gives 60 - 40 = 20 minutes.
                    int LifeTime = 24 - nowHour;
                    if (LifeTime > 1)//by hour
                    {
                        reStr = LifeTime.ToString() + " 小時";
                    }
                    else//by minute
                    {
                        reStr = (60 - nowMin).ToString() + " 分鐘";
                        
                    }
                }
            }
            else
            {
                // Dated format "date:hour": the part before the first ':' goes to
                // Convert.ToDateTime, so it must contain no colon, and the part after it is the
                // opening hour as an Int16.
                string[] datas = Open_Time.Split(':');
                System.DateTime Open = System.Convert.ToDateTime(datas[0]);
                // Whole calendar days between today and the open date. Only dates are compared, so
                // times of day do not affect this difference.
                System.TimeSpan ts = nowTime.Date.Subtract(Open.Date);
                int Days = ts.Days;//Days stands for the day gap between now and open date
                if (Days > 0) { isNowOpen = true; }//if it is after one day or more, open
                // On the open date itself, the stage opens once the current hour reaches the
                // opening hour. Before that, and on any earlier date, nothing is returned.
                if (Days == 0 && nowTime.Hour >= System.Convert.ToInt16(datas[1])) { isNowOpen = true; }
                if (isNowOpen)
                {
                    // Hours elapsed since opening, counted in whole hours. Example: open hour 3,
                    // now 10:xx one day after the open date: 1*24 + 10 - 3 = 31.
                    int TimeFromOpen = Days * 24 + nowTime.Hour - System.Convert.ToInt16(datas[1]); ;//3 mean   3:00 -- 4:00
                    int LifeTime = StageTable.ReadField_AsInt("Normal_Stage_Life", stage);
                    int LifeTimeLeft = LifeTime - TimeFromOpen;
                    // A life of 0 yields the text "0" rather than an empty string. A stage whose
                    // elapsed hours have reached its life falls through with empty text and is
                    // treated as closed.
                    if (LifeTime == 0)
                    {//if life time is 0, stage closed
                        reStr = "0";
                    }
                    else if (TimeFromOpen < LifeTime)
                    {
                        if (LifeTimeLeft >= 24)//still can be find in next day
                        {
                            // Example: life 72, opened today at hour 3, now 05:xx: elapsed 2, left
                            // 70, and 70 / 24 + 1 = 3 days. With 17 hours left the next branch
                            // shows "17" hours instead.
                            int showDays = LifeTimeLeft / 24 + 1;//remvoe the day today
                            reStr = showDays.ToString() + " 天";
                        }
                        else if (LifeTimeLeft > 1)//today but not coming now
                        {
                            reStr = (LifeTimeLeft).ToString() + " 小時";
                        }
                        else//last hour or just  now
                        {
                            reStr = (60 - nowMin).ToString() + " 分鐘";
                        }
                    }
                }
            }
        }
        else
        {
            // The activity branch uses the Activity table columns and allows an opening hour per
            // day and several dated windows.
            int bigOrSmall = ActivityTable.ReadField_AsInt("Stage_List", stage);
            if (bigOrSmall == 0)
            {
                return reStr;
            }
            string Open_Time = ActivityTable.ReadField_AsString("Activity_Stage_Open_Time", stage);
            // Weekly activity format: after the '|', ';'-separated entries of the form "Day" or
            // "Day:hour". Entries are checked in order, and the first one that produces text stops
            // the loop.
            if (Open_Time.IndexOf("Week") != -1)
            {
                string[] datas = Open_Time.Split('|');
                if (datas.Length < 2) return reStr;
                string nowWeek = nowTime.DayOfWeek.ToString();
                string openDay = datas[1];
                string[] weekDay = openDay.Split(';');
                int TimeFromOpen=0;
                foreach (string day in weekDay)
                {
                    // hourday[0] is the day name and hourday[1], when present, the opening hour.
                    string[] hourday = day.Split(':');
                    if (hourday[0] == nowWeek)
                    {
                        if (hourday.Length > 1)
                        {
                            // The stage has opened today. With a life of 0 it stays open until
                            // midnight. Otherwise it closes at OpenTime + LifeTime, in hours of
                            // today.
                            int OpenTime = System.Convert.ToInt16(hourday[1]);
                            if (nowHour >= OpenTime)
                            {
                                int LifeTime = ActivityTable.ReadField_AsInt("Activity_Stage_Life", stage);
                                if (LifeTime == 0)
                                {
                                    TimeFromOpen = 24 - nowHour;
                                }
                                else
                                {
                                    // Example: entry "Monday:18", life 4, now Monday 20:30 gives
                                    // 18 + 4 - 20 = 2 hours. At 21:xx the value is 1, so the
                                    // minutes to the next hour are shown. From 22:00 it is 0, no
                                    // text is set, and the loop goes on to later entries.
                                    TimeFromOpen = OpenTime + LifeTime - nowHour;
                                }
                                if (TimeFromOpen > 0)
                                {
                                    if (TimeFromOpen > 1)
                                    {
                                        reStr = TimeFromOpen.ToString() + " 小時";
                                    }
                                    else//by minute
                                    {
                                        reStr = (60 - nowMin).ToString() + " 分鐘";

                                    }
                                    break;

                                }
                            }
                            else //sooner not arrived
                            {
                                // Opening later today: the countdown prefix is followed by the
                                // hours to go, or by the minutes to the next hour once only one
                                // hour remains.
                                TimeFromOpen = OpenTime - nowHour;
                                if (TimeFromOpen > 1)
                                {
                                    
                                    reStr = "倒數 " + TimeFromOpen.ToString() + " 小時";
                                }
                                else//by minute
                                {
                                    reStr = "倒數 " + (60 - nowMin).ToString() + " 分鐘";
                                }
                                break;
                            }
                        }
                        else
                        {
                            // A day with no hour is open all day, so the remaining time runs to
                            // midnight.
                            TimeFromOpen = 24 - nowHour;
                            if (TimeFromOpen > 1)
                            {
                                reStr = TimeFromOpen.ToString() + " 小時";
                            }
                            else//by minute
                            {
                                reStr = (60 - nowMin).ToString() + " 分鐘";

                            }
                            break;
                        }
                    }
                    else if(hourday[0] == GetTomorrow(nowWeek))
                    {
                        // An entry for tomorrow gives a countdown only when no earlier entry in
                        // the list already produced text.
                        if (hourday.Length > 1)
                        {
                            // Adding 24 counts the hours until tomorrow's opening hour. Example:
                            // "Tuesday:10" on Monday at 20:30 gives 10 + 24 - 20 = 14 hours.
                            // Without an hour the countdown runs to midnight.
                            int Tomorrow = System.Convert.ToInt16(hourday[1]) +24;//tomorrow,so 24

                            TimeFromOpen = Tomorrow- nowHour;
                            reStr = "倒數 " + TimeFromOpen.ToString() + " 小時";
                            break;
                        }
                        else
                        {
                            TimeFromOpen = 24 - nowHour;
                            reStr = "倒數 " + TimeFromOpen.ToString() + " 小時";
                            break;
                        }
                    }
                }
                
            }
            else
            {
                // Dated activity format: windows of the form "date:hour", separated by '|', using
                // the same arithmetic as the normal dated branch.
                string[] dates = Open_Time.Split('|');
                for (int iTime = 0; iTime < dates.Length; ++iTime)
                {
                    string[] datas = dates[iTime].Split(':');
                    System.DateTime Open = System.Convert.ToDateTime(datas[0]);
                    System.TimeSpan ts = nowTime.Date.Subtract(Open.Date);
                    int Days = ts.Days;//Days stands for the day gap between now and open date
                    if (Days > 0)
                    {
                        isNowOpen = true;
                    }//if it is after one day or more, open
                    if (Days == 0 && nowTime.Hour >= System.Convert.ToInt16(datas[1]))
                    {
                        isNowOpen = true;
                    }
                    // isNowOpen is never reset inside the loop. The loop stops at the first window
                    // whose start has passed, whether or not its life has run out, so later
                    // windows are not looked at.
                    if (isNowOpen)
                    {
                        int TimeFromOpen = Days * 24 + nowTime.Hour - System.Convert.ToInt16(datas[1]); ;//3 mean   3:00 -- 4:00
                        int LifeTime = ActivityTable.ReadField_AsInt("Activity_Stage_Life", stage);
                        int LifeTimeLeft = LifeTime - TimeFromOpen;
                        if (LifeTime == 0)
                        {//if life time is 0, stage closed
                            reStr = "0";
                        }
                        else if (TimeFromOpen < LifeTime)
                        {
                            if (LifeTimeLeft >= 24)//still can be find in next day
                            {
                                int showDays = LifeTimeLeft / 24 + 1;//remvoe the day today
                                reStr = showDays.ToString() + " 天";
                            }
                            else if (LifeTimeLeft > 1)//today but not coming now
                            {
                                reStr = (LifeTimeLeft).ToString() + " 小時";
                            }
                            else//last hour or just  now
                            {
                                reStr = (60 - nowMin).ToString() + "分鐘";
                            }
                        }
                        break;
                    }
                } 
            }
        }
        return reStr;
    }
    #endregion

    /// <summary>
    /// StageNum is used as a position in normalStageList, which follows the table's row order, not
    /// as a StageNumber lookup. The list must already have been built by GetNormalStageList.
    /// </summary>
    public List<int> GetSonStageList(int StageNum)
    {
        return normalStageList[StageNum].SonStageList;
    }

    /// <summary>
    /// Returns false for every stage until the passed list has been fetched.
    /// </summary>
    public bool NormalStagePassed(int StageID)
    {
        bool isPassed = false;
        if (lPassedStage.Contains(StageID))
        {

            isPassed = true;
        }
        return isPassed;
    }

    /// <summary>
    /// Subscribes the static forwarder and starts the bonus request. The callback removes the
    /// subscription. If a passed list already exists, the callback updates bonuses on the buttons
    /// already shown and does not rebuild.
    /// </summary>
    public void GetNormalStage_Bonus()
    {
        WebServices.Instance.mGameService.getNormalBonusCompletedEX +=
        new GameService.CompleteCallback(GetNormalStage_Bonus_CallBack);
        WebServices.Instance.mGameService.getNormalBonusAsyncEX(
            WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    /// <summary>
    /// Entry point for the normal parent list. With a cached passed list it builds at once.
    /// Otherwise it runs a chain: bonus request, then the passed-stage request, then
    /// PassedStageFlag, then Update, then GetNormalStage_1.
    /// </summary>
    public void GetNormalStage()
    {
        if (lPassedStage.Count != 0)
        {
            GetNormalStage_1();
        }
        else
        {
            WebServices.Instance.mGameService.getNormalBonusCompletedEX +=
            new GameService.CompleteCallback(GetNormalStage_Bonus_CallBack);
            WebServices.Instance.mGameService.getNormalBonusAsyncEX(
                WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
        }
        
    }

    /// <summary>
    /// The handler is a static method, so unsubscribing with a new delegate to the same method
    /// matches the one that was added. m_instance must be set.
    /// </summary>
    static void GetNormalStage_Bonus_CallBack(int errCode, object result, object userObject)
    {
        m_instance._GetNormalStage_Bonus_CallBack(errCode, result, userObject);
    }

    /// <summary>
    /// Unsubscribes first, so a later request can subscribe again without the handler running
    /// twice.
    /// </summary>
    public void _GetNormalStage_Bonus_CallBack(int errCode, object result, object userObject)
    {
        WebServices.Instance.mGameService.getNormalBonusCompletedEX -=
        new GameService.CompleteCallback(GetNormalStage_Bonus_CallBack);

        // A failed bonus request is only logged. The old NormalStageBonus is kept, and the chain
        // still goes on to the passed-stage request.
        if (errCode != 0)
        {
            Singleton<DebugLogger>.instance().WriteLog("BattleStageMgr", LogPriority.CRITICAL,
                                                        "_GetNormalStage_CallBack errorCode = " + errCode);
        }

        if (errCode == 0)
        {
            NormalStageBonus.Clear();
            string resultStr = (string)result;
            resultStr = resultStr.Trim();
            if (resultStr != string.Empty)
            {

                Dictionary<string, System.Object> root =
                Json.Deserialize(resultStr) as Dictionary<string, System.Object>;
                foreach (KeyValuePair<string, System.Object> p in root)
                {
                    // Each JSON key is a stage ID as text and must parse as Int32. Each value is
                    // stored as its string form for SetStageBonuse.
                    NormalStageBonus[System.Convert.ToInt32(p.Key)] = p.Value.ToString();
                }
            }
        }

        // An empty passed list means the list has not been built yet, so the chain continues with
        // the request for passed stages.
        if(lPassedStage.Count == 0)
        {
            WebServices.Instance.mGameService.readFinishBattleSceneCompletedEX +=
            new GameService.CompleteCallback(GetNormalStage_CallBack);
            WebServices.Instance.mGameService.readFinishBattleSceneAsyncEX(
            WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
        }
        else
        {
            // Buttons are named by their stage ID, so each bonus entry finds its button among the
            // grid's direct children, and IDs with no button are skipped.
            Transform Temp;
            foreach(int stageID in NormalStageBonus.Keys)
            {
                Temp = GridUI.transform.FindChild(stageID.ToString());
                if(Temp != null)
                {
                     SetStageBonuse(Temp.GetComponent<StageBtn>(), NormalStageBonus[stageID]);
                }
            }
        }
    }

    static void GetNormalStage_CallBack(int errCode, object result, object userObject)
    {
        m_instance._GetNormalStage_CallBack(errCode, result, userObject);
    }

    public void _GetNormalStage_CallBack(int errCode, object result, object userObject)
    {
        // On error the method returns without setting PassedStageFlag, so no build follows. The
        // next GetNormalStage starts the whole chain again.
        WebServices.Instance.mGameService.readFinishBattleSceneCompletedEX -=
            new GameService.CompleteCallback(GetNormalStage_CallBack);
        if (errCode != 0)
        {
            Singleton<DebugLogger>.instance().WriteLog("BattleStageMgr", LogPriority.CRITICAL, "_GetNormalStage_CallBack errorCode = " + errCode);

            return;
        }
        if (errCode == 0)
        {
            string resultStr = (string)result;
            resultStr = resultStr.Trim();
            if (resultStr != string.Empty)
            {
                List<object> root = Json.Deserialize(resultStr) as List<object>;
                foreach (object p in root)
                {
                    // Each ID goes through Convert.ToInt16, so values outside -32768..32767 throw
                    // OverflowException. An empty reply leaves the list empty but still triggers a
                    // build.
                    lPassedStage.Add((int)System.Convert.ToInt16(p));
                }
            }
        }
        PassedStageFlag = true;
        
    }

    /// <summary>
    /// Reloads StageTableSon, then checks every son row to find unlocked parents. It then sorts
    /// those parents into new and cleared with MarkOffFatherStage, which depends on the parent list
    /// being complete first.
    /// </summary>
    void GetNormalOpenStage()
    {
            StageTableSon = new StaticTable("Normal_Stage_Son");
            foreach (int stageNumb in StageTableSon.GetRowKeys())
            {
                CheckNormalFatherStage(stageNumb);
            }
            MarkOffFatherStage();
    }
    /// <summary>
    /// To see;
    /// 1 .is this stage opened yet ( stagenumb=0)
    /// 2.if not -is its brother opened
    /// </summary>
    /// <param name="stageNumb"></param>
    void CheckNormalFatherStage(int stageNumb)
    {
        // A parent counts as unlocked when this son is passed, or when this son is not passed but
        // its previous stage is passed or is 0 (none). Example: sons 101 (previous 0) and 102
        // (previous 101), with nothing passed: 101 qualifies, so the parent is added.
        int FatherStage = StageTableSon.ReadField_AsInt("Normal_Stage_Frist_No", stageNumb);
        if (lPassedStage.Contains(stageNumb) && !lPassedFatherStage.Contains(FatherStage))//if not in the page
        {//if the stage is passed,then father passed
            lPassedFatherStage.Add(FatherStage);
        }
        else if (!lPassedStage.Contains(stageNumb))
        {//if the stage is not passed yet,then skip this

            int LastStage = StageTableSon.ReadField_AsInt(beforeTableName, stageNumb);
            if (lPassedStage.Contains(LastStage) || LastStage == 0)//if the brother is passed,then father passed
            {
                if (!lPassedFatherStage.Contains(FatherStage))
                {
                    lPassedFatherStage.Add(FatherStage);
                }
            }
        }
        // A passed ID of 0 switches on the all-open mode shared through ProcessingInfo.
        if (lPassedStage.Contains(0))
        {
            ProcessingInfo.instance.IsAllOpen = true;
        }
    }
    //finall check father status


    void MarkOffFatherStage()
    {
        // For each unlocked parent, counts how many of its ';'-separated sons are passed. Every
        // entry must parse as Int16. Zero passed sons makes the parent new. All sons passed makes
        // it cleared. Anything in between adds it to neither list, and the builders show such a
        // parent as state 2.
        for (int iPage = 0; iPage < lPassedFatherStage.Count; ++iPage)
        {
            string[] Fathers = StageTable.ReadField_AsString("Normal_Stage_sons", lPassedFatherStage[iPage]).Split(';');
            int passCount = 0;
            foreach (var son in Fathers)
            {
                if (lPassedStage.Contains(System.Convert.ToInt16(son)))
                {
                    passCount++;
                }
            }
            if (passCount == 0)//if not ,then it is new stage
            {
                lPassedFatherNewStage.Add(lPassedFatherStage[iPage]);
            }
            //if son all passed
            else if (passCount == Fathers.Length)
            {
                lPassedFatherClearStage.Add(lPassedFatherStage[iPage]);
            }

        }
    }
    
    /// <summary>
    /// Bonus string format: entries separated by a backslash, each "key_windows". Windows are
    /// separated by '|', and each is "start;end;value". For every window whose start &lt;= now
    /// &lt;= end, SetBonusStr receives the key and the value as a float. Two matching windows for
    /// one key mean two calls, applied in order. An entry without '_' throws.
    /// </summary>
    void SetStageBonuse(StageBtn SB,string BData)
    {
        string[] datas = BData.Split('\\');

        foreach (string data in datas)
        {
            string[] tempdata = data.Split('_');
            string[] tempTimeList = tempdata[1].Split('|');

            foreach (string timeList in tempTimeList)
            {
                string[] Times = timeList.Split(';');
                if (System.DateTime.Parse(Times[0]) <= System.DateTime.Now && System.DateTime.Now <= System.DateTime.Parse(Times[1]))
                {
                    SB.SetBonusStr(tempdata[0], System.Convert.ToSingle(Times[2]));
                }
            }
        }
    }

    /// <summary>
    /// Builds the normal parent list, or the son list of iPageStageID when isBackFlag is set.
    /// GetNormalOpenStage runs first either way, so the unlock lists are up to date.
    /// </summary>
    public void GetNormalStage_1()
    {
        GetNormalOpenStage();
        if (isBackFlag)
        {
            GetNormal_UnderlyingStage(iPageStageID);
            isBackFlag = false;
        }
        else
        {
            // Chooses the panel to fill and schedules a reset of the other one. After this,
            // stageMgr names the panel not filled, which GetStageObj relies on.
            if (stageMgr == 1)
            {
                GridObj = stage1.transform.FindChild("Grid").gameObject;
                GridUI = GridObj.GetComponent<UIGrid>();
                StartCoroutine(ResetPosition(stage2));
                stageMgr = 2;
            }
            else
            {
                GridObj = stage2.transform.FindChild("Grid").gameObject;
                GridUI = GridObj.GetComponent<UIGrid>();
                StartCoroutine(ResetPosition(stage1));
                stageMgr = 1;
            }
  
            // Returns the previous build's buttons to their pools before any new ones are taken,
            // so the same objects can be dequeued again for this build.
            if (stageList.Count != 0)
            {
                for (int iMax = stageList.Count, i = 0; i < iMax; ++i)
                {
                    SetStageObj(stageList[i]);
                    GridUI.repositionNow = true;
                }
                stageList.Clear();
            }
            // Reuses the cached rows and refreshes only their remaining-time text after the first
            // build.
            normalStageList = GetNormalStageList();
            bool bFirstPage = true;
            int CellHigh = 0, CellWidth = 0;
            foreach (PersonStageData StageData in normalStageList)
            {
                // Parents with empty time text are left out of the normal list, even in all-open
                // mode.
                if (StageData.IsOpen == string.Empty)//close cannot play
                {
                    continue;
                }
                else
                {
                    GameObject stage = GetStageObj(0);
                    // Only the first button sets up the grid. Its background sprite scale gives
                    // the cell size. The grid's top goes to stageHigh/2 - (CellHigh+6)/2 in
                    // integer arithmetic; for example, a CellHigh of 120 gives 300 - 63 = 237.
                    if (bFirstPage)// only once to down grid
                    {
                        CellHigh = (int)stage.transform.FindChild("SlicedSprite_Common_Main_Menubg01").transform.localScale.y;
                        CellWidth = (int)stage.transform.FindChild("SlicedSprite_Common_Main_Menubg01").transform.localScale.x;
                        bFirstPage = false;
                        GridUI.maxPerLine = 1;
                        GridUI.cellWidth = CellWidth;
                        GridUI.transform.localPosition = new Vector3(0, (stageHigh / 2) - ((CellHigh + 6) / 2), 0);
                    }
                    // Naming each button by its stage ID lets the bonus callback find it later
                    // with FindChild.
                    stage.name = StageData.StageNumber.ToString();
                    StageBtn script = stage.GetComponent<StageBtn>();
                    script.enableTxt = true;
                    // The first argument tells whether the parent is unlocked. The number is 0 for
                    // new, 1 for cleared and 2 for in progress or locked. A locked parent's text
                    // stays enabled only in all-open mode.
                    if (lPassedFatherStage.Contains(StageData.StageNumber))
                    {
                        if (lPassedFatherNewStage.Contains(StageData.StageNumber))
                        {
                            script.SetStateStr(true, 0);
                        }
                        else if (lPassedFatherClearStage.Contains(StageData.StageNumber))
                        {
                            script.SetStateStr(true, 1);
                        }
                        else
                        {
                            script.SetStateStr(true, 2);
                        }
                    }
                    else
                    {
                        if (!lPassedStage.Contains(0))
                        {
                            script.enableTxt = false;
                        }
                        
                        script.SetStateStr(false, 2);
                    }

                    script.SetType(0);
                    script.SetNumberID(StageData.StageNumber);
                    script.SetNameStr(StageData.Statement);
                    script.SetNameStr1(StageData.Statement1);
                    script.SetRemainingStr(StageData.IsOpen);
                    script.SetGift(StageData.Stage_Award);
                    if(NormalStageBonus != null&&NormalStageBonus.ContainsKey(StageData.StageNumber))
                    {
                        SetStageBonuse(script, NormalStageBonus[StageData.StageNumber]);
                    }

                    if (StageData.MainImg != string.Empty)
                    {
                        script.SetMainImg(StageData.MainImg);
                    }

                    stageList.Add(stage);

                    stage.transform.parent = GridObj.transform;
                    stage.transform.localScale = new Vector3(1, 1, 1);
                    stage.transform.localPosition = new Vector3(0, 0, -10);
                    stage.SetActive(true);
                    GridUI.repositionNow = true;
                    // Removes the UIPanel component from each placed button.
                    GameObject.DestroyImmediate(stage.GetComponent<UIPanel>());

                    // The grid starts the build empty, because buttons from earlier builds were
                    // unparented when they went back to their pools. A child count of 1 therefore
                    // picks only the first button placed, which receives the TipStep component
                    // with steps 8 and 28.
                    if (GridObj.transform.childCount == 1)
                    {
                        stage.AddComponent<TipStep>();
                        stage.GetComponent<TipStep>().Step = 8;
                        stage.GetComponent<TipStep>().Step2 = 28;
                    }
                }

            }
            // Started by name with type 0, so the normal scroll position saved by
            // RemeberScrollBarPos is restored after a short wait. barSize is set first, because
            // the coroutine pauses at its first yield.
            StartCoroutine("SetScrollBarPos",0);
            ScrollBar.barSize = 0f;
            // The loading screen is closed only when the player's level is above 0.
            if (Singleton<PlayerInfo>.instance().PlayerLevel > 0)
            {
                Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.CloseLoadingUI);
            }
        }
    }

    /// <summary>
    /// The first call reads every parent row, including its time text and its son IDs, and each son
    /// ID must parse as Int32. Later calls return the same list instance with refreshed IsOpen
    /// values, so the table is not read again for new rows.
    /// </summary>
    List<PersonStageData> GetNormalStageList()
    {
        List<PersonStageData> StageList = new List<PersonStageData>();

        if (normalStageList.Count == 0)
        {
            List<int> rowKeys = new List<int>(StageTable.GetRowKeys());
            foreach (int StageNumber in rowKeys)
            {
                PersonStageData tempData = new PersonStageData();
                tempData.StageNumber = StageNumber;
                tempData.IsOpen = IsOpen(StageNumber, true);

                tempData.Statement = StageTable.ReadField_AsString("Normal_Stage_Frist_Type", StageNumber);
                tempData.Statement1 = StageTable.ReadField_AsString("Normal_Stage_Note", StageNumber);
                tempData.MainImg = StageTable.ReadField_AsString("Stage_Icon", StageNumber);
                tempData.Stage_Award = StageTable.ReadField_AsString("Stage_Award", StageNumber);
                tempData.SonStageList = new List<int>();
                string[] SonsStage = StageTable.ReadField_AsString("Normal_Stage_sons", StageNumber).Split(';');
                foreach (string son in SonsStage)
                {
                    tempData.SonStageList.Add(System.Convert.ToInt32(son));
                }

                StageList.Add(tempData);

            }
        }
        else
        {
            foreach (PersonStageData p in normalStageList)
            {
                p.IsOpen = IsOpen(p.StageNumber, true);
            }
            StageList = normalStageList;
        }
        return StageList;
    }

    /// <summary>
    /// Builds the son list for one normal parent and records that parent in iPageStageID. The panel
    /// swap and the recycling of old buttons work as in GetNormalStage_1.
    /// </summary>
    public void GetNormal_UnderlyingStage(int StageNumber)
    {
        iPageStageID = StageNumber;
        if (stageMgr == 1)
        {
            GridObj = stage1.transform.FindChild("Grid").gameObject;
            GridUI = GridObj.GetComponent<UIGrid>();
            StartCoroutine(ResetPosition(stage2));
            stageMgr = 2;
        }
        else
        {
            GridObj = stage2.transform.FindChild("Grid").gameObject;
            GridUI = GridObj.GetComponent<UIGrid>();
            StartCoroutine(ResetPosition(stage1));
            stageMgr = 1;
        }
        
        if (stageList.Count != 0)
        {
            for (int iMax = stageList.Count,i=0; i <iMax; ++i)
            {
                SetStageObj(stageList[i]);
                GridUI.repositionNow = true;
            }
            stageList.Clear();
        }
        normalSonStageList = GetNormalSonStageList(StageNumber);
        List<int> Ask4AvatarList = new List<int>();

        bool bFirstPage = true;
        int CellHigh = 0, CellWidth = 0;
        foreach (SonStageData StageData in normalSonStageList)
        {
            // Every son here belongs to StageNumber, so the parent check below either shows all of
            // them or none, unless all-open mode is on.
            int FatherNumb = StageTableSon.ReadField_AsInt("Normal_Stage_Frist_No", StageData.StageNumber);
            // Every son ID is collected, including those of a parent that is not shown, and the
            // list is sent to FriendDataMgr at the end.
            Ask4AvatarList.Add(StageData.StageNumber);

            if (lPassedFatherStage.Contains(FatherNumb)
                ||lPassedStage.Contains(0))//when all openning
            {
                GameObject stage = GetStageObj(2);

                if (bFirstPage)// only once to down grid
                {
                    CellHigh = (int)stage.transform.FindChild("SlicedSprite_Common_Main_Menubg01").transform.localScale.y;
                    CellWidth = (int)stage.transform.FindChild("SlicedSprite_Common_Main_Menubg01").transform.localScale.x;
                    bFirstPage = false;
                    GridUI.maxPerLine = 1;
                    // Son cells are 6 pixels wider than the background sprite, while parent cells
                    // use the sprite width unchanged.
                    GridUI.cellWidth = CellWidth + 6;
                    GridUI.transform.localPosition = new Vector3(0, (stageHigh / 2) - ((CellHigh + 6) / 2), 0);

                }

                stage.name = StageData.StageNumber.ToString();
                SonStageBtn script = stage.GetComponent<SonStageBtn>();
                script.enableTxt = true;
                // Son states: a passed son gets (true, 1), with its text disabled when "Stage_Ko"
                // is non-zero. An unpassed son whose previous stage is passed or is 0 gets (true,
                // 0). Any other son gets (false, 2), with its text disabled unless all-open mode
                // is on.
                int OpenPrv = StageTableSon.ReadField_AsInt(beforeTableName, StageData.StageNumber);
                if (lPassedStage.Contains(StageData.StageNumber))
                {
                    script.SetStateStr(true, 1);
                    if (StageTableSon.ReadField_AsInt("Stage_Ko", StageData.StageNumber) != 0)
                    {
                        script.enableTxt = false;
                    }
                }
                else
                {
                    if (lPassedStage.Contains(OpenPrv)
                            || OpenPrv == 0)
                    {
                        script.SetStateStr(true, 0);
                    }
                    else
                    {
                        script.SetStateStr(false, 2);
                        if (!lPassedStage.Contains(0))
                        {
                            script.enableTxt = false;
                        }
                        
                    }
                }
                script.SetType(0);
                script.SetNumberID(StageData.StageNumber);
                script.SetNameStr(StageData.Statement);
                script.SetNameStr1(StageData.Statement1);
                script.SetEnergy(StageData.Energy);
                script.SetMoney(StageData.Money);
                script.SetEnemyNumb(StageData.EnemyNumber);
                script.SetScene(StageData.Sence);
                stageList.Add(stage);

                stage.transform.parent = GridObj.transform;
                stage.transform.localScale = new Vector3(1, 1, 1);
                stage.transform.localPosition = new Vector3(0, 0, -10);
                stage.SetActive(true);
                GridUI.repositionNow = true;
                if (StageData.MainImg != string.Empty)
                {
                    script.SetMainImg(StageData.MainImg);
                }

                // The buttons named "20" and "21" receive TipStep steps 9 and 29.
                if (stage.name == "20")
                {
                    stage.AddComponent<TipStep>();
                    stage.GetComponent<TipStep>().Step = 9;
                }
                else if(stage.name == "21")
                {
                    stage.AddComponent<TipStep>();
                    stage.GetComponent<TipStep>().Step = 29;
                }

                GameObject.DestroyImmediate(stage.GetComponent<UIPanel>());

            }
          }
        // After the flip, a stageMgr of 1 means stage2 was just filled, so this branch sets
        // repositionClipping on stage1.
        if (stageMgr == 1)
        {
            stage1.GetComponent<UIDraggablePanel>().repositionClipping = true;
        }
        else
        {
            stage2.GetComponent<UIDraggablePanel>().repositionClipping = true;
        }


        ScrollBar.scrollValue = 0f;
        ScrollBar.barSize = 0f;
        // Both the normal and the immediate loading-UI close calls are made here.
        Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
        Singleton<LoadingMgr>.instance().CloseLoadingUINow();
        Debug.Log("LoadingMgr.instance().CloseLoadingUI();");
        Singleton<FriendDataMgr>.instance().GetSpaceDataFromServer(Ask4AvatarList);
    }

    /// <summary>
    /// The first call caches every son row. Each call then returns the sons whose PersonNumber
    /// matches and whose "Stage_List" value, read fresh from StageTableSon, is not 0.
    /// </summary>
    List<SonStageData> GetNormalSonStageList(int StageNumber)
    {
        List<SonStageData> StageList = new List<SonStageData>();

        if (normalAllSonStageList.Count == 0)
        {
            List<int> rowKeys = new List<int>(StageTableSon.GetRowKeys());
            foreach (int SonNumber in rowKeys)
            {
                SonStageData tempData = new SonStageData();
                tempData.StageNumber = SonNumber;
                tempData.PersonNumber = StageTableSon.ReadField_AsInt("Normal_Stage_Frist_No", SonNumber);
                tempData.Statement = StageTableSon.ReadField_AsString("Normal_Stage_Name", SonNumber);
                tempData.Statement1 = StageTableSon.ReadField_AsString("Normal_Stage_SonNote", SonNumber);
                tempData.Energy = StageTableSon.ReadField_AsInt("Normal_Stage_Energy", SonNumber);
                tempData.Money = StageTableSon.ReadField_AsInt("Stage_Need_Money", SonNumber);
                tempData.Sence = StageTableSon.ReadField_AsString("Normal_Stage_Sence", SonNumber);
                tempData.Exp = StageTableSon.ReadField_AsInt("Normal_Stage_Exp", SonNumber);
                tempData.EnemyNumber = StageTableSon.ReadField_AsInt("Normal_Stage_Many", SonNumber);
                tempData.MainImg = StageTableSon.ReadField_AsString("Stage_Icon", SonNumber);
                tempData.Stage_Award = StageTableSon.ReadField_AsString("Stage_Award", SonNumber);
                normalAllSonStageList.Add(tempData);
            }
          
        }
        foreach(SonStageData child in normalAllSonStageList)
        {
            if(child.PersonNumber == StageNumber)
            {
                int LifeTime = StageTableSon.ReadField_AsInt("Stage_List", child.StageNumber);
                if (LifeTime == 0)
                {
                    continue;
                }
                StageList.Add(child);
            }
        }
        return StageList;
    }

    #region Activity Stage
  
    /// <summary>
    /// Entry point for the activity parent list, with the same chain as GetNormalStage: active
    /// bonus, then the request for passed activity stages, then AcF_PassedStageFlag, then Update,
    /// then GetActivityStage1.
    /// </summary>
    public void GetActivityStage()
    {
        if (lAc_PassedStage.Count != 0)
        {
            GetActivityStage1();
        }
        else
        {
            WebServices.Instance.mGameService.getActiveBonusCompletedEX +=
            new GameService.CompleteCallback(GetActive_Bonus_CallBack);
            WebServices.Instance.mGameService.getActiveBonusAsyncEX(
                WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
        }
    }

    static void GetActive_Bonus_CallBack(int errCode, object result, object userObject)
    {
        m_instance._GetActive_Bonus_CallBack(errCode, result, userObject);
    }

    /// <summary>
    /// Follows the same steps as the normal bonus callback, using ActiveStageBonus and the activity
    /// passed list.
    /// </summary>
    public void _GetActive_Bonus_CallBack(int errCode, object result, object userObject)
    {
        WebServices.Instance.mGameService.getActiveBonusCompletedEX -=
        new GameService.CompleteCallback(GetActive_Bonus_CallBack);

        if (errCode != 0)
        {
            Singleton<DebugLogger>.instance().WriteLog("BattleStageMgr", LogPriority.CRITICAL,
                                                        "_GetActive_Bonus_CallBack errorCode = " + errCode);
        }

        if (errCode == 0)
        {
            ActiveStageBonus.Clear();
            string resultStr = (string)result;
            resultStr = resultStr.Trim();
            if (resultStr != string.Empty)
            {

                Dictionary<string, System.Object> root =
                Json.Deserialize(resultStr) as Dictionary<string, System.Object>;
                foreach (KeyValuePair<string, System.Object> p in root)
                {
                    ActiveStageBonus[System.Convert.ToInt32(p.Key)] = p.Value.ToString();
                }
            }
        }

        if (lAc_PassedStage.Count == 0)
        {
            
            WebServices.Instance.mGameService.readFinishActivitySceneCompletedEX +=
            new GameService.CompleteCallback(GetActivityStageFather_CallBack);
            WebServices.Instance.mGameService.readFinishActivitySceneAsyncEX(
            WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
        }
        else
        {
            // Buttons of stages not yet open are named with the 90000000 offset, so FindChild with
            // the plain ID misses them and their bonus is not updated here.
            Transform Temp;
            foreach (int stageID in ActiveStageBonus.Keys)
            {
                Temp = GridUI.transform.FindChild(stageID.ToString());
                if (Temp != null)
                {
                    SetStageBonuse(Temp.GetComponent<StageBtn>(), ActiveStageBonus[stageID]);
                }
            }
        }
    }

    static void GetActivityStageFather_CallBack(int errCode, object result, object userObject)
    {
        m_instance._GetActivityStageFather_CallBack(errCode, result, userObject);
    }

    /// <summary>
    /// On error it returns without setting AcF_PassedStageFlag, so no build follows. IDs must fit
    /// Int16, as in the normal callback.
    /// </summary>
    public void _GetActivityStageFather_CallBack(int errCode, object result, object userObject)
    {
        WebServices.Instance.mGameService.readFinishActivitySceneCompletedEX -=
            new GameService.CompleteCallback(GetActivityStageFather_CallBack);
        if (errCode != 0)
        {
            Singleton<DebugLogger>.instance().WriteLog("BattleStageMgr", LogPriority.CRITICAL,
                                                        "_GetActivityStageFather_CallBack errorCode = " + errCode);

            return;
        }
        if (errCode == 0)
        {
            string resultStr = (string)result;
            resultStr = resultStr.Trim();
            if (resultStr != string.Empty)
            {
                List<object> root = Json.Deserialize(resultStr) as List<object>;
                foreach (object p in root)
                {
                    lAc_PassedStage.Add((int)System.Convert.ToInt16(p));
                }
            }
        }

        AcF_PassedStageFlag=true;
    }

    /// <summary>
    /// Unlike the normal version, ActivityTableSon is not reloaded before the son rows are checked.
    /// </summary>
    void GetActivityOpenStage()
    {
        foreach (int stageNumb in ActivityTableSon.GetRowKeys())
        {
            CheckActivityFatherStage(stageNumb);
        }
        Ac_MarkOffFatherStage();
    }




    /// <summary>
    /// To see;
    /// 1 .is this stage opened yet ( stagenumb=0)
    /// 2.if not -is its brother opened
    /// </summary>
    /// <param name="stageNumb"></param>
    void CheckActivityFatherStage(int stageNumb)
    {
        // Same unlock rule as CheckNormalFatherStage, using the activity columns
        // "Activity_Stage_Frist_No" and "Activity_Stage_Brother".
        int FatherStage = ActivityTableSon.ReadField_AsInt("Activity_Stage_Frist_No", stageNumb);
        if (lAc_PassedStage.Contains(stageNumb) && !Ac_lPassedFatherStage.Contains(FatherStage))//if not in the page
        {//if the stage is passed,then father passed
            Ac_lPassedFatherStage.Add(FatherStage);
        }
        else if (!lAc_PassedStage.Contains(stageNumb))
        {//if the stage is not passed yet,then skip this

            int LastStage = ActivityTableSon.ReadField_AsInt("Activity_Stage_Brother", stageNumb);
            if (lAc_PassedStage.Contains(LastStage) || LastStage == 0)//if the brother is passed,then father passed
            {
                if (!Ac_lPassedFatherStage.Contains(FatherStage))
                {
                    Ac_lPassedFatherStage.Add(FatherStage);
                }
            }
        }
        if (lAc_PassedStage.Contains(0))
        {
            ProcessingInfo.instance.IsAllOpen = true;
        }
    }

    void Ac_MarkOffFatherStage()
    {
        // Same counting as MarkOffFatherStage, over the ';'-separated "Activity_Stage_sons"
        // column. Each entry must parse as Int16.
        for (int iPage = 0; iPage < Ac_lPassedFatherStage.Count; ++iPage)
        {
            string[] Fathers = ActivityTable.ReadField_AsString("Activity_Stage_sons", Ac_lPassedFatherStage[iPage]).Split(';');
            int passCount = 0;
            foreach (var son in Fathers)
            {
                if (lAc_PassedStage.Contains(System.Convert.ToInt16(son)))
                {
                    passCount++;
                }
            }
            if (passCount == 0)//if not ,then it is new stage
            {
                Ac_lPassedFatherNewStage.Add(Ac_lPassedFatherStage[iPage]);
            }
            //if son all passed
            else if (passCount == Fathers.Length)
            {
                Ac_lPassedFatherClearStage.Add(Ac_lPassedFatherStage[iPage]);
            }

        }
    }


    /// <summary>
    /// Builds the activity parent list. It differs from the normal build in three ways: closed
    /// parents still appear in all-open mode, stages not yet open get offset button names, and
    /// there is no TipStep.
    /// </summary>
    public void GetActivityStage1()
    {
        GetActivityOpenStage();
        if (stageMgr == 1)
        {
            GridObj = stage1.transform.FindChild("Grid").gameObject;
            GridUI = GridObj.GetComponent<UIGrid>();
            StartCoroutine(ResetPosition(stage2));
            stageMgr = 2;
        }
        else
        {
            GridObj = stage2.transform.FindChild("Grid").gameObject;
            GridUI = GridObj.GetComponent<UIGrid>();
            StartCoroutine(ResetPosition(stage1));
            stageMgr = 1;
        }

        if (stageList.Count != 0)
        {
            for (int iMax = stageList.Count, i = 0; i < iMax; ++i)
            {
                SetStageObj(stageList[i]);
                GridUI.repositionNow = true;
            }
            stageList.Clear();
        }
        activityStageList = GetActivityStageList();


        bool bFirstPage = true;
        int CellHigh = 0, CellWidth = 0;
        foreach (PersonStageData StageData in activityStageList)
        {
            // An empty time text hides the parent unless 0 is in the passed list, in which case it
            // is shown with empty remaining text.
            if (StageData.IsOpen == string.Empty)//close cannot play
            {
                if (!lAc_PassedStage.Contains(0))
                {
                    continue;
                }
            }

            GameObject stage = GetStageObj(1);
            if (bFirstPage)// only once to down grid
            {
                CellHigh = (int)stage.transform.FindChild("SlicedSprite_Common_Main_Menubg01").transform.localScale.y;
                CellWidth = (int)stage.transform.FindChild("SlicedSprite_Common_Main_Menubg01").transform.localScale.x;
                bFirstPage = false;
                GridUI.maxPerLine = 1;
                GridUI.cellWidth = CellWidth;
                GridUI.transform.localPosition = new Vector3(0, (stageHigh / 2) - ((CellHigh + 6) / 2), 0);
            }

            StageBtn script = stage.GetComponent<StageBtn>();
            script.enableTxt = true;
            // Text with the countdown prefix marks a stage that has not opened yet. Its text is
            // disabled unless all-open mode is on, and its name becomes StageNumber + 90000000;
            // for example, 12 becomes "90000012". Name lookups by plain stage ID therefore skip
            // these buttons.
            if (StageData.IsOpen.IndexOf("倒數") != -1)//in coming
            {
                if (!lAc_PassedStage.Contains(0))
                {
                    script.enableTxt = false;
                }
                stage.name = (StageData.StageNumber+90000000).ToString();
            }
            else
            {
                stage.name = (StageData.StageNumber).ToString();
            }
            // Same state mapping as the normal parent list: new 0, cleared 1, otherwise 2, and
            // (false, 2) with text disabled for locked parents outside all-open mode.
            if (Ac_lPassedFatherStage.Contains(StageData.StageNumber))
            {
                if (Ac_lPassedFatherNewStage.Contains(StageData.StageNumber))
                {
                    script.SetStateStr(true, 0);
                }
                else if (Ac_lPassedFatherClearStage.Contains(StageData.StageNumber))
                {
                    script.SetStateStr(true, 1);
                }
                else
                {
                    script.SetStateStr(true, 2);
                }
            }
            else
            {
                if (!lAc_PassedStage.Contains(0))
                {
                    script.enableTxt = false;
                }
                script.SetStateStr(false, 2);
            }

            script.SetType(1);
            script.SetNumberID(StageData.StageNumber);
            script.SetNameStr(StageData.Statement);
            script.SetNameStr1(StageData.Statement1);
            script.SetRemainingStr(StageData.IsOpen);
            script.SetGift(StageData.Stage_Award);
            if(ActiveStageBonus != null&&ActiveStageBonus.ContainsKey(StageData.StageNumber))
            {
                SetStageBonuse(script, ActiveStageBonus[StageData.StageNumber]);
            }
            if (StageData.MainImg != string.Empty)
            {
                script.SetMainImg(StageData.MainImg);
            }

            stageList.Add(stage);

            stage.transform.parent = GridObj.transform;
            stage.transform.localScale = new Vector3(1, 1, 1);
            stage.transform.localPosition = new Vector3(0, 0, -10);
            stage.SetActive(true);
            GridUI.repositionNow = true;
            GameObject.DestroyImmediate(stage.GetComponent<UIPanel>());
           
        }
        // Restores the saved activity scroll position (type 1). The loading UI is closed here with
        // no level check.
        StartCoroutine("SetScrollBarPos",1);
            ScrollBar.barSize = 0f;
            Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
    }
    /// <summary>
    /// Caches activity parent rows the same way as GetNormalStageList, but SonStageList stays null
    /// for these rows.
    /// </summary>
    List<PersonStageData> GetActivityStageList()
    {
        List<PersonStageData> StageList = new List<PersonStageData>();

        if (activityStageList.Count == 0)
        {
            List<int> rowKeys = new List<int>(ActivityTable.GetRowKeys());
            foreach (int StageNumber in rowKeys)
            {
                PersonStageData tempData = new PersonStageData();
                tempData.StageNumber = StageNumber;
                tempData.IsOpen = IsOpen(StageNumber, false);

                tempData.Statement = ActivityTable.ReadField_AsString("Activity_Stage_Frist_Type", StageNumber);
                tempData.Statement1 = ActivityTable.ReadField_AsString("Activity_Stage_Note", StageNumber);
                tempData.MainImg = ActivityTable.ReadField_AsString("Stage_Icon", StageNumber);
                tempData.Stage_Award = ActivityTable.ReadField_AsString("Stage_Award", StageNumber);
                StageList.Add(tempData);

            }
        }
        else
        {
            foreach (PersonStageData p in activityStageList)
            {
                p.IsOpen = IsOpen(p.StageNumber, false);
            }
            StageList = activityStageList;
        }
        return StageList;
    }
    /// <summary>
    /// Returns false for every ID until the activity passed list has been fetched.
    /// </summary>
    public bool ActivityStagePassed(int StageID)
    {
        bool isPassed = false;
        if (lAc_PassedStage.Contains(StageID))
        {
            isPassed = true;
        }
       
        return isPassed;
    }
    /// <summary>
    /// Records the parent in both fields. Without a passed list it fetches one first through its
    /// own callback, which sets Ac_PassedStageFlag, and Update then builds the son list of
    /// iActiveStagenumber. No bonus request is made on this path.
    /// </summary>
    public void GetActivity_UnderlyingStage(int StageNumber)
    {
        iActiveStagenumber = StageNumber;
        iPageStageID = StageNumber;
        if (lAc_PassedStage.Count != 0)
        {
            GetActivity_UnderlyingStage1(StageNumber);
        }
        else
        {
            WebServices.Instance.mGameService.readFinishActivitySceneCompletedEX +=
            new GameService.CompleteCallback(GetActivityStage_CallBack);
            WebServices.Instance.mGameService.readFinishActivitySceneAsyncEX(
            WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
        }
    }

    static void GetActivityStage_CallBack(int errCode, object result, object userObject)
    {
        m_instance._GetActivityStage_CallBack(errCode, result, userObject);
    }

    /// <summary>
    /// Both activity callbacks subscribe to readFinishActivitySceneCompletedEX, and this one
    /// unsubscribes only itself. On error there is no build. IDs must fit Int16.
    /// </summary>
    public void _GetActivityStage_CallBack(int errCode, object result, object userObject)
    {
        WebServices.Instance.mGameService.readFinishActivitySceneCompletedEX -=
            new GameService.CompleteCallback(GetActivityStage_CallBack);
        if (errCode != 0)
        {
            Singleton<DebugLogger>.instance().WriteLog("BattleStageMgr", LogPriority.CRITICAL,
                                                        "_GetActivityStage_CallBack errorCode = " + errCode);

            return;
        }
        if (errCode == 0)
        {
            string resultStr = (string)result;
            resultStr = resultStr.Trim();
            if (resultStr != string.Empty)
            {
                List<object> root = Json.Deserialize(resultStr) as List<object>;
                foreach (object p in root)
                {
                    lAc_PassedStage.Add((int)System.Convert.ToInt16(p));
                }
            }
        }

        Ac_PassedStageFlag=true;
    }

    /// <summary>
    /// Builds the son list for one activity parent. Every son of the parent gets a button, with no
    /// parent-unlock check.
    /// </summary>
    public void GetActivity_UnderlyingStage1(int StageNumber)
    {
        if (stageMgr == 1)
        {
            GridObj = stage1.transform.FindChild("Grid").gameObject;
            GridUI = GridObj.GetComponent<UIGrid>();
            StartCoroutine(ResetPosition(stage2));
            stageMgr = 2;
        }
        else
        {
            GridObj = stage2.transform.FindChild("Grid").gameObject;
            GridUI = GridObj.GetComponent<UIGrid>();
            StartCoroutine(ResetPosition(stage1));
            stageMgr = 1;
        }

        if (stageList.Count != 0)
        {
            for (int iMax = stageList.Count, i = 0; i < iMax; ++i)
            {
                SetStageObj(stageList[i]);
                GridUI.repositionNow = true;
            }
            stageList.Clear();
        }
        activitySonStageList = GetActivitySonStageList(StageNumber);
        List<int> Ask4AvatarList = new List<int>();
        bool bFirstPage = true;
        int CellHigh = 0, CellWidth = 0;
        foreach (SonStageData StageData in activitySonStageList)
        {
            GameObject stage = GetStageObj(3);
            Ask4AvatarList.Add(StageData.StageNumber);

            if (bFirstPage)// only once to down grid
            {
                CellHigh = (int)stage.transform.FindChild("SlicedSprite_Common_Main_Menubg01").transform.localScale.y;
                CellWidth = (int)stage.transform.FindChild("SlicedSprite_Common_Main_Menubg01").transform.localScale.x;
                bFirstPage = false;
                GridUI.maxPerLine = 1;
                GridUI.cellWidth = CellWidth + 6;
                GridUI.transform.localPosition = new Vector3(0, (stageHigh / 2) - ((CellHigh + 6) / 2), 0);
            }
            stage.name = StageData.StageNumber.ToString();
            SonStageBtn script = stage.GetComponent<SonStageBtn>();
            script.enableTxt = true;
            // Outside all-open mode, text is disabled when the previous stage exists and is not
            // passed, or when this son is passed and "Stage_Ko" is non-zero. The state then
            // follows: passed gives (true, 1), an enabled unpassed son gives (true, 0), and the
            // rest get (false, 2). In all-open mode every unpassed son is (true, 0).
            int OpenPrv = ActivityTableSon.ReadField_AsInt("Activity_Stage_Brother", StageData.StageNumber);
            if (!lAc_PassedStage.Contains(0))
            {
                if (OpenPrv != 0 && !lAc_PassedStage.Contains(OpenPrv))
                {
                    script.enableTxt = false;
                }
                if (lAc_PassedStage.Contains(StageData.StageNumber))
                {
                    if (ActivityTableSon.ReadField_AsInt("Stage_Ko", StageData.StageNumber) != 0)
                    {
                        script.enableTxt = false;
                    }
                }
            }
            
            if (lAc_PassedStage.Contains(StageData.StageNumber))
            {
                script.SetStateStr(true, 1);
            }
            else
            {
                if (script.enableTxt)
                {
                    script.SetStateStr(true, 0);
                }
                else
                {
                    script.SetStateStr(false, 2);
                    
                }
            }
            script.SetType(1);
            script.SetNumberID(StageData.StageNumber);
            script.SetNameStr(StageData.Statement);
            script.SetNameStr1(StageData.Statement1);
            script.SetEnergy(StageData.Energy);
            script.SetMoney(StageData.Money);
            script.SetEnemyNumb(StageData.EnemyNumber);           
            script.SetScene(StageData.Sence);
            stageList.Add(stage);

            stage.transform.parent = GridObj.transform;
            stage.transform.localScale = new Vector3(1, 1, 1);
            stage.transform.localPosition = new Vector3(0, 0, -10);
            stage.SetActive(true);
            GridUI.repositionNow = true;
            if (StageData.MainImg != string.Empty)
            {
                script.SetMainImg(StageData.MainImg);
            }
            GameObject.DestroyImmediate(stage.GetComponent<UIPanel>());
        }
        // After the flip, a stageMgr of 1 means stage2 was just filled, so this branch sets
        // repositionClipping on stage1.
        if (stageMgr == 1)
        {
            stage1.GetComponent<UIDraggablePanel>().repositionClipping = true;
        }
        else
        {
            stage2.GetComponent<UIDraggablePanel>().repositionClipping = true;
        }

        ScrollBar.scrollValue = 0f;
        ScrollBar.barSize = 0f;
        Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
        Singleton<FriendDataMgr>.instance().GetSpaceDataFromServer(Ask4AvatarList);
    }

    /// <summary>
    /// Caches all activity son rows on the first call, then filters by parent and by a non-zero
    /// "Stage_List", as GetNormalSonStageList does.
    /// </summary>
    List<SonStageData> GetActivitySonStageList(int StageNumber)
    {
        List<SonStageData> StageList = new List<SonStageData>();

        if (activityAllSonStageList.Count == 0)
        {
            List<int> rowKeys = new List<int>(ActivityTableSon.GetRowKeys());
            foreach (int SonNumber in rowKeys)
            {
                SonStageData tempData = new SonStageData();
                tempData.StageNumber = SonNumber;
                tempData.PersonNumber = ActivityTableSon.ReadField_AsInt("Activity_Stage_Frist_No", SonNumber);
                tempData.Statement = ActivityTableSon.ReadField_AsString("Activity_Stage_Name", SonNumber);
                tempData.Statement1 = ActivityTableSon.ReadField_AsString("Activity_Stage_SonNote", SonNumber);
                tempData.Energy = ActivityTableSon.ReadField_AsInt("Activity_Stage_Energy", SonNumber);
                tempData.Money = ActivityTableSon.ReadField_AsInt("Stage_Need_Money", SonNumber);
                tempData.Sence = ActivityTableSon.ReadField_AsString("Activity_Stage_Sence", SonNumber);
                tempData.Exp = ActivityTableSon.ReadField_AsInt("Activity_Stage_Exp", SonNumber);
                tempData.EnemyNumber = ActivityTableSon.ReadField_AsInt("Activity_Stage_Many", SonNumber);
                tempData.MainImg = ActivityTableSon.ReadField_AsString("Stage_Icon", SonNumber);
                tempData.Stage_Award = ActivityTableSon.ReadField_AsString("Stage_Award", SonNumber);
                activityAllSonStageList.Add(tempData);
            }
        }
        foreach (SonStageData child in activityAllSonStageList)
        {
            if (child.PersonNumber == StageNumber)
            {
                int LifeTime = ActivityTableSon.ReadField_AsInt("Stage_List", child.StageNumber);
                if (LifeTime == 0)
                {
                    continue;
                }
                StageList.Add(child);
            }
        }
        return StageList;
    }
    #endregion

    /// <summary>
    /// Runs half a second after a panel swap. It moves the panel that was not filled back to the
    /// starting position and sets its clip range to 840 x 600 centred on the origin.
    /// </summary>
    IEnumerator ResetPosition(GameObject obj)
    {
        yield return new WaitForSeconds(0.5f);
        
        obj.transform.localPosition = firstPosition;
        obj.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, 840, 600);
    }


    /// <summary>
    /// Chooses where to return after a scene, based on ProcessingInfo. Type -1, or Type 0 with
    /// SceneID 1, clicks the main button. The "pkScene" scene clicks PKRebackBtn. Type 0 sets
    /// iPageStageID to the scene's normal parent, with BackType 1. Type 1 looks up the activity
    /// parent. If that parent's time text is empty and all-open is off, it sets BackType 2 and
    /// shows the title label. Otherwise it sets iPageStageID, with BackType 3.
    /// </summary>
    public void BackToStageUI()
    {
        int Type = ProcessingInfo.instance.Type;
        int SceneMark = ProcessingInfo.instance.SceneID;
        if (Type == -1 || (Type == 0 && SceneMark == 1))//train
        {
            MainBtn.SendMessage("OnClick");
        }
        else if (ProcessingInfo.instance.SceneName == "pkScene")
        {
            PKRebackBtn.SendMessage("OnClick");
        }
        else if (Type == 0)//battle
        {

            iPageStageID = StageTableSon.ReadField_AsInt("Normal_Stage_Frist_No", ProcessingInfo.instance.SceneID);
            MainBtn.GetComponent<LevelBtn>().BackType = 1;
            MainBtn.SendMessage("OnClick");
        }
        else if (Type == 1)
        {
            int FatherID = ActivityTableSon.ReadField_AsInt("Activity_Stage_Frist_No", ProcessingInfo.instance.SceneID);
            string nowTime = IsOpen(FatherID, false);
            // IsOpen is evaluated again here, so an activity parent that closed during the battle
            // sends the player to the page with BackType 2 rather than back to its son list.
            if (nowTime == string.Empty && !ProcessingInfo.instance.IsAllOpen)
            {
                MainBtn.GetComponent<LevelBtn>().BackType = 2;
                titleLabel.SetActive(true);
                MainBtn.SendMessage("OnClick");
                return;
            }
            iPageStageID = FatherID;

            MainBtn.GetComponent<LevelBtn>().BackType = 3;
            MainBtn.SendMessage("OnClick");
        }
    }


    public void TitleLableSetActive(bool isActive)
    {
        titleLabel.SetActive(isActive);
    }

    /// <summary>
    /// SetBackType and SetBattleUIPage do the same thing: they set BackType on the main button's
    /// LevelBtn.
    /// </summary>
    public void SetBackType(int _Type)
    {
        MainBtn.GetComponent<LevelBtn>().BackType = _Type;
    }

    public void SetBattleUIPage(int type)
    {
        MainBtn.GetComponent<LevelBtn>().BackType = type;

    }

    /// <summary>
    /// Plays the selection sound only when music is on. The clip arrives through the DownLoadMusic
    /// callback.
    /// </summary>
    public void PlayerSound()
    {
        if (MusicMgr.instance.MusicIsOn())
        {
            MusicMgr.instance.DownLoadMusic(
                    "PW_UI_Choose.mp3",
                    new MusicCallBack(DownLoadMusic),
                    null,
                    false);
        }
    }

    /// <summary>
    /// On the first call the GameObject has no AudioSource, so one is added and the clip is played
    /// through NGUITools.PlaySound. Later calls play the clip on the added AudioSource.
    /// </summary>
    void DownLoadMusic(object MusicObj, object UserData)
    {
        AudioSource audioSource = this.gameObject.GetComponent<AudioSource>();
        AudioClip audioClip = MusicObj as AudioClip;
        if (audioSource == null)
        {
            audioSource = this.gameObject.AddComponent<AudioSource>();
            audioSource.loop = false;
            audioSource.playOnAwake = false;
            NGUITools.PlaySound(audioClip, 1.0f, 1.0f);
        }
        else
        {
            audioSource.clip = audioClip;
            audioSource.Play();
        }
    }


    /// <summary>
    /// Maps a DayOfWeek name to the following day, wrapping Sunday to Monday. Any other text
    /// returns an empty string, which no weekly entry matches.
    /// </summary>
    string GetTomorrow(string weekname)
    {
        string re = string.Empty;
        switch(weekname)
        {
            case "Monday":
                re = "Tuesday";
                break;
            case "Tuesday":
                re = "Wednesday";
                break;
            case "Wednesday":
                re = "Thursday";
                break;
            case "Thursday":
                re = "Friday";
                break;
            case "Friday":
                re = "Saturday";
                break;
            case "Saturday":
                re = "Sunday";
                break;
            case "Sunday":
                re = "Monday";
                break;
        }
        return re;
    }


    /// <summary>
    /// Pools of inactive buttons, one queue per GetStageObj type: 0 normal parent, 1 activity
    /// parent, 2 normal son, 3 activity son.
    /// </summary>
    Queue<GameObject> NormalStage = new Queue<GameObject>();
    Queue<GameObject> ActivityStage = new Queue<GameObject>();
    Queue<GameObject> NormalSon = new Queue<GameObject>();
    Queue<GameObject> ActivitySon = new Queue<GameObject>();

    /// <summary>
    /// Holds the type of the most recent GetStageObj request.
    /// </summary>
    int stageType;

    /// <summary>
    /// Takes a button from the pool for its type, or clones the matching prefab when that pool is
    /// empty. Builders call it after the panel flip.
    /// </summary>
    GameObject GetStageObj(int Type)
    {
        stageType = Type;

        GameObject Dress = null;
        switch (Type)
        {
            case 0:
                if (NormalStage.Count > 0)
                {
                    Dress =NormalStage.Dequeue();
                }
                else
                {
                    Dress = GameObject.Instantiate(normalStageObj) as GameObject;
                }
                break;
            case 1:
                if (ActivityStage.Count > 0)
                {
                    Dress = ActivityStage.Dequeue();
                }
                else
                {
                    Dress = GameObject.Instantiate(activityStageObj) as GameObject;
                }
                break;
            case 2:
                if (NormalSon.Count > 0)
                {
                    Dress = NormalSon.Dequeue();
                }
                else
                {
                    Dress = GameObject.Instantiate(normalSonStageObj) as GameObject;
                }
                break;
            case 3:
                if (ActivitySon.Count > 0)
                {
                    Dress = ActivitySon.Dequeue();
                }
                else
                {
                    Dress = GameObject.Instantiate(activitySonStageObj) as GameObject;
                }
                break;
        }

        //can let one go to no matter 1 or 2
        if (stageMgr == 1)
        {
            Dress.GetComponent<UIDragPanelContents>().draggablePanel = stage2.GetComponent<UIDraggablePanel>();
        }
        else
        {
            Dress.GetComponent<UIDragPanelContents>().draggablePanel = stage1.GetComponent<UIDraggablePanel>();
        }
        if (Dress != null)
        {
            Dress.SetActive(true);
        }
        return Dress;
    }

    /// <summary>
    /// Unparents and deactivates a button, then queues it by its component. A StageBtn of type 1
    /// goes to the activity parent pool, other StageBtns to the normal one. A SonStageBtn of type 0
    /// or 1 goes to the normal or the activity son pool. An object with neither component is
    /// destroyed.
    /// </summary>
    void SetStageObj(GameObject StageObj)
    {
        StageObj.transform.parent = null;
        StageObj.SetActive(false);
        int Type = 0;

        StageBtn temp = StageObj.GetComponent<StageBtn>();
        if (temp != null)
        {
            if (temp.GetStageType() == 1)//activity
            {
                Type = 1;
                
            }
        }
        else
        {
            SonStageBtn temp1 = StageObj.GetComponent<SonStageBtn>();
            if (temp1 != null)
            {
                if (temp1.GetStageType() == 0)
                {
                    Type = 2;
                }
                else if (temp1.GetStageType() == 1)
                {
                    Type = 3;
                }
            }
            else
            {
                GameObject.Destroy(StageObj);  
            }
        }
        switch (Type)
        {
            case 0:
                NormalStage.Enqueue(StageObj);
                break;
            case 1:
                ActivityStage.Enqueue(StageObj);
                break;
            case 2:
                NormalSon.Enqueue(StageObj);
                break;
            case 3:
                ActivitySon.Enqueue(StageObj);
                break;

        }
    }

    float NormalScrollBarPos;
    float ActivityScrollBarPos;

    /// <summary>
    /// Type 0 saves the scroll value for the normal parent list, and any other value saves it for
    /// the activity list. The values are read back by SetScrollBarPos.
    /// </summary>
    public void RemeberScrollBarPos(int Type)
    {
        if (Type == 0)
        {
            NormalScrollBarPos = ScrollBar.scrollValue;
        }
        else
        {
            ActivityScrollBarPos = ScrollBar.scrollValue;
        }
    }

    /// <summary>
    /// Waits 0.01 s and then applies the saved value, so the scroll value is set after the build's
    /// own barSize reset in the same frame.
    /// </summary>
    IEnumerator SetScrollBarPos(int Type)
    {
        yield return new WaitForSeconds(0.01f);
        if (Type == 0)
        {
            ScrollBar.scrollValue = NormalScrollBarPos;
        }
        else
        {
            ScrollBar.scrollValue = ActivityScrollBarPos;
        }

    }
}
