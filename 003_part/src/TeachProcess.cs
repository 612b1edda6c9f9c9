/*
 * Runs a step-by-step tutorial overlay on top of other UI screens. Awake fills a table of steps,
 * each naming the scene objects to highlight along with pointer pose, tip text and delay.
 * updateTip shows one step: it clones the named objects into this overlay, strips each clone's
 * root down to its collider, transform and sliced sprite, pushes it forward in z, and links a
 * Button_SelfDestroy to the original's collider. Update keeps the clones over their originals and
 * redraws the step when an original disappears. A jump event replays clicks on earlier steps to
 * rebuild the screen state, then shows the target step; Step, Force and the two object lists are
 * shared by all of these.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeachProcess : MonoBehaviour {


    GameObject Pointer;
    GameObject Black;
    GameObject BgFrame;
    UILabel Text;
    /// <summary>
    /// Index into UIDataList of the step now shown; updateTip, Delay and the jump coroutine all
    /// read or write it.
    /// </summary>
    public int Step = 0;
    /// <summary>
    /// Clones now drawn in the overlay; entry i mirrors OrgObjectList[i], and Update relies on that
    /// pairing when it syncs positions.
    /// </summary>
    List<GameObject> ShowObjectList;
    List<GameObject> OrgObjectList;
    /// <summary>
    /// Added to each clone's local z after the clone is placed at its original's world position, so
    /// the clone sits at a different depth from the original.
    /// </summary>
    int OffSet = -900;
    List<UIData> UIDataList;

    public int StepNum = 0;

    /// <summary>
    /// Set once a clone is built; Update clears it when it finds a destroyed clone.
    /// </summary>
    public bool PositionUpdate = false;
    /// <summary>
    /// True while the jump coroutine replays earlier steps. updateTip and Update do nothing
    /// meanwhile, so clicks sent during the replay cannot redraw or advance the tutorial.
    /// </summary>
    private bool Force = false;

    public GameObject Msg;
    public GameObject GM_Msg;
    public GameObject Sys_Msg;

    void OnDestroy()
    {
        for (int i = 0; i < ShowObjectList.Count; i++)
        {
            ShowObjectList[i] = null;
        }
        for (int i = 0; i < OrgObjectList.Count; i++)
        {
            OrgObjectList[i] = null;
        }

        Msg = null;
        GM_Msg = null;
        Sys_Msg = null;
    }

	void OnDisable()
	{
		// Disabling ends the tutorial: the object is destroyed and the state is set to -2, which
		// OnEnable, ReceiveChoice and updateTip treat as finished.
		Object.DestroyImmediate (this.gameObject);

		Singleton<PlayerInfo>.instance ().NewPlayerState = -2;
		BattleStageMgr.m_instance.SetBackType (0);
	}



	void OnEnable()
	{
        UnityEngine.Debug.Log("TeachProcess OnEnable" + Singleton<PlayerInfo>.instance().NewPlayerState.ToString());
		// A state of -2 marks the tutorial as done, so a re-enabled overlay removes itself.
		if (Singleton<PlayerInfo>.instance().NewPlayerState == -2)
            Object.DestroyImmediate(this.gameObject);

		BattleStageMgr.m_instance.SetBackType (0);
	}
  void Awake()
    {
        Pointer = base.transform.FindChild("Pointer").gameObject;
        Black = base.transform.FindChild("Black").gameObject;
        BgFrame = base.transform.FindChild("BgFrame").gameObject;
        Text = base.transform.FindChild("TipText").gameObject.GetComponent<UILabel>();

        List<string> StrArray = new List<string>();
        ShowObjectList = new List<GameObject>();
        OrgObjectList = new List<GameObject>();
        // Entries are added in order, and each entry's list index is the step number used
        // everywhere else. For example, the three-slot step is 2, the step with no names and empty
        // text is 16, and the last, text-only step is 37, for 38 steps in all. Inserting or
        // removing an entry shifts every hard-coded step number in ToSetpEvent and updateTip.
        UIDataList = new List<UIData>();

        //夥伴
        List<string> Pet_01 = new List<string>();
        Pet_01.Add("ImageButton_Main_Rightmenu03");
        UIData PetTeam = new UIData(0, 380, 80, -500, 312, 270, 180, 62,-115,-520 + 200, "現在開始[FFFF00]戰隊編輯教學[-]\n請點擊[FFFF00]夥伴按鈕[-]", Pet_01);
        UIDataList.Add(PetTeam);

        //戰隊編輯
        List<string> Pet_02 = new List<string>();
		Pet_02.Add("PetMain01");
        UIData PetEdit = new UIData(0, -270, 60, -500, 318, 90, 180, -50, -100, -520 + 200, "請點擊[FFFF00]戰隊編輯[-]", Pet_02);
        UIDataList.Add(PetEdit);

        //菜單夥伴
        List<string> Pet_03 = new List<string>();
        // With several names, updateTip clones all of them, while the replay clicks only the first
        // one it finds.
        Pet_03.Add("Partner_Main0_0");
        Pet_03.Add("Partner_Main1_0");
        Pet_03.Add("Partner_Main2_0");
        UIData PetItem = new UIData(0, -30-15, 35, -500, 0, 90, 0, -50, 229, -410, "點擊任一[FFFF00]夥伴欄位[-]開始組隊", Pet_03);
        UIDataList.Add(PetItem);
       

        //訊息窗口
        List<string> Pet_04 = new List<string>();
        Pet_04.Add("2_Pet");
        UIData PetMsg01 = new UIData(0, -30, 30, -500, 36, 90,180, 0, -190, -460, "將[FFFF00]第一位夥伴[-]加入隊伍", Pet_04);
        UIDataList.Add(PetMsg01);

        List<string> Pet_05 = new List<string>();
		Pet_05.Add("3_Pet");
        UIData PetMsg02 = new UIData(0, -340, -80, -500, 308, 85, 175, -100, -250, -460, "將[FFFF00]第二位夥伴[-]加入隊伍", Pet_05);
        UIDataList.Add(PetMsg02);
       
        //儲存鈕位置
        List<string> Pet_06 = new List<string>();
        Pet_06.Add("Button_Save_Team");
        UIData PetSaveBtn = new UIData(0, 200, 215, -500, 45, 90, 180, 15, 35, -520 + 200, "點擊[FFFF00]儲存鈕[-]進行戰隊儲存", Pet_06);
        UIDataList.Add(PetSaveBtn);

        //關卡
        List<string> Pet_07 = new List<string>();
        Pet_07.Add("ImageButton_Main_Rightmenu01");
        UIData PetMainB = new UIData(0, 365, 210, -500, 312, 270, 180, 62, 50, -320, "請點擊[FFFF00]關卡按鈕[-]", Pet_07);
        UIDataList.Add(PetMainB);

        //2號關卡位置
        List<string> Pet_08 = new List<string>();
		Pet_08.Add("2");
        UIData PetMsg03 = new UIData(0, -220, 80, -500, 30, 270, 180, -150, -110, -590 + 220, "點擊[FFFF00]第一個主關卡[-]", Pet_08);
        UIDataList.Add(PetMsg03);

        //1-1關卡位置
        List<string> Pet_09 = new List<string>();
		Pet_09.Add("20");
        UIData PetMsg04 = new UIData(0, -176, 86, -500, 30, 270, 180, -90, -125, -590 + 220, "點擊[FFFF00]第一個子關卡[-]\n準備進行關卡挑戰", Pet_09);
        UIDataList.Add(PetMsg04);

        //選擇出征夥伴
		List<string> Pet_10 = new List<string>();
		Pet_10.Add("Child_SelectFriend0");
        UIData PetMsg05 = new UIData(0, -310, 86, -500, 30, 270, 180, -150, -110, -440, "選擇[FFFF00]冒險者的夥伴[-]", Pet_10);
        UIDataList.Add(PetMsg05);

        //人選開始UI
        List<string> Pet_13 = new List<string>();
        Pet_13.Add("Partner_MsgMainbg02_Tip");
        UIData PetMsg06 = new UIData(0, 100, -128, -700, 325, 90, 0, 25, 0, -520+200, "確認[FFFF00]出戰[-]", Pet_13);
        UIDataList.Add(PetMsg06);

        //遊戲開始
        List<string> Pet_11 = new List<string>();
        Pet_11.Add("Button_Game_Start");
        UIData PetMsg07 = new UIData(0, 185, -275, -500, 36, 270, 0, 90, -125, -520 + 200, "點擊[FFFF00]確認[-]進入關卡", Pet_11);
        UIDataList.Add(PetMsg07);

        //寵物魔爐教學
        List<string> Pet_12 = new List<string>();
        Pet_12.Add("ImageButton_Main_Rightmenu07");
        UIData PetMsg08 = new UIData(0, 415 - 40, -50, -500, 51, 268, 0, -18, 75, -520 + 200, "獲得[FFFF00]夥伴魔爐靈石[-]!!\n接著來[FFFF00]免費進行魔爐啟動[-]\n請點擊[FFFF00]商城按鈕[-]", Pet_12);
        UIDataList.Add(PetMsg08);
 
        List<string> Pet_15 = new List<string>();
		Pet_15.Add("Shop_Main_Petegg");  
        UIData PetMsg09 = new UIData(0, -65, -30, -500, 50, 91, 180, -150, -200, -520 + 200, "請點擊[FFFF00]夥伴魔爐[-]", Pet_15);
        UIDataList.Add(PetMsg09);
  
        List<string> Pet_16 = new List<string>();
        Pet_16.Add("Button_PetEgg_1");
        UIData PetMsg10 = new UIData(0, -245, -260, -500, 315, 270, 0, 71, -103, -520 + 200, "請點擊[FFFF00]啟動夥伴魔爐[-]", Pet_16);
        UIDataList.Add(PetMsg10);
  
        List<string> Pet_17 = new List<string>();
		Pet_17.Add("Button_Main_Buttonyes_");
        UIData PetMsg11 = new UIData(0, 50, -160, -500, 45, 270, 0, -270, -170, -520 + 200, "請點擊【確認】鍵", Pet_17);
        UIDataList.Add(PetMsg11);
  
        // Step 16 has no target names and empty text, so the replay loop passes over it and
        // updateTip hides the tip frame for it.
        UIData PetMsg14 = new UIData(2.5f, 0, 0, -500, 0, 0, 0, 0, 0, 0, string.Empty, null);
        UIDataList.Add(PetMsg14);
 
        List<string> Pet_18 = new List<string>();
        Pet_18.Add("ImageButton_Main_Rightmenu03");
        UIData PetMsg15 = new UIData(0, 380, 80, -500, 312, 270, 180, 62, -115, -520 + 200, "接下來把[FFFF00]新夥伴加入隊伍[-]吧！\n請點擊[FFFF00]夥伴按鈕[-]", Pet_18);
        UIDataList.Add(PetMsg15);
   
        List<string> Pet_19 = new List<string>();
		Pet_19.Add("PetMain01");
        UIData PetMsg16 = new UIData(0, -100, 50, -500, 318, 90, 180, -50, -110, -520 + 200, "請點擊[FFFF00]戰隊編輯[-]", Pet_19);
        UIDataList.Add(PetMsg16);
  
        List<string> Pet_20 = new List<string>();
        Pet_20.Add("Partner_Main0_0");
        Pet_20.Add("Partner_Main1_0");
        Pet_20.Add("Partner_Main2_0");
        UIData PetMsg17 = new UIData(0, -30-5, 35, -500, 0, 90, 0, -50+22, 230, -410, "點擊任一[FFFF00]夥伴欄位[-]開始組隊", Pet_20);
        UIDataList.Add(PetMsg17);
     
        List<string> Pet_21 = new List<string>();
		Pet_21.Add("2_Pet");
        UIData PetMsg18 = new UIData(0, -60, 50, -500, 45, 90, 180, -110, -200, -460, "因夥伴[FFFF00]最多三名[-]\n所以點擊[FFFF00]已出戰的夥伴[-]\n來完成[FFFF00]踢除[-]動作", Pet_21);
        UIDataList.Add(PetMsg18);
   
        List<string> Pet_22 = new List<string>();
		Pet_22.Add("4_Pet");
        UIData PetMsg19 = new UIData(0, -60, -80, -500, 315, 275, 195, -50, -250, -460, "將剛獲得的[FFFF00]新夥伴加入隊伍[-]", Pet_22);
        UIDataList.Add(PetMsg19);

        List<string> Pet_23 = new List<string>();
		Pet_23.Add("Button_Save_Team");
        UIData PetMsg20 = new UIData(0, 200, 215, -500, 45, 90, 180, 15, 35, -520 + 200, "點擊[FFFF00]儲存鈕[-]進行戰隊儲存", Pet_23);
        UIDataList.Add(PetMsg20);

        //裝備
        List<string> Pet_26 = new List<string>();
        Pet_26.Add("EquipInfo_Unit0_0");
        UIData PetMsg25 = new UIData(0, 80, -90, -500, 315, 90, 0, -40, 50, -460, "接下來進行[FFFF00]夥伴裝備[-]教學\n先點擊裝備欄位開始裝備", Pet_26);
        UIDataList.Add(PetMsg25);

        List<string> Pet_27 = new List<string>();
		Pet_27.Add("TipSetp11");
        UIData PetMsg26 = new UIData(0, -381, 71, -660, 316, 90, 180, -100, -108, -610, "[FFFF00]點擊裝備道具[-]\n即可完成裝備動作", Pet_27);
        UIDataList.Add(PetMsg26);

        List<string> Pet_28 = new List<string>();
		Pet_28.Add("Button_Equip_Finish");
        UIData PetMsg27 = new UIData(0, -305, 220, -800, 313, 90, 180, -195,  30, -520 + 200, "點擊[FFFF00]返回[-]\n將會自動儲存裝備", Pet_28);
        UIDataList.Add(PetMsg27);


        List<string> Pet_14 = new List<string>();
        Pet_14.Add("ImageButton_Main_Rightmenu01");
        UIData PetMainC = new UIData(0, 365, 210, -500, 312, 270, 180, 62, 15, -520 + 200, "請點擊[FFFF00]任務按鈕[-]", Pet_14);
        UIDataList.Add(PetMainC);

        //2號關卡位置
        List<string> Pet_29 = new List<string>();
		Pet_29.Add("2");
        UIData PetStage01 = new UIData(0, -210, 92, -500, 45, 270, 180, -120, -60, -590 + 210, "點擊[FFFF00]第一個主關卡[-]", Pet_29);
        UIDataList.Add(PetStage01);

        //1-2關卡位置
        List<string> Pet_30 = new List<string>();
		Pet_30.Add("21");
        UIData PetStage02 = new UIData(0, -175, -25, -500, 45, 270, 180, -80, -210, -380, "點擊[FFFF00]第二個子關卡[-]\n準備進行關卡挑戰", Pet_30);
        UIDataList.Add(PetStage02);

        //選擇出征夥伴
        List<string> Pet_31 = new List<string>();
		Pet_31.Add("Child_SelectFriend0");
        UIData PetStage03 = new UIData(0, -310, 86, -500, 45, 270, 180, -205, -70, -440, "選擇[FFFF00]冒險者夥伴[-]", Pet_31);
        UIDataList.Add(PetStage03);

        //人選開始UI
        List<string> Pet_32 = new List<string>();
        Pet_32.Add("Partner_MsgMainbg02_Tip");
        UIData PetStage04 = new UIData(0, 100 + 5, -128 -2, -720, 315, 90, 0, 25 - 15, -10, -520 + 200, "確認[FFFF00]出戰[-]", Pet_32);
        UIDataList.Add(PetStage04);

        //更改員位置
        List<string> Pet_33 = new List<string>();
        Pet_33.Add("Button_PositionPage");
        UIData PetStage05 = new UIData(0, 215, 135, -500, 45, 90, 180, 135, -40, -520 + 200, "點擊[FFFF00]出戰順序更換鈕[-]", Pet_33);
        UIDataList.Add(PetStage05);

        List<string> Pet_34 = new List<string>();
        Pet_34.Add("Button_OK");
        UIData PetStage06 = new UIData(0, 250, -250, -1000, 45, 270, 0, -170, -326, -520 + 200, "[FFFF00]拖曳[-]夥伴可更換戰隊前後順序\n確認後可點擊[FFFF00]確認[-]進入關卡", Pet_34);
        UIDataList.Add(PetStage06);


        //夥伴
        List<string> Pet_35 = new List<string>();
        Pet_35.Add("ImageButton_Main_Rightmenu03");
        UIData PetTeam3 = new UIData(0, 435, 60, -500, 312, 270, 180, -90, 55, -520 + 200, "[FFFF00]背包滿了[-]進不了戰場？\n可[FFFF00]強化夥伴[-]來減輕背包負擔\n請點擊[FFFF00]夥伴按鈕[-]", Pet_35);
        UIDataList.Add(PetTeam3);


        //強化按鈕
        List<string> Pet_36 = new List<string>();
		Pet_36.Add("PetMain04");
        UIData PetEdit9 = new UIData(0, 170, 20, -500, 0, 270, 180, 60, -210, -520 + 200, "請點擊[FFFF00]夥伴強化[-]", Pet_36);
        UIDataList.Add(PetEdit9);

        List<string> Pet_37 = new List<string>();
		Pet_37.Add("1_Pet");
        UIData PetEdit10 = new UIData(0, -60, 17, -500, 45, 270, 180, 15, -200, -520 + 200, "[FFFF00]選擇夥伴[-]", Pet_37);
        UIDataList.Add(PetEdit10);


        List<string> Pet_38 = new List<string>();
        Pet_38.Add("Partner_MsgMainbg02");
        UIData PetEdit11 = new UIData(0, -120, -60, -500, 90, 270, 0, -30,  120, -520 + 200, "請點擊[FFFF00]夥伴強化[-]\n開始進行強化", Pet_38);
        UIDataList.Add(PetEdit11);
   
        // Step 37 has no target names but does have text, so updateTip sends that text through the
        // system message event instead of the tip frame. Any step number of 38 or more ends the
        // tutorial.
        UIData PetEdit111 = new UIData(0, 1000, 1000, -500, 0, 0, 0, 0, 0, -520 + 200, "點擊強化介面的[FF0000]右下角「Ｏ」[-]\n就可以進行夥伴強化囉！\n各種夥伴都擁有加成素材喔\n", null);
        UIDataList.Add(PetEdit111);



        // In this class Event_Next_Step is registered only after a replay finishes, so plain step
        // advances arrive through it only once a jump has happened.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_To_Step, ToSetpEvent);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, ReceiveChoice);

	}

	/// <summary>
	/// When a system message choice comes back, move to one past the saved state, except when the
	/// tutorial is finished (-2) or the saved state is 15.
	/// </summary>
	void ReceiveChoice(string eventName, params object[] args)
	{
        if (Singleton<PlayerInfo>.instance().NewPlayerState != -2 && Singleton<PlayerInfo>.instance().NewPlayerState != 15)
        {
            this.updateTip(Singleton<PlayerInfo>.instance().NewPlayerState + 1);
        }
	}

    void ToSetpEvent(string eventName, params object[] args)
    {
        // args[0] must be a boxed int step number.
        StartCoroutine(ToSetpEvent((int)args[0]));
    }

    /// <summary>
    /// Rebuilds the screens a saved step needs by sending OnClick to each earlier step's target in
    /// turn, then shows that step.
    /// </summary>
    IEnumerator ToSetpEvent(int ToNum)
    {
        Sys_Msg = GameObject.Find("LoadingGameObject");
        Black.GetComponent<UISprite>().alpha = 0.5f;
        Force = true;

        int Start = 0;
        // Steps that are never replayed.
        List<int> Skip = new List<int>() { 11, 15, 24 };

        // Steps from 12 on need normal stage 20 to be passed; otherwise the jump is capped at 11.
        // When they are allowed, the replay starts at 12, so the screens of steps 0 to 11 are not
        // rebuilt.
        if (ToNum >= 12 && !BattleStageMgr.m_instance.NormalStagePassed(20))
            ToNum = 11;
        if (ToNum >= 12)
            Start = 12;

        // From 33 on, both start and target become 33, so the loop does nothing and step 33 is
        // shown directly.
        if (ToNum >= 33)
            Start = ToNum = 33;


        // Example: ToNum 8 replays steps 0, 1, 2, 5, 6 and 7. ToNum 25 starts at 12 and replays
        // 12, 13, 14, 17, 18, 19, 22 and 23; it skips 15 and 24 from the list, 16 for its null
        // names, and 20 and 21 because the target is past 22.
        for (int i = Start; i < ToNum; i++)
        {      
            // Steps 3 and 4 are skipped when jumping past step 5, and steps 20 and 21 when jumping
            // past step 22.
            if (ToNum > 5)
            {
                if (i == 3 || i == 4)
                    continue;
            }

            if (ToNum > 22)
            {
                if (i == 20 || i == 21)
                    continue;
            }
            
            if (Skip.Contains(i))
                continue;

            UIData Data = UIDataList[i];

            if (Data.UINameList == null)
               continue;

            bool IsUIEnable = false;
            // Only the first name found is clicked. If that object has no collider of its own, the
            // object holding its first child collider receives OnClick instead.
            foreach (string UIName in Data.UINameList)
            {
                print (UIName);
                GameObject OrgObj = GameObject.Find(UIName);
                if (OrgObj != null)
                {
                    // Yields once before each click.
                    yield return new WaitForSeconds(0);
                    if (OrgObj.GetComponent<BoxCollider>() != null)
                    {
                        OrgObj.SendMessage("OnClick");
                        IsUIEnable = true;
                        break;
                    }
                    else
                    {
                        BoxCollider BoxColliderCom = OrgObj.GetComponentInChildren<BoxCollider>();
                        BoxColliderCom.gameObject.SendMessage("OnClick");
                        IsUIEnable = true;
                        break;
                    } 
                }
            }

            // If no target is found yet, i-- makes the loop retry the same step every two seconds
            // until one appears.
            if (!IsUIEnable)
            {
                i--;
                yield return new WaitForSeconds(2);
            }
            else
            {
                // After a successful click, the message windows and the object named
                // LoadingGameObject are hidden.
                if (Msg != null)
                    Msg.SetActive(false);
                if (GM_Msg)
                    GM_Msg.SetActive(false);
                if (Sys_Msg == null)
                    Sys_Msg = GameObject.Find("LoadingGameObject");
                if (Sys_Msg != null)
                    Sys_Msg.SetActive(false);
            }
        }
        
        // Force is cleared before updateTip; otherwise updateTip would return at once.
        Step = ToNum;
        Force = false;
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Next_Step, NextSetpEvent);
        updateTip(ToNum);

        Black.GetComponent<UISprite>().alpha = 0.5f;
    }

    void NextSetpEvent(string eventName, params object[] args)
    {
        updateTip((int)args[0]);
    }

    

    /// <summary>
    /// Called by name through Invoke in updateTip, so renaming it breaks that retry.
    /// </summary>
    void ReloadUpdateTip()
    {
        updateTip(Step);
    }

    public void updateTip(int NewStep)
    {
		Singleton<BugReport>.instance().GM_ReportAnalyzeLog("NewPlayer:Step:"+NewStep.ToString(), new Vector3(0f, 0f, 0f));
        // A step of -2 is ignored, and -1 redraws the current step.
        if (Force == true || NewStep == -2)
            return;
        if(NewStep == -1)
            NewStep = Step;

        // A request for step 14 is ignored while the tutorial is still at step 0.
        if (NewStep == 14 && Step == 0)
            return;

        // Past the last entry (38 or more), the tutorial ends: the state becomes -2 and both this
        // object and NewPlayerInfo are destroyed.
        if (NewStep >= UIDataList.Count)
        {
            Singleton<PlayerInfo>.instance().Set_NewPlayerState(-2);
            Object.Destroy(GameObject.Find("NewPlayerInfo"));
            Object.Destroy(this.gameObject);
            return;
        }

        // Going from 32 to 33 only records the new step; the previous clones, pointer and text
        // stay as they are.
        if (Step == 32 && NewStep == 33)
        {
            Step = NewStep;
            Singleton<PlayerInfo>.instance().Set_NewPlayerState(NewStep);
            return;
        }

        Step = NewStep;

        GameObject OrgUI;
        string TypeString;
		UIData Item = UIDataList[Step];
		// The saved state only moves forward; redrawing or going back leaves it unchanged.
		if(Step > Singleton<PlayerInfo>.instance().NewPlayerState || Step == -2)
		   Singleton<PlayerInfo>.instance().Set_NewPlayerState(Step);
		
        Pointer.transform.localEulerAngles = Item.PointerRotation;
        Pointer.transform.localPosition = Item.PointerPosition;

        // Destroy takes effect at the end of the frame, so each clone is detached first to leave
        // this overlay's hierarchy at once.
        foreach (GameObject UI in ShowObjectList)
        {
            if (UI == null)
                continue;
            UI.transform.parent = null;
            Object.Destroy(UI);
        }
        ShowObjectList.Clear();
        OrgObjectList.Clear();

        //準備UI提示
        if (Item.TipText == null || Item.TipText == string.Empty || Item.UINameList == null)
        {
            BgFrame.SetActive(false);
            Debug.Log(string.Format("NewStep={0} bBgFramShow={1} Text.text={2}[end]", NewStep, false, Text.text));
        }
            
        else
        {
            Debug.Log(string.Format("NewStep={0} bBgFramShow={1} Text.text={2}[end]", NewStep, true, Text.text));
            BgFrame.SetActive(true);
        }
           

        // For a text-only step, the backdrop becomes transparent, the text goes out through the
        // system message event and the tip label is emptied. No clones are built.
        if (Item.UINameList == null && Item.TipText != string.Empty)
        {
            if (Msg != null)
                Msg.SetActive(true);

            Black.GetComponent<UISprite>().alpha = 0;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, Item.TipText);
            Text.text = string.Empty;
            return;
        }

        
        Text.transform.localPosition = Item.TipPosition;


        // The frame sits 15 units above the text.
        BgFrame.transform.localPosition = new Vector3(Item.TipPosition.x, Item.TipPosition.y + 15, Item.TipPosition.z);
        Text.text = Item.TipText;


        // A nonzero delay hands over to Delay before any clones are built.
        if (Item.DelayTime != 0)
        {
            StartCoroutine(Delay(Item.DelayTime));
            return;
        }

        ShowObjectList.Clear();
        ShowObjectList = new List<GameObject>();
        OrgObjectList.Clear();
        OrgObjectList = new List<GameObject>();

        // Msg stays visible on step 15 and is set again after the clones are built.
        if (Step == 15)
        {
            if (Msg != null)
                Msg.SetActive(true);
        }

        
        foreach (string UIName in Item.UINameList)
        {
            // If any target is not in the scene yet, the whole step is retried in one second.
            // Clones already made in this call stay in ShowObjectList until the next updateTip
            // removes them.
            OrgUI = GameObject.Find(UIName);
            if (OrgUI == null)
            {
                Invoke("ReloadUpdateTip", 1);
                return;
            }
            OrgObjectList.Add(OrgUI);

            GameObject CopyUI;
            CopyUI = Object.Instantiate(OrgUI) as GameObject;

            // Only the clone's root is stripped: BoxCollider, Transform and UISlicedSprite
            // survive, the collider centre moves to z -600 and the sprite is made opaque. Children
            // keep their components.
            foreach (Component item in CopyUI.GetComponents(typeof(Component)))
            {
                TypeString = item.GetType().ToString();

                if (TypeString != "UnityEngine.BoxCollider" && TypeString != "UnityEngine.Transform" && TypeString != "UISlicedSprite")
                    DestroyImmediate(item);
                else if (TypeString == "UnityEngine.BoxCollider")
                    ((BoxCollider)item).center = new Vector3(0, 0, -600);
                else if (TypeString == "UISlicedSprite")
                    ((UISlicedSprite)item).alpha = 1f;
            }


            // GetComponentInChildren also checks the root, so this may be the same collider set to
            // -600 above, now moved to -750. Its Button_SelfDestroy targets the original's
            // collider object.
            BoxCollider MyBox = CopyUI.GetComponentInChildren<BoxCollider>();
            MyBox.center = new Vector3(0, 0, -750);

            MyBox.gameObject.AddComponent<Button_SelfDestroy>();
            MyBox.GetComponent<Button_SelfDestroy>().Target = OrgUI.GetComponentInChildren<BoxCollider>().gameObject;

            MyBox.enabled = true;


            CopyUI.transform.parent = this.transform;
            ShowObjectList.Add(CopyUI);
            // The world position is copied first, then local z is shifted by OffSet (-900).
            CopyUI.transform.position = OrgUI.transform.position;
            CopyUI.transform.localPosition += new Vector3(0, 0, OffSet);

            // Steps 6 and 23 keep the original's scale; every other step resets the clone to scale
            // 1.
            if(Step != 23 && Step != 6 )
                CopyUI.transform.localScale = new Vector3(1f, 1f, 1f);
            else
                CopyUI.transform.localScale = OrgUI.transform.localScale;

            PositionUpdate = true;
        }


        if (Msg != null)
        {
            if(Step == 15)
                Msg.SetActive(true);
            else
                Msg.SetActive(false);
        }

        if (GM_Msg != null)
        {
            GM_Msg.SetActive(false);
        }

        if (Sys_Msg != null)
        {
            Sys_Msg.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing during a replay. Otherwise it redraws the step once any original has been
    /// destroyed.
    /// </summary>
    void Update()
    {
        if (Force == true)
            return;

        if (OrgObjectList.Count != 0 )
        {
            for (int i = 0; i < OrgObjectList.Count; i++)
            {
                if (OrgObjectList[i] == null)
                {
                    updateTip(Step);
                    break;
                }
            }
        }


        if (PositionUpdate)
        {
            // Copies each original's position onto its clone every frame. The loop stops at the
            // first clone already at its original's x and y, so later clones move only when
            // earlier ones moved; it also stops, clearing the flag, at a destroyed clone.
            for (int i = 0; i < ShowObjectList.Count; i++)
            {
                if (ShowObjectList[i] == null)
                {
                    PositionUpdate = false;
                    break;
                }
                else if (ShowObjectList[i].transform.position.x == OrgObjectList[i].transform.position.x)
                {
                    if (ShowObjectList[i].transform.position.y == OrgObjectList[i].transform.position.y)
                        break;
                }

                ShowObjectList[i].transform.position = OrgObjectList[i].transform.position;
                ShowObjectList[i].transform.localPosition += new Vector3(0, 0, OffSet);

            }
        }

        // GM_Msg and LoadingGameObject are hidden every frame while the overlay exists.
        if (GM_Msg != null)
        {
            GM_Msg.SetActive(false);
        }

        if (Sys_Msg == null)
            Sys_Msg = GameObject.Find("LoadingGameObject");

        if (Sys_Msg != null)
        {
            Sys_Msg.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the pointer and text and clears the backdrop, waits DelayTime seconds, restores them,
    /// then shows Step + 1.
    /// </summary>
    IEnumerator Delay(float DelayTime)
    {
        EnableUI(false);

        yield return new WaitForSeconds(DelayTime);

        EnableUI(true);
		print ("Delay");
        updateTip(Step + 1);
    }

    /// <summary>
    /// Enabling sets the backdrop alpha to 0.5; disabling sets it to 0.
    /// </summary>
    void EnableUI(bool Enable)
    {
        if (Enable)
            Black.GetComponent<UISprite>().alpha = 0.5f;
        else
            Black.GetComponent<UISprite>().alpha = 0f;

        Pointer.SetActive(Enable);
        Text.gameObject.SetActive(Enable);
    }

}
