/*
 * Runs the equipment strengthening panel. It shows the focused backpack item's current state on
 * the "before" side, sends game-money or gem strengthening requests over the network, and fills
 * the "after" side from the server reply until the player saves it. Awake caches the UI objects by
 * key, and Start registers four event handlers whose IDs OnDestroy cancels. Every network reply
 * comes through ReceiveStrengthRes, which switches on a type string in Args_[0] and reads a result
 * dictionary from Args_[1]. m_bWaitingFlag blocks new requests while a reply is pending, and
 * m_IsShowChkMsg makes the next attempt ask for confirmation when an unsaved gain would be
 * replaced.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EqStrength : MonoBehaviour {
	
	/// <summary>
	/// Scene objects looked up by short key and filled once in Awake. Later code indexes this map
	/// directly, so a name that GameObject.Find missed leaves a null entry that only fails when it
	/// is used.
	/// </summary>
	private Dictionary< string , GameObject> m_dictObjectMap;
	
	/// <summary>
	/// True when the unsaved after-result includes a gain. StrengthGameMoneyAndGameGem then asks
	/// before another attempt overwrites it. The flag is cleared on enable, on save, and whenever a
	/// new result shows no gain.
	/// </summary>
	private bool m_IsShowChkMsg;
	
	private GameObject m_NPCTalk;
	
	/// <summary>
	/// Effect objects assigned in the inspector. PlayShowItemAni shows one pair, and ShowItemAniEnd
	/// hides all four.
	/// </summary>
	public GameObject StrengthAni; 
	public GameObject StrengthParticle;
	
	public GameObject SaveAni;
	public GameObject SaveParticle;
	
	/// <summary>
	/// True while a strengthen or save request awaits a reply. New requests are refused with a
	/// message while it is set.
	/// </summary>
	private bool m_bWaitingFlag = false;
	
	/// <summary>
	/// Per-attribute gain flags from the last double-attribute result. Index 0 comes from Info0 and
	/// index 1 from Info1; index 1 is false when Info1 is absent.
	/// </summary>
	private bool[] StrengthResrult = new bool[2];
	
	/// <summary>
	/// Selects which currency ChkStrengthDone and AutoCheckDone spend. OnEnable resets it to game
	/// money.
	/// </summary>
	private bool m_StengthMode_IsGameMoney = true;
	/// <summary>
	/// Handles returned by RegisterEvent, kept so OnDestroy can cancel exactly these subscriptions.
	/// </summary>
	private int EventNetWorkID = 0;
	private int EventChoiceResID = 0;
	private int EventStrengthFaildID = 0;
	private int EventRetryThreeTimeID = 0;
	
	void Awake()
	{
		// GameObject.Find only locates active objects, so every named object must be active when
		// Awake runs.
		m_dictObjectMap = new Dictionary< string, GameObject >();
		
		//Main
		m_dictObjectMap["BeforeItemIcon"]	    = GameObject.Find("Before_Item_Icon");
		m_dictObjectMap["BeforeItemOutLine"]	= GameObject.Find("Before_Item_OutLine");
		
		m_dictObjectMap["AfterItemIcon"]	    = GameObject.Find("After_Item_Icon");
		m_dictObjectMap["AfterItemOutLine"]	    = GameObject.Find("After_Item_OutLine");
		
		m_dictObjectMap["BeforeItemName"]		= GameObject.Find("Before_Label_PropsName");
		m_dictObjectMap["AfterItemName"]		= GameObject.Find("After_Label_PropsName");
		
		m_dictObjectMap["BeforeItemDesc"]		= GameObject.Find("Before_Label_PropsText");
		m_dictObjectMap["AfterItemDesc"]		= GameObject.Find("After_Label_PropsText");

		m_dictObjectMap["BeforeStrengthLV"]		= GameObject.Find("Before_Label_LVXXX");
		m_dictObjectMap["AfterStrengthLV"]		= GameObject.Find("After_Label_LVXXX");

		m_dictObjectMap["StrengthGameMoney"]	= GameObject.Find("GameMoney_Strength_Text");
		m_dictObjectMap["StrengthGameGem"]		= GameObject.Find("GameGem_Strength_Text");
		
        m_dictObjectMap["StrengthGemGameMoney"] = GameObject.Find("GameGem_Strength_GameMoney");

        m_dictObjectMap["After_Background"]     = GameObject.Find("After_Background");
        
		m_dictObjectMap["GameGem_Strength_Bg"]		= GameObject.Find("GameGem_Strength_Bg");
		m_dictObjectMap["GameMoney_Strength_Bg"]	= GameObject.Find("GameMoney_Strength_Bg");
		

		m_dictObjectMap["SaveButton"]			= GameObject.Find("Button_Main_Buttonsave");
	}
	
	/// <summary>
	/// Fades the named button to fAlpla_ over 0.1 seconds. It silently does nothing when no object
	/// has that name.
	/// </summary>
	private void SetButtonAlpha(string strButtonName_,float fAlpla_)
	{
		GameObject ButtonObjeect = GameObject.Find(strButtonName_);
		if(ButtonObjeect == null)
			return;
		TweenAlpha.Begin(ButtonObjeect.gameObject,0.1f,fAlpla_);
	}
	
	
	void OnDestroy()
	{
		// Unregisters the handlers so the event system stops calling into this destroyed
		// component.
		Singleton<EventSystemMgr>.instance().CancelEvent(EventNetWorkID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventChoiceResID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventStrengthFaildID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventRetryThreeTimeID);
		m_dictObjectMap.Clear();
		
		StrengthAni = null;
		StrengthParticle = null;
		
		SaveAni = null;
		SaveParticle = null;
		
	}
	
	void Start () {
		
		RegisterEvent();
	}
	
	public void RegisterEvent()
	{
		EventNetWorkID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, this.ReceiveStrengthRes);
		EventChoiceResID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, this.ChkStrengthDone);
		EventStrengthFaildID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Strength_Faild, this.ReceiveStrengthFaild);
        EventRetryThreeTimeID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Network_Retry_Three_Time, this.ReceiveTimeOut);
	}
	
	/// <summary>
	/// Handles every network receive event. The waiting flag is cleared first, even for reply types
	/// that none of the branches below handles; this also closes the loading UI.
	/// </summary>
	private void ReceiveStrengthRes(string strEventName_,object[] Args_)
    {
		SetWaitingFlag(false);
		
        string ReceiveType = (string)Args_[0]; 
        // Single-attribute strengthening results refresh the after side and play the strengthen
        // effect instead of the save effect.
        if(ReceiveType == "GameMoneyStrengthRes" 
		|| ReceiveType == "GameGemStrengthRes")
        {
			ClearAfterInfo();
			
            Dictionary<string,object> dictStrengthResult = Args_[1] as Dictionary<string,object>;
			
			ShowAfterInfoServer(dictStrengthResult);
			
			PlayShowItemAni(false);
        }
		else if(ReceiveType == "StrengthSaveRes") 	//存档
        {
			// For a save reply, the new level and value are written into the cached item data. The
			// before side is then redrawn from that data, and Save is hidden because nothing is
			// pending.
			Dictionary<string,object> SaveResult = Args_[1] as Dictionary<string,object>;
			
			ulong ItemUID = System.Convert.ToUInt64(SaveResult["ItemUID"].ToString());
			CItemData ItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID);
			
			int NewStrengthLV = System.Convert.ToInt32(SaveResult["NewStrengthLV"].ToString());
			ItemData.Set("StrengthLV",NewStrengthLV);
			
			int NewStrengthValue = System.Convert.ToInt32(SaveResult["NewStrengthValue"].ToString());
			ItemData.Set("StrengthValue1",NewStrengthValue);
			
			ShowBeforeInfo();
			
			ClearAfterInfo();
			
			PlayShowItemAni(true);//Post Save Ani
			
			m_dictObjectMap["SaveButton"].SetActive(false);
        }
		else if(ReceiveType == "GameMoneyDoubleAttributeRes" || ReceiveType == "GemDoubleAttributeRes")
		{
			// Double-attribute strengthening results. Unlike the single-attribute path, this one
			// records a gain flag for each attribute.
			ClearAfterInfo();
			
            Dictionary<string,object> dictStrengthResult = Args_[1] as Dictionary<string,object>;
			
			ShowAfterInfo_DoubleAttribute(dictStrengthResult);
			
			PlayShowItemAni(false);
		}
		else if(ReceiveType == "StrengthSaveDoubleAttributeRes")
		{
			// Info0 carries the level and the first value. Info1, when present, supplies only
			// StrengthValue2.
			Dictionary<string,object> SaveResult = Args_[1] as Dictionary<string,object>;
			
			ulong ItemUID = System.Convert.ToUInt64(SaveResult["ItemUID"].ToString());
			CItemData ItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID);
			
			Dictionary<string,object> StrengthDict = (Dictionary<string,object>)SaveResult["Info0"];
			int NewStrengthLV = System.Convert.ToInt32(StrengthDict["NewStrengthLV"].ToString());
			ItemData.Set("StrengthLV",NewStrengthLV);
			
			int NewStrengthValue = System.Convert.ToInt32(StrengthDict["NewStrengthValue"].ToString());
			ItemData.Set("StrengthValue1",NewStrengthValue);
			
			// An item with a single attribute has no Info1, so StrengthValue2 is left as it was.
			if(SaveResult.ContainsKey("Info1"))
			{
				StrengthDict = (Dictionary<string,object>)SaveResult["Info1"];
				NewStrengthValue = System.Convert.ToInt32(StrengthDict["NewStrengthValue"].ToString());
				ItemData.Set("StrengthValue2",NewStrengthValue);
			}
			
			ShowBeforeInfo();
			
			ClearAfterInfo();
			
			PlayShowItemAni(true);//Post Save Ani
			
			m_dictObjectMap["SaveButton"].SetActive(false);
		}
    }
	
	/// <summary>
	/// A failure only ends the wait; the panel keeps whatever it was showing.
	/// </summary>
	private void ReceiveStrengthFaild(string strEventName_, object[] Args_)
	{
		SetWaitingFlag(false);
	}
    
    /// <summary>
    /// Called when network retries run out. Only the two named strengthen and save requests release
    /// the wait, so timeouts from other requests leave this panel locked.
    /// </summary>
    private void ReceiveTimeOut(string strEventName_, object[] Args_)
    {
        string tEventName = (string)Args_[0];
        Debug.Log("ReceiveTimeOut : " + tEventName);
        
        if(tEventName != "Shop_EquipStrengthSaveServerTwo" && tEventName != "Shop_EquipStrengthServerTwo")
        {
            return;
        }
        
        SetWaitingFlag(false);
    }
	
	/// <summary>
	/// Each time the panel opens, it redraws the before side, clears the after side, and resets to
	/// game-money mode. It also clears confirmation and waiting state and hides Save.
	/// </summary>
	void OnEnable()
	{
		ShowBeforeInfo();
		ClearAfterInfo();
		
		ShowItemAniEnd(false);
		
		GameMoneyStrengthMode();
		
		m_IsShowChkMsg = false;
		
		SetWaitingFlag(false);
		
		m_dictObjectMap["SaveButton"].SetActive(false);
		
		// Invoked by name after a short delay, and only then looks up the NPC label.
		Invoke("SetNPCTalk",0.1f);
	}
	
	/// <summary>
	/// Releases the focused item and resets the auto-strengthening stage, so nothing continues once
	/// the panel closes.
	/// </summary>
	void OnDisable()
	{
		Singleton<BackpackMgr>.instance().CancelFocusItemUID();
        //取消自動強化
		Singleton<AutoStrengthMgr>.instance().Stage = (int)AutoStrengthMgr.TStage.DEFAULT;
	}
	
	/// <summary>
	/// Finds the NPC label once and caches it. The default message is set through AutoStrengthMgr
	/// only when the label exists.
	/// </summary>
	private void SetNPCTalk()
	{
		if(m_NPCTalk == null)
			m_NPCTalk = GameObject.Find("Label_BackpackNPCTalk");
		
		if(m_NPCTalk != null)
		{
			Singleton<AutoStrengthMgr>.instance().SetMsg(TxtColorMgr.TxTColorMap(Singleton<AutoStrengthMgr>.instance().strDefault));
		}
	}
	
	/// <summary>
	/// Resets the after side to the null item's icon, hides its outline and empties its labels. The
	/// text color of AfterItemDesc is not reset here.
	/// </summary>
	private void ClearAfterInfo()
	{
		//ItemIcon
		UISprite ItemIcon = m_dictObjectMap["AfterItemIcon"].GetComponent<UISprite>();
		ItemIcon.spriteName = Singleton<ItemMgr>.instance().GetItemIcon((int)Config.ItemID.Null);
		
		((UISprite)m_dictObjectMap["AfterItemOutLine"].GetComponent<UISprite>()).enabled = false;
		
		UILabel ItemName	= m_dictObjectMap["AfterItemName"].GetComponent<UILabel>();
		ItemName.text = string.Empty;
		
		UILabel ItemDesc	= m_dictObjectMap["AfterItemDesc"].GetComponent<UILabel>();
		ItemDesc.text = string.Empty;
		
		UILabel StrengthLV = m_dictObjectMap["AfterStrengthLV"].GetComponent<UILabel>();
		StrengthLV.text	= string.Empty;
	}
	
	/// <summary>
	/// Draws nothing when no item is focused or its data is missing. The maximum level is read from
	/// StrengthDict[0], so that entry must exist.
	/// </summary>
	private void ShowBeforeInfo()
	{
		if(Singleton<BackpackMgr>.instance().FocusBackpackItemUID == 0)
			return;
		
		CItemData ItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(Singleton<BackpackMgr>.instance().FocusBackpackItemUID);
		if(ItemData == null)
			return;
		
		//ItemIcon
		int ItemID = (int)ItemData.Get("ItemID");
		
		string strIcon = Singleton<ItemMgr>.instance().GetItemIcon(ItemID);
		UISprite ItemIcon = m_dictObjectMap["BeforeItemIcon"].GetComponent<UISprite>();
		ItemIcon.spriteName = strIcon;
		
		SetSlotOutLine(m_dictObjectMap["BeforeItemOutLine"],ItemID);
		
		//ItemName
		string strItemName = Singleton<ItemMgr>.instance().GetColorItemName(ItemID);
		
		UILabel ItemName	= m_dictObjectMap["BeforeItemName"].GetComponent<UILabel>();
		ItemName.text	= strItemName;
		
		//ItemDesc
		Dictionary<int,Dictionary<string,object>> StrengthDict = ItemData.GetStrengthInfo();
		
        string strItemDesc = ItemData.GetDynamicItemDesc();
				
		UILabel ItemDesc	= m_dictObjectMap["BeforeItemDesc"].GetComponent<UILabel>();
		ItemDesc.text = strItemDesc;
	
		UILabel LBStrengthLV	= m_dictObjectMap["BeforeStrengthLV"].GetComponent<UILabel>();
		
		int StrengthLV = (int)ItemData.Get("StrengthLV");
		LBStrengthLV.text = "LV:"+StrengthLV+"/"+StrengthDict[0]["MaxStrengthLV"];
		
		int StrengthGameMoney = ItemData.GetStrengthGameMoney();
		int StrengthGameGem = ItemData.GetStrengthGameGem();
		UILabel Strength_GameMoney	= m_dictObjectMap["StrengthGameMoney"].GetComponent<UILabel>();
		UILabel Strength_GameGem	= m_dictObjectMap["StrengthGameGem"].GetComponent<UILabel>();
		Strength_GameMoney.text	= string.Format("x {0}",StrengthGameMoney);
		Strength_GameGem.text	= string.Format("x {0}",StrengthGameGem);
		UILabel Strength_GameMoney_Gem	= m_dictObjectMap["StrengthGemGameMoney"].GetComponent<UILabel>();
		// The money part of the gem price is the money cost times the EqStrengtheningGem
		// percentage, using integer division. For example, a cost of 1500 with a setting of 20
		// gives 1500*20/100 = 300.
		Strength_GameMoney_Gem.text = string.Format("x {0}",StrengthGameMoney*System.Convert.ToInt32(Config.instance().Get("EqStrengtheningGem").ToString())/100);
	}
	
	/// <summary>
	/// Max ends as the smallest first field, capped at 100, and Min as the largest, floored at
	/// -100. For example, "30;a|-5;b" gives Max -5 and Min 30. The list holds [Max, Min] in that
	/// order.
	/// </summary>
	private List<int> GetStrengthInterVal(string strStrengValue_)
	{
		//計算最大最小值
		int Max = 100;
		int Min = - 100;
		string[] StrValues = strStrengValue_.Split('|');
		foreach(string str in StrValues)
		{
			string[] substr = str.Split(';');
			// Each '|' entry is split on ';', and only the part before the first ';' is parsed as
			// an integer.
			int value            = System.Convert.ToInt32(substr[0]);
			if(value < Max)Max = value;
			if(value > Min)Min = value;
		}
		
		List<int> StrengthVal = new List<int>();
		StrengthVal.Add(Max);
		StrengthVal.Add(Min);
		return StrengthVal;
	}
	
	/// <summary>
	/// Renders a double-attribute result. It counts as a gain if either attribute improved, which
	/// picks the up sound and arms the confirmation. Save is shown in every case where an item is
	/// present.
	/// </summary>
	private void ShowAfterInfo_DoubleAttribute(Dictionary<string,object> dictResult)
	{
		if(Singleton<BackpackMgr>.instance().FocusBackpackItemUID == 0)
			return;
		
		CItemData ItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(Singleton<BackpackMgr>.instance().FocusBackpackItemUID);
		if(ItemData == null)
			return;
		
		int ItemID = (int)ItemData.Get("ItemID");
		
		string strIcon = Singleton<ItemMgr>.instance().GetItemIcon(ItemID);
		UISprite ItemIcon = m_dictObjectMap["AfterItemIcon"].GetComponent<UISprite>();
		ItemIcon.spriteName = strIcon;
		
		SetSlotOutLine(m_dictObjectMap["AfterItemOutLine"],ItemID);
		
		//ItemName
		string strItemName = Singleton<ItemMgr>.instance().GetColorItemName(ItemID);
		UILabel ItemName	= m_dictObjectMap["AfterItemName"].GetComponent<UILabel>();
		ItemName.text	= strItemName;
		
		
		// Info0 is required; the level line always comes from it, never from Info1.
		Dictionary<string,object> StrengthInfo = (Dictionary<string,object>)dictResult["Info0"];
		
		int StrengthLV = Convert.ToInt32(StrengthInfo["NewStrengthLV"]);
		int StrengthLVMax = Convert.ToInt32(StrengthInfo["MaxStrengthLV"]);
		
		UILabel LBStrengthLV	= m_dictObjectMap["AfterStrengthLV"].GetComponent<UILabel>();
		LBStrengthLV.text = string.Format("LV:{0}/{1}",StrengthLV,StrengthLVMax);
		
		//item desc	
		string strItemDesc0 = AnalysisStrengthInfo(StrengthInfo,out StrengthResrult[0]);
		string strItemDesc1 = string.Empty;	
		if(dictResult.ContainsKey("Info1"))
		{
			strItemDesc1 = AnalysisStrengthInfo((Dictionary<string,object>)dictResult["Info1"],out StrengthResrult[1]);
		}
		else
		{
			StrengthResrult[1] = false;
		}
		string strItemDesc = strItemDesc0 + strItemDesc1;
				
		UILabel ItemDesc	= m_dictObjectMap["AfterItemDesc"].GetComponent<UILabel>();
		ItemDesc.text = strItemDesc;
		
		//Music
		string strMusicName = "PW_UI_Eqdown.mp3";
		m_IsShowChkMsg = false;
		if(StrengthResrult[0] || StrengthResrult[1]) // Up
		{
			strMusicName = "PW_UI_Equp.mp3";
			m_IsShowChkMsg = true;
		}
		
		// The sound is fetched asynchronously, and PlayMusic plays it once it has loaded.
		if(MusicMgr.instance.MusicIsOn())
		{
			MusicMgr.instance.DownLoadMusic(strMusicName,PlayMusic,null,false);
		}
		
		m_dictObjectMap["SaveButton"].SetActive(true);
	}
	
	/// <summary>
	/// Renders a single-attribute result. The description is tinted red for a gain, green for a
	/// loss and white for no change.
	/// </summary>
	private void ShowAfterInfoServer(Dictionary<string,object> dictResult)
	{
		if(Singleton<BackpackMgr>.instance().FocusBackpackItemUID == 0)
			return;
		CItemData ItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(Singleton<BackpackMgr>.instance().FocusBackpackItemUID);
		if(ItemData == null)
			return;
		//ItemIcon
		int ItemID = (int)ItemData.Get("ItemID");
		
		string strIcon = Singleton<ItemMgr>.instance().GetItemIcon(ItemID);
		UISprite ItemIcon = m_dictObjectMap["AfterItemIcon"].GetComponent<UISprite>();
		ItemIcon.spriteName = strIcon;
		
		SetSlotOutLine(m_dictObjectMap["AfterItemOutLine"],ItemID);
		
		//ItemName
		string strItemName = Singleton<ItemMgr>.instance().GetColorItemName(ItemID);
		UILabel ItemName	= m_dictObjectMap["AfterItemName"].GetComponent<UILabel>();
		ItemName.text	= strItemName;
		//ItemList Strength
		int StrengthResult = Convert.ToInt32(dictResult["StrengthResult"].ToString());
		
		m_IsShowChkMsg = false;
		string strMusicName = "PW_UI_Eqdown.mp3";
		if(StrengthResult > 0)
		{
			m_dictObjectMap["AfterItemDesc"].GetComponent<UILabel>().color = Color.red;
			m_IsShowChkMsg = true;
			strMusicName = "PW_UI_Equp.mp3";
		}
		else if(StrengthResult < 0)
		{
			m_dictObjectMap["AfterItemDesc"].GetComponent<UILabel>().color = Color.green;
		}
		else{
			m_dictObjectMap["AfterItemDesc"].GetComponent<UILabel>().color = Color.white;
		}
		
		string strItemDesc = string.Empty;
		
		string StrengthType = StringMap.instance().Get((string)dictResult["StrengthType"].ToString());
		// The displayed value is the new strength value plus the base value. For example, a new
		// value of 12 and a base of 30 show 42.
		int StrengthValue = Convert.ToInt32(dictResult["NewStrengthValue"].ToString()) + Convert.ToInt32(dictResult["BasicValue"].ToString());
		
		string Result           = StringMap.instance().Get("Equip_Strength_Success");
		if(StrengthResult < 0)
		{
			Result = StringMap.instance().Get("Equip_Strength_Faild");
		}
		// The localized template receives the attribute name as {0}, the total value as {1} and
		// the size of the change as {2}.
		strItemDesc += string.Format(Result,StrengthType,StrengthValue,Math.Abs(StrengthResult));
		
		strItemDesc = Singleton<StringUtility>.instance().Strip(strItemDesc);
		
		//MaterialItemDesc
		UILabel ItemDesc	= m_dictObjectMap["AfterItemDesc"].GetComponent<UILabel>();
		ItemDesc.text = strItemDesc;
		
		UILabel LBStrengthLV	= m_dictObjectMap["AfterStrengthLV"].GetComponent<UILabel>();
		LBStrengthLV.text = string.Format("LV:{0}/{1}",dictResult["NewStrengthLV"],dictResult["MaxStrengthLV"]);
		
		m_dictObjectMap["SaveButton"].SetActive(true);
		
		if(MusicMgr.instance.MusicIsOn())
		{
			MusicMgr.instance.DownLoadMusic(strMusicName,PlayMusic,null,false);
		}
	}
	
	/// <summary>
	/// Returns one color-tagged description line and reports whether the attribute gained. A
	/// reported loss is recomputed as NewStrengthValue - MaxStrengthValue when the new value is
	/// still at or above the maximum.
	/// </summary>
	private string AnalysisStrengthInfo(Dictionary<string,object> StrengthInfo ,out bool IsSuccess)
	{
		int StrengthResult = Convert.ToInt32(StrengthInfo["StrengthResult"].ToString());
		
		int MaxStrengthValue = Convert.ToInt32(StrengthInfo["MaxStrengthValue"].ToString());
		int NewStrengthValue = Convert.ToInt32(StrengthInfo["NewStrengthValue"].ToString());
		
		// For example, Max 50, New 55 and Result -3 becomes 5, which counts as a success. Max 50,
		// New 50 and Result -3 becomes 0, which shows white and is not a success.
		if ( MaxStrengthValue <= NewStrengthValue && StrengthResult < 0)
        {
			StrengthResult = NewStrengthValue - MaxStrengthValue;
			
        }
		
		IsSuccess = (StrengthResult > 0);
		
		string StrengthType = StringMap.instance().Get(StrengthInfo["StrengthType"].ToString());
		int StrengthValue = Convert.ToInt32(StrengthInfo["NewStrengthValue"].ToString()) + Convert.ToInt32(StrengthInfo["BasicValue"].ToString());
		
		string Result = string.Empty;
		if(StrengthResult > 0)
		{
			// The [RRGGBB] and [-] tags are NGUI color markup wrapped around the localized
			// template. The template's own placeholders are filled on the return line.
			Result           = string.Format("{0}{1}[-]","[FF0000]",StringMap.instance().Get("Equip_Strength_Success"));
		}
		else if(StrengthResult < 0)
		{
			Result           = string.Format("{0}{1}[-]","[00FF00]",StringMap.instance().Get("Equip_Strength_Faild"));
		}
		else
		{
			// A zero change uses the success wording in white.
			Result           = string.Format("{0}{1}[-]","[FFFFFF]",StringMap.instance().Get("Equip_Strength_Success"));
		}
		
		return string.Format(Result,StrengthType,StrengthValue,Math.Abs(StrengthResult));
	}
	
			
	 /// <summary>
	 /// Callback for DownLoadMusic. It reuses or adds an AudioSource on this object and plays the
	 /// loaded clip once, without looping.
	 /// </summary>
	 private void PlayMusic(object MusicObj_,object UserData_)
     {
         AudioSource tMusicContainer 	= this.gameObject.GetComponent<AudioSource>();
         if( tMusicContainer == null )
         {
             tMusicContainer     		= this.gameObject.AddComponent<AudioSource>();
         }

         AudioClip tMusic         	= MusicObj_ as AudioClip;
         tMusicContainer.clip    	= tMusic;

         tMusicContainer.loop      	= false;
         tMusicContainer.playOnAwake = false;
         tMusicContainer.Play();
     }
	 
    /// <summary>
    /// Sends the game-money request for the focused item. The wait starts only when the network
    /// call returns true.
    /// </summary>
    private void GameMoneyStrength()
    {
		if(Singleton<BackpackMgr>.instance().FocusBackpackItemUID == 0)
			return;
		
		CItemData ItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(Singleton<BackpackMgr>.instance().FocusBackpackItemUID);
		if(ItemData == null)
			return;
		
        if(Singleton<PataponNetwork>.instance().Net_GameMoneyStrengthServer_DoubleAttribute(Singleton<BackpackMgr>.instance().FocusBackpackItemUID))
			SetWaitingFlag(true);
    }
	
	 /// <summary>
	 /// Gem counterpart of GameMoneyStrength, with the same checks and the same waiting rule.
	 /// </summary>
	 private void GameGemStrength()
    {
		if(Singleton<BackpackMgr>.instance().FocusBackpackItemUID == 0)
			return;
		
		CItemData ItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(Singleton<BackpackMgr>.instance().FocusBackpackItemUID);
		if(ItemData == null)
			return;
		
        if(Singleton<PataponNetwork>.instance().Net_GameGemStrengthServer_DoubleAttribute(Singleton<BackpackMgr>.instance().FocusBackpackItemUID))
			SetWaitingFlag(true);
    }
	
	/// <summary>
	/// Restarts and shows either the save pair or the strengthen pair. It then restarts the hide
	/// timer so an earlier timer cannot cut the new effect short.
	/// </summary>
	private void PlayShowItemAni(bool IsSaveData_)
	{
		GameObject[] ParticleAni = new GameObject[2];
		if(IsSaveData_)
		{
			SaveAni.GetComponent<UISpriteAnimation>().Reset();
			SaveParticle.GetComponent<UISpriteAnimation>().Reset();
			
			ParticleAni[0] = SaveAni;
			ParticleAni[1] = SaveParticle;
		}
		else
		{
			StrengthAni.GetComponent<UISpriteAnimation>().Reset();
			StrengthParticle.GetComponent<UISpriteAnimation>().Reset();
			
			ParticleAni[0] = StrengthAni;
			ParticleAni[1] = StrengthParticle;
		}
		
		ParticleAni[0].SetActive(true);
		ParticleAni[1].SetActive(true);

		//cancel last timer
		StopCoroutine("ShowItemAniEnd");
		StartCoroutine("ShowItemAniEnd",IsSaveData_);
	}
	
	/// <summary>
	/// Hides all four effect objects after 0.7 seconds, whichever pair was shown.
	/// </summary>
	private IEnumerator ShowItemAniEnd(bool IsSaveData_)
	{
		yield return new WaitForSeconds(0.7f);//wait for aniEnd
			
		StrengthAni.SetActive(false);
		StrengthParticle.SetActive(false);
		
		SaveAni.SetActive(false);
		SaveParticle.SetActive(false);
	}
	
	private void CloseUI()
	{
		// Deactivating the panel triggers OnDisable, which releases the focus and
		// auto-strengthening state.
		NGUITools.SetActive(this.gameObject,false);
	}
	
	//--- 強化裝備存檔 ---
	private void PressSave()
	{
		// Saving is refused while a reply is pending. Otherwise the request is sent without an
		// item ID, and confirmation is cleared because no unsaved result remains.
		if(m_bWaitingFlag)
		{
			string Msg = StringMap.instance().Get("Equip_Strength_Wait_Server");
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,new object[]{Msg});
			return;
		}
		
		Singleton<PataponNetwork>.instance().Net_StrengthSaveServerTwo();
		
		SetWaitingFlag(true);
		
		m_IsShowChkMsg = false;
	}
	
	//--- 強化模式更換 ---
	private void SetStrengthMode(bool IsGameMoney_)
	{
		m_StengthMode_IsGameMoney = IsGameMoney_;
	}
	
	/// <summary>
	/// Choosing a mode also dims the other currency's button to 0.3 alpha.
	/// </summary>
	private void GameMoneyStrengthMode()
	{
		SetStrengthMode(true);
		SetButtonAlpha("GameGem_Strength_Bg",0.3f);
		SetButtonAlpha("GameMoney_Strength_Bg",1);
	}
	private void GameGemStrengthMode()
	{
		SetStrengthMode(false);
		SetButtonAlpha("GameGem_Strength_Bg",1);
		SetButtonAlpha("GameMoney_Strength_Bg",0.3f);
	}
	
	//---
	private void StrengthGameMoneyAndGameGem()
	{
		// Entry for the strengthen button. With an unsaved gain, it opens a choice dialog tagged
		// "ChkStrength", whose answer returns through ChkStrengthDone. Otherwise it calls
		// ChkStrengthDone directly with approval.
		if(m_IsShowChkMsg)
		{
			string Msg = StringMap.instance().Get("Equip_Strength_Save_Value");
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,new object[]{Msg,"ChkStrength"});
		}
		else{
			ChkStrengthDone(string.Empty,new object[]{"ChkStrength",true});
		}
	}
	
	//----
	private void ChkStrengthDone(string strEventName_,object[] Args_)
    {
		// Args_ holds a dialog tag and an approval bool. The choice-response event is shared, so
		// declined answers and other dialogs' tags are ignored.
		string ChkEventName = (string)Args_[0];
		bool ChkResult = (bool)Args_[1];
		
		if(!ChkResult)
			return;
		
		if(ChkEventName != "ChkStrength")
			return;
		
		if(m_bWaitingFlag)
		{
			string Msg = StringMap.instance().Get("Equip_Strength_Wait_Server");
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,new object[]{Msg});
			return;
		}
		
		if(m_StengthMode_IsGameMoney )
			GameMoneyStrength();
		else
			GameGemStrength();
	}
	
	//----
	private void AutoCheckDone()
	{
		// Behaves like ChkStrengthDone without the confirmation. When a reply is pending, it shows
		// the wait message and then throws InvalidOperationException, so the caller learns the
		// attempt was refused.
		if(m_bWaitingFlag)
		{
			string Msg = StringMap.instance().Get("Equip_Strength_Wait_Server");
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,new object[]{Msg});
            throw(new System.InvalidOperationException("Waiting"));
		}
		
		if(m_StengthMode_IsGameMoney )
			GameMoneyStrength();
		else
			GameGemStrength();
	}
	
	//---
    public void ToEqBackpack() {
        // Sets the panel path to the equipment backpack with a 0.1 second value, then triggers the
        // main control action.
        Singleton<MainPanel>.instance().SetPanelOpenPath(StringMap.instance().Get("Path_To_EquipBackPack"),0.1f);
        Singleton<MainPanel>.instance().DoNextAction("Main_Control");
    }
	
	private void SetSlotOutLine(GameObject Slot_,int ItemID_)
	{
		string Atlas_Name;
		// The call reports whether this item's quality has a border and returns the sprite name
		// through Atlas_Name.
		bool IsBorder = Singleton<ItemMgr>.instance().GetQualitySpriteNameByItemID(ItemID_,out Atlas_Name);
		
		if(IsBorder)
		{
			Slot_.GetComponent<UISlicedSprite>().enabled=true;
								
			Slot_.GetComponent<UISlicedSprite>().spriteName = Atlas_Name;
		}
		else{
			Slot_.GetComponent<UISlicedSprite>().enabled=false;
		}
	}
	
	//-----
	
	private void SetWaitingFlag(bool Flag)
	{
		
		// The loading UI opens 0.1 seconds after waiting begins, so a reply that clears the flag
		// sooner stops the coroutine before it shows. Restarting the coroutine on each true avoids
		// stacked openings.
		m_bWaitingFlag = Flag;
		
		//強化請求等待狀態
		if(Flag)
		{
			StopCoroutine("DelayOpenLoadingUI");
			StartCoroutine("DelayOpenLoadingUI",0.1f);
			
		}
		else
		{
			CloseLoadingUI();
		}
	}
	/// <summary>
	/// Waits DelayTime seconds, then opens the loading UI. SetWaitingFlag cancels it by name if the
	/// wait ends first.
	/// </summary>
	private IEnumerator DelayOpenLoadingUI(float DelayTime)
	{
		yield return new WaitForSeconds(DelayTime);
		Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty,null);
	}
	private void CloseLoadingUI()
	{
		// Stops any pending delayed open first, so the loading UI cannot appear after it has been
		// closed.
		StopCoroutine("DelayOpenLoadingUI");
		Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty,null);
	}
}
