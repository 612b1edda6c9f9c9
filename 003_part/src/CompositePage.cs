/*
 * Drives a pet-feeding screen. SetUsedItem fills or empties up to Const.MaxCompositeNum item
 * slots, then UpdateAddExp sums the pending experience, SetInfo redraws the stat preview and
 * UpdateMoneyUI recomputes the gold cost. StartComposite checks the level cap, the pending
 * experience and the player's money, then sends the slot UIDs and cost and shows a delayed loading
 * overlay. The network handler empties the slots and shows ShowPage on success, or restores the
 * start button on error. NumberRun arms Update, which animates the experience bar level by level
 * while counting stats upward. All lookups use the pet selected by ProcessingInfo.instance.PetUID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CompositePage : MonoBehaviour
{
	UILabel Name_UI;
	UILabel Exp_UI;
	UILabel LV_UI;
	UILabel ToLV_UI;
	UILabel ToLVMax_UI;
	UILabel HP_UI;
	UILabel ToHP_UI;
	UILabel ExtendHP_UI;
	UILabel Heal_UI;
	UILabel ToHeal_UI;
	UILabel ExtendHeal_UI;
	UILabel Damage_UI;
	UILabel ToDamage_UI;
	UILabel ExtendDamage_UI;
	UILabel Defense_UI;
	UILabel ToDefense_UI;
	UILabel ExtendDefense_UI;
	UILabel MoneyCost_UI;
	
	public GameObject StartButton;
	public GameObject ShowPage;
	float ShowTime = 3f;
	
	UISlicedSprite Icon_UI;
	UISprite Quality_UI;
	UISprite Job_UI;
	
	List<GameObject> StarPic;
	
	/// <summary>
	/// These two lists run in parallel by slot index: one holds the icon for each slot, the other
	/// the item UID in it, and 0 marks an empty slot.
	/// </summary>
	List<ItemIconUnit> UsedItem_UI_List;
	List<ulong> UsedItem_UID_List;
	
	UIFilledSprite ExpBar;
	UIFilledSprite AddExpBar;
	
	/// <summary>
	/// Experience the slotted items would grant. UpdateAddExp sums it, and StartComposite refuses
	/// to send while it is 0.
	/// </summary>
	double AddExp=0;
	/// <summary>
	/// Count of filled slots, used as the multiplier for the gold cost.
	/// </summary>
	int UsedItemNum;

	public static CompositePage instance;
	private int EventNetWorkID = 0;
	private int EventItemBackpackID = 0;
	private int EventChoiceResID = 0;
	
	GameObject AvatarPet;
	
	/// <summary>
	/// Label prefix taken from the label's authored text in Awake. Cost figures are appended to it,
	/// so the prefix survives each redraw.
	/// </summary>
	string MoneyCost;
	int Money;
	
	int ToLV=0;
	
	public GameObject EvolutionPage;
	
	ItemList ItemList_UI;
	PetData OrgPetData;
	
	/// <summary>
	/// Update does nothing unless this is true. AddLV counts the levels the animation has passed
	/// since OrgLV.
	/// </summary>
	bool StartUpdate=false;
	int OrgLV;
	int NewLV;
	/// <summary>
	/// The New* fields hold the stat gains between the current and the predicted level, set in
	/// SetInfo. The Org* fields are the base values reread by RenewData.
	/// </summary>
	int OrgHP, NewHP;
	int OrgHeal, NewHeal;
	int OrgDamage, NewDamage;
	int OrgDefense, NewDefense;
	
	int MaxLV;
	int AddLV;
	int OrgPetID;
	/// <summary>
	/// Share of the current level's requirement the pet already held, set in NumberRun.
	/// </summary>
	float FullExp;
	
	string HP_Key,Heal_Key,Damage_Key,Defense_Key;
	string ExpString;
	
	bool m_bWaitingFlag = false;
	
	/// <summary>
	/// Cancels the three subscriptions made in Awake, using their stored IDs, so the handlers are
	/// not invoked after the page is gone.
	/// </summary>
	private void OnDestroy()
	{
		Singleton<EventSystemMgr>.instance().CancelEvent(EventNetWorkID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventItemBackpackID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventChoiceResID);
		Name_UI=null;
		Exp_UI=null;
		LV_UI=null;
		ToLV_UI=null;
		ToLVMax_UI=null;
		HP_UI=null;
		ToHP_UI=null;
		ExtendHP_UI=null;
		Heal_UI=null;
		ToHeal_UI=null;
		ExtendHeal_UI=null;
		Damage_UI=null;
		ToDamage_UI=null;
		ExtendDamage_UI=null;
		Defense_UI=null;
		ToDefense_UI=null;
		ExtendDefense_UI=null;
		MoneyCost_UI=null;
		
		StartButton =null ;
		this.ShowPage = null;
		
		Icon_UI=null;
		Quality_UI=null;
		Job_UI=null;
		
		for(int i=0;i<Const.Max_Star_Num;++i)
		{
			StarPic[i] = null;
		}
		
		for(int i =0;i<Const.MaxCompositeNum;++i)
		{
			UsedItem_UI_List = null;
			UsedItem_UID_List = null;
		}
		
		ExpBar = null;
		AddExpBar = null;
		
		instance = null;
		
		AvatarPet = null;
		ItemList_UI = null;
		OrgPetData = null;
	}
    /// <summary>
    /// Resolves every widget by scene object name, so those objects must exist and be active at
    /// wake time. GameObject.Find skips inactive objects, and a miss throws at GetComponent.
    /// </summary>
    void Awake()
    {
        instance = this;
        Name_UI = GameObject.Find("Label_Composite_Name").GetComponent<UILabel> ();
		LV_UI = GameObject.Find ("Label_Composite_LV").GetComponent<UILabel> ();
		ToLV_UI = GameObject.Find ("Label_Composite_ToLV").GetComponent<UILabel> ();
		ToLVMax_UI = GameObject.Find ("Label_Composite_ToLVMax").GetComponent<UILabel> ();
        HP_UI = GameObject.Find("Label_Composite_HP").GetComponent<UILabel>();
		ToHP_UI = GameObject.Find ("Label_Composite_ToHP").GetComponent<UILabel> ();
		ExtendHP_UI = GameObject.Find ("Label_Composite_ExtendHP").GetComponent<UILabel> ();
        Heal_UI = GameObject.Find("Label_Composite_Heal").GetComponent<UILabel>();
		ToHeal_UI = GameObject.Find ("Label_Composite_ToHeal").GetComponent<UILabel> ();
		ExtendHeal_UI = GameObject.Find ("Label_Composite_ExtendHeal").GetComponent<UILabel> ();
        Damage_UI = GameObject.Find("Label_Composite_Damage").GetComponent<UILabel>();
		ToDamage_UI = GameObject.Find ("Label_Composite_ToDamage").GetComponent<UILabel> ();
		ExtendDamage_UI = GameObject.Find ("Label_Composite_ExtendDamage").GetComponent<UILabel> ();
        Defense_UI = GameObject.Find("Label_Composite_Defense").GetComponent<UILabel>();
		ToDefense_UI = GameObject.Find ("Label_Composite_ToDefense").GetComponent<UILabel> ();
		ExtendDefense_UI = GameObject.Find ("Label_Composite_ExtendDefense").GetComponent<UILabel> ();
		Exp_UI = GameObject.Find("Label_Composite_Exp").GetComponent<UILabel>();

        ExpBar = GameObject.Find("Sprite_Composite_Exp").GetComponent<UIFilledSprite>();
        AddExpBar = GameObject.Find("Sprite_Composite_AddExp").GetComponent<UIFilledSprite>();
        Icon_UI = GameObject.Find("Label_Composite_Icon").GetComponent<UISlicedSprite>();
        Quality_UI = GameObject.Find("Sprite_Composite_Quality").GetComponent<UISprite>();
        Job_UI = GameObject.Find("Sprite_Composite_Job").GetComponent<UISprite>();
        MoneyCost_UI = GameObject.Find("Label_MoneyCost").GetComponent<UILabel>() ;	
		// Keeps the label's authored text as the fixed prefix for every cost display.
		MoneyCost = MoneyCost_UI.text;

		StartButton= GameObject.Find ("Button_Start_Composite");
		
		// Star objects use a 0-based suffix, Sprite_Composite_Star0 upward, and start hidden until
		// SetInfo enables them.
		StarPic=new List<GameObject>(Const.Max_Star_Num);
		for(int i=0;i<Const.Max_Star_Num;++i)
		{
			StarPic.Add(GameObject.Find("Sprite_Composite_Star"+i));
			StarPic[i].SetActive(false);
		}
		
		UsedItem_UI_List = new List<ItemIconUnit>(Const.MaxCompositeNum);
		UsedItem_UID_List = new List<ulong>(Const.MaxCompositeNum);
    	// Each slot's icon sits under an object named Icon_Composite_ plus the slot index. Every
    	// UID starts at 0, meaning empty.
    	for(int i =0;i<Const.MaxCompositeNum ;++i)
    	{
			UsedItem_UI_List.Add(GameObject.Find("Icon_Composite_"+i).transform.FindChild("ItemIcon").GetComponent<ItemIconUnit>());
			UsedItem_UID_List.Add(0);
		}
		
		ItemList_UI = GameObject.Find("CompositeGrid").GetComponent<ItemList>();
		
		EventNetWorkID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork,CompositPageNetWorkProcess);
		EventItemBackpackID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Server_Updated_ItemBackpack,UpdateItemList);
		EventChoiceResID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, ReceiveChoice);
	}
	
	/// <summary>
	/// args[0] is the dialog tag and args[1] the answer. Only a confirmed ToEvolutionPage choice
	/// refreshes item counts and opens EvolutionPage.
	/// </summary>
	void ReceiveChoice(string eventName, params object[] args)
	{
		string strTag = (string)(args[0]);
		bool bCheck = (bool)(args[1]);
		
		if(strTag == "ToEvolutionPage")
		{
			if(bCheck == true)
			{
				PetTeamManager.instance.UpdateItemCount();
				EvolutionPage.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// args[0] names the reply. Other names fall through the switch without effect.
	/// </summary>
	void CompositPageNetWorkProcess(string eventName, params object[] args)
	{
		string strFunctionName = (string)args[0] ;
		switch(strFunctionName)
		{
		case "UpdateCompositeInfo":
		{
			// On success this resets every slot, the count, the cost text and the added-experience
			// bar, shows ShowPage and closes the loading overlay.
			for(int i =0;i<Const.MaxCompositeNum ;++i)
			{
				UsedItem_UI_List[i].UID = UsedItem_UID_List[i] = 0;
			}
			UsedItemNum=0;
			
			MoneyCost_UI.text = MoneyCost+"0";
			
			AddExpBar.fillAmount=0f;
			
			ShowPage.SetActive(true);
			
			SetWaitingFlag(false);
		}
		break;
			
		// On failure the slots stay filled. The overlay closes, and the start button that
		// StartComposite hid comes back.
		case "CompositeError":
		{
			SetWaitingFlag(false);
			
			StartButton.SetActive(true);
		}
		break;
		}
	}
	
	/// <summary>
	/// FullExp becomes the pet's current experience over its level requirement, e.g. 30 of 120
	/// gives 0.25. AddLV resets and base stats are reread at OrgLV. OrgLV, NewLV, the stat keys and
	/// the New* gains must already be set by SetInfo.
	/// </summary>
	public void NumberRun()
	{
		PetData SelectedPetData = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
		
		FullExp = (float)(SelectedPetData.Exp)/(float)EntityManager.getTableKeyValue (
			"Lvup_Exp", SelectedPetData.LV, ExpString, SelectedPetData.ID);
		
		AddLV=0;
		RenewData();
		
		StartUpdate = true;
	}
	
	/// <summary>
	/// Reads base stats at OrgLV with the table keys cached by SetInfo. Update adds the animated
	/// share of each gain onto these.
	/// </summary>
	void RenewData()
	{
		//狀態
		OrgHP = EntityManager.getTableKeyValue ("Pet_HP", OrgLV, HP_Key, OrgPetID);
		OrgHeal= EntityManager.getTableKeyValue ("Pet_Heal", OrgLV, Heal_Key, OrgPetID);
		OrgDamage= EntityManager.getTableKeyValue ("Pet_Damage", OrgLV, Damage_Key, OrgPetID);
		OrgDefense= EntityManager.getTableKeyValue ("Pet_Defense", OrgLV, Defense_Key, OrgPetID);	
	}
	
	/// <summary>
	/// Each frame adds 0.05 to the bar, so a level takes roughly 20 frames. Once the bar reaches 1
	/// it wraps to 0, and the shown level goes up by one.
	/// </summary>
	void Update()
	{
		if(StartUpdate == false){	return; }
		
		if(ExpBar.fillAmount >= 1)
		{
			ExpBar.fillAmount=0;
			AddLV++;
			LV_UI.text = (OrgLV+AddLV).ToString() + "/" + MaxLV.ToString(); 
		}
		else
		{
			ExpBar.fillAmount += 0.05f;
		}
		
		int iPercent = (int)(ExpBar.fillAmount * 100);
		Exp_UI.text = "EXP" + iPercent.ToString() + "%";
		
		// Progress ratio used to split each gain into shown and remaining parts. Example: AddLV 1,
		// fill 0.5, NewLV-OrgLV 2 and FullExp 0.25 give 1.5/2.25, about 0.67. With NewHP 90, the
		// label shows OrgHP+60 and (+30).
		float Percent = ((float)AddLV+ExpBar.fillAmount)/((float)NewLV-OrgLV+FullExp);
		
		int Now;
		Now = (int)((float)NewHP*(Percent));
		HP_UI.text=(OrgHP+Now).ToString();
		ExtendHP_UI.text="(+"+(NewHP-Now).ToString()+")";
		
		Now = (int)((float)NewHeal*(Percent));
		Heal_UI.text=(OrgHeal+Now).ToString();
		ExtendHeal_UI.text="(+"+(NewHeal-Now).ToString()+")";
		
		Now = (int)((float)NewDamage*(Percent));
		Damage_UI.text=(OrgDamage+Now).ToString();
		ExtendDamage_UI.text="(+"+(NewDamage-Now).ToString()+")";
		
		Now = (int)((float)NewDefense*(Percent));
		Defense_UI.text=(OrgDefense+Now).ToString();
		ExtendDefense_UI.text="(+"+(NewDefense-Now).ToString()+")";
		
		// Stops once the shown level reaches NewLV and the bar reaches FullExp or fills. It then
		// redraws the real values through UpdateAddExp and reshows the start button.
		if((float)(OrgLV+AddLV) >= (float)NewLV)
		{
			if(ExpBar.fillAmount >= (float)FullExp || ExpBar.fillAmount >= 1f)
			{
				UpdateAddExp();
				StartUpdate = false;
				StartButton.SetActive(true);
			}	
			
		}
	}
	
	/// <summary>
	/// Rebuilds the item grid whenever the server reports a backpack change.
	/// </summary>
	void UpdateItemList(string eventName, params object[] args)
	{
		ItemList_UI.UpdateList();
	}
	
	/// <summary>
	/// Each time the page opens, every slot is emptied, the preview and cost are redrawn from the
	/// pet's own experience, and the backpack new-item tip is cleared.
	/// </summary>
	void OnEnable()
	{
		UsedItemNum=0;
		for(int i =0;i<Const.MaxCompositeNum;++i)
		{
			UsedItem_UI_List[i].UID = 0;
			UsedItem_UID_List[i] = 0;
		}
		
		UpdateAddExp();
		MoneyCost_UI.text = MoneyCost+"0";
		
		Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.ProbBackPack, false);
	}
	
	public void CloseBlack()
	{
		UpdateAddExp();
		StartButton.SetActive(true);
	}
	
	/// <summary>
	/// Predicts the level reached with the pet's experience plus AddExp and fills the level, stat,
	/// icon, star, quality and job displays. It also caches the table keys, OrgLV, NewLV and the
	/// New* gains that NumberRun and Update read later.
	/// </summary>
	void SetInfo()
    {
		// 武奇PET詳細資料 PetData 結構 
		PetData Data = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
		int ID = Data.ID;
		int LV = Data.LV;
		
		// Experience after feeding, e.g. 50 held plus 130 from items gives 180.
		int remainExp = Data.Exp + (int)AddExp;        
		int remainExpTmp = remainExp;   
		
		
		int iStar = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", ID);
		int iPetTensei = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ID);
		int Now;
		int Next;
		
		// 天花板等級
		MaxLV = ToLV = EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", ID);
		
		HP_Key = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Hp", ID);
		Heal_Key = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Heal", ID);
		Damage_Key = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Damage", ID);
		Defense_Key= EntityManager.Instance.PetTable.ReadField_AsString("Pet_Defense", ID);
		ExpString = EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp",ID);
		
		//經驗
		int totalExp = 0 , nextExp=0;
		float addExpPercent = 0.0f;
		// Adds up requirements from the current level upward and stops at the first level whose
		// running total reaches remainExp. Example: LV 5 needs 100 and LV 6 needs 120, with
		// remainExp 180. At i=5 the total is 100, and remainExpTmp drops to 80. At i=6 the total
		// is 220, so ToLV is 6.
		for(int i = LV ; i < MaxLV ; ++i)
		{
			nextExp = EntityManager.getTableKeyValue("Lvup_Exp", i, ExpString, ID);
			
			totalExp += nextExp;
			
			if(totalExp >= remainExp)
			{
				ToLV = i;

				break;
			}

			remainExpTmp -= nextExp;
		}
		
		// When a level-up is predicted, the current bar empties, because the added bar then shows
		// progress inside the new level.
		if (ToLV != LV)
		{
			ExpBar.fillAmount=0f;
		}
		
		OrgLV = LV;
		NewLV = ToLV;
		
		OrgPetID = ID;
		
		// In the example, 80 of 120 gives about 0.67, clamped to at most 1. If the loop never
		// runs, nextExp stays 0, but ToLV then equals MaxLV and the branch below does not use this
		// ratio.
		addExpPercent = (float)remainExpTmp / (float)nextExp;
		if(addExpPercent > 1){	addExpPercent = 1;}
		
		// At the cap there is no next level to fill, so the text and the added bar both show zero.
		if(ToLV == MaxLV)
		{
			Exp_UI.text = "EXP"+"0%";
			
			AddExpBar.fillAmount = 0f;
		}
		else
		{
			Exp_UI.text = "EXP"+((int)(addExpPercent * 100f )).ToString()+"%";
			AddExpBar.fillAmount = addExpPercent;
		}
		
		Name_UI.text = EntityManager.Instance.PetTable.ReadField_AsString("Name", ID);
        LV_UI.text = LV.ToString()+"/"+MaxLV.ToString();
		ToLV_UI.text = ToLV.ToString();
		ToLVMax_UI.text = "/"+MaxLV.ToString();
		
		// Each stat is read at the current and the predicted level. The difference is kept for
		// Update's animation.
		Now = EntityManager.getTableKeyValue ("Pet_HP", LV, HP_Key, ID);
        HP_UI.text = Now.ToString();
		Next = EntityManager.getTableKeyValue ("Pet_HP", ToLV, HP_Key, ID);
		ToHP_UI.text = Next.ToString();
		NewHP = Next - Now;
		ExtendHP_UI.text = "(+" + NewHP.ToString() +")";
		
		Now = EntityManager.getTableKeyValue ("Pet_Heal", LV, Heal_Key, ID);
        Heal_UI.text = Now.ToString();
		Next = EntityManager.getTableKeyValue ("Pet_Heal", ToLV, Heal_Key, ID);
		ToHeal_UI.text = Next.ToString();
		
		NewHeal = Next - Now;
		ExtendHeal_UI.text = "(+" + NewHeal.ToString() + ")";
		
		Now = EntityManager.getTableKeyValue ("Pet_Damage", LV, Damage_Key, ID);
        Damage_UI.text = Now.ToString();
		Next = EntityManager.getTableKeyValue ("Pet_Damage", ToLV, Damage_Key, ID);
		ToDamage_UI.text = Next.ToString();
		NewDamage = Next - Now;
		ExtendDamage_UI.text = "(+" + NewDamage.ToString()+ ")";
		
		Now = EntityManager.getTableKeyValue ("Pet_Defense", LV, Defense_Key, ID);
        Defense_UI.text = Now.ToString();
		Next = EntityManager.getTableKeyValue ("Pet_Defense", ToLV, Defense_Key, ID);
		ToDefense_UI.text = Next.ToString();
		NewDefense = Next - Now;
		ExtendDefense_UI.text = "(+" + NewDefense.ToString()+ ")";
		
		
		
		
		Icon_UI.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", ID); 
		
		bool IsActiveFlag;
		// Enables the first iStar star sprites and hides the rest, e.g. iStar 3 enables indices 0,
		// 1 and 2.
		for(int i = 0; i < Const.Max_Star_Num; i++)
		{
			if(iStar > i)
			{	IsActiveFlag = true;}
			else
			{	IsActiveFlag = false;}
			
			StarPic[i].SetActive(IsActiveFlag);
		}
		
		// Quality 1 hides the badge, and 2 to 6 pick a badge sprite and prefix the name with a
		// color tag. Any other value keeps the badge visible with its previous sprite.
		Quality_UI.enabled = true;
		switch(iPetTensei)
		{
		case 1:
		{
			Quality_UI.enabled = false;
		}
		break;
		case 2:
		{
			Quality_UI.spriteName = "Icon_Tensei_B02";
			
			Name_UI.text = "[ADFF2F]"+Name_UI.text;
		}
		break;
		case 3:{
			Quality_UI.spriteName = "Icon_Tensei_B03";
			
			Name_UI.text = "[87CEFA]"+Name_UI.text;
		}
		break;
		case 4:
		{
			Quality_UI.spriteName = "Icon_Tensei_B04";
			
			Name_UI.text = "[FFFF00]"+Name_UI.text;
		}
		break;
		case 5:
		{
			Quality_UI.spriteName = "Icon_Tensei_B05";
			
			Name_UI.text = "[9370DB]"+Name_UI.text;
		}
		break;
		case 6:
		{
			Quality_UI.spriteName = "Icon_Tensei_B06";
			
			Name_UI.text = "[EE82EE]"+Name_UI.text;
		}
		break;
		}
		
		// Job values 1 to 4 choose the job sprite. Other values leave it unchanged.
		switch(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", ID))
		{
		case 1:
		{
			Job_UI.spriteName = "Common_Partner_Property13";
		}
		break;
		case 2:
		{
			Job_UI.spriteName = "Common_Partner_Property10";
		}
		break;
		case 3:
		{
			Job_UI.spriteName = "Common_Partner_Property11";
		}
		break;
		case 4:
		{
			Job_UI.spriteName = "Common_Partner_Property12";
		}
		break;
		}
	}
	
	/// <summary>
	/// Recomputes AddExp from the filled slots and draws the current and added bars within the
	/// current level, then calls SetInfo for the full preview. Every slot change and the end of the
	/// animation pass through here.
	/// </summary>
	public void UpdateAddExp()
	{
		PetData Data = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
		
		int ItemID=0;
		int Job=0;
		int tExpFullLevel=0;
		double ExpValue=0;
		
		int SelPetJob = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", Data.ID);
		
		// Experience needed to finish the current level, used as the denominator for both bars.
		tExpFullLevel = EntityManager.getTableKeyValue("Lvup_Exp",Data.LV,EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp", Data.ID),Data.ID) ;
		
		// 清空所有增加經驗質
    	AddExp = 0;
    	
		foreach(ulong tUID in UsedItem_UID_List)
		{
			// Empty slots and items whose type is not eItemType.Item add nothing.
			if(tUID == 0) continue;
			
			ItemID = System.Convert.ToInt32(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(tUID).Get("ItemID"));
			if(Singleton<ItemMgr>.instance().GetItemTypeByItemID(ItemID) != eItemType.Item ) continue;
			
			ExpValue = EntityManager.Instance.ItemTable.ReadField_AsFloat("Item_exp",ItemID);
			Job = EntityManager.Instance.ItemTable.ReadField_AsInt("Item_Profession",ItemID);
			
			// 餵武奇的種類
			if(Job == 5 || Job == SelPetJob)
			{
				ExpValue = ExpValue * Const.Item_Addition;
			}
				
				// 加值
    		AddExp += ExpValue;
		}
		
		if(tExpFullLevel != 0)
		{
			// Integer percentage: 30 of 120 shows EXP25% and a bar at 0.25. With AddExp 60
			// floored, the added bar sits at 0.75.
			Exp_UI.text = "EXP" + ((Data.Exp * 100) / tExpFullLevel).ToString() + "%";
			ExpBar.fillAmount = (float)Data.Exp / (float)tExpFullLevel;
			AddExp = System.Math.Floor(AddExp);
			if(AddExp != 0)
			{
				AddExpBar.fillAmount = ( Data.Exp + (float)AddExp ) / tExpFullLevel;
			}
			else 
			{
				AddExpBar.fillAmount = 0 ;
			}
		}
		else 
		{
			// A zero requirement blanks the text and both bars instead of dividing by it.
			Exp_UI.text = "EXP0%";
			ExpBar.fillAmount = 0f ;		
			AddExpBar.fillAmount = 0f ;
		}
		
		SetInfo();
	}

    /// <summary>
    /// Toggles an item. If its UID is already in a slot, it is removed with a false change event.
    /// Otherwise it takes the first empty slot with a true event. If it matched no slot and none
    /// was empty, a no-empty-slot message appears. The cost is redrawn in every case.
    /// </summary>
    public void SetUsedItem(ulong UID)
    {
		int EmptyIndex=-1;
		bool IsAllUsed = true;
		
		PetData Data = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
		
		for(int i =0;i< Const.MaxCompositeNum ;++i)
    	{
			if(UsedItem_UID_List[i] == UID)
			{
				// 通知移除保留道具
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_EquipItem_Change, UID, false);
				
				UsedItem_UI_List[i].UID = UsedItem_UID_List[i] = 0;
				
				UsedItemNum-=1;
				
				// Keeps the count from going below zero.
				if(UsedItemNum < 0)
					UsedItemNum = 0;
				
				UpdateAddExp();
				
				UpdateMoneyUI(Data);
				
				return;
			}
			
			if(EmptyIndex==-1 && UsedItem_UID_List[i] == 0)
			{
				IsAllUsed = false;
				
				EmptyIndex = i;
			}
		}
		
		if(EmptyIndex != -1)
		{
			UsedItem_UI_List[EmptyIndex].UID = UsedItem_UID_List[EmptyIndex] = UID;
			
			UsedItemNum+=1;
			
			UpdateAddExp();
			
			// 通知保留道具更新
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_EquipItem_Change, UID, true);
		}
		
		if(IsAllUsed == true)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,StringMap.instance().Get("Pet_No_Empty_Slot"));
		}
		
		UpdateMoneyUI(Data);
	}
	
	/// <summary>
	/// Cost is the level's Lvup_Gold value times the filled slot count, e.g. 200 with 3 items gives
	/// 600. A color tag marks it when it exceeds the player's money.
	/// </summary>
	void UpdateMoneyUI(PetData Data)
	{
		Money = EntityManager.getTableKeyValue("Lvup_Gold",Data.LV,EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp", Data.ID),Data.ID) * UsedItemNum;

    	if(Money < 0)
    	{
    		Money = 0 ;
    	}
		
		if(Money > Singleton<PlayerInfo>.instance().PlayerGameMoney)
		{
			MoneyCost_UI.text = "[FF0000]"+MoneyCost+Money.ToString();
		}
		else
		{
			MoneyCost_UI.text = MoneyCost+Money.ToString();
		}
	}
	
    /// <summary>
    /// Checks the level cap, then pending experience, then affordability, showing a message and
    /// stopping at the first failure. Otherwise it sends the UIDs and cost, raises the overlay and
    /// hides the button until CompositeError, CloseBlack or the end of the animation shows it
    /// again.
    /// </summary>
    public void StartComposite()
    {
		OrgPetData = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
		if(OrgPetData.LV == EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv",OrgPetData.ID))
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,StringMap.instance().Get("Pet_LV_Max"));
    		return;
		}
		
    	if(AddExp == 0)
    	{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,StringMap.instance().Get("Pet_No_Item"));
    		return;
    	}
    	
		if(Money > Singleton<PlayerInfo>.instance().PlayerGameMoney)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Msg_Money_Not_Enough"));
			
			return;
		}
    	
		Singleton<PataponNetwork>.instance().Net_StartCompositing( ProcessingInfo.instance.PetUID, UsedItem_UID_List, Money);
		
		SetWaitingFlag(true);
		
		StartButton.SetActive(false);
    }	
	
	
	
	#region WaitingFlag
	/// <summary>
	/// True restarts the delayed-open coroutine, so only one pending open exists. False cancels any
	/// pending open and closes the overlay.
	/// </summary>
	void SetWaitingFlag(bool Flag)	
	{
		m_bWaitingFlag = Flag;
		
		Debug.Log("Composite SetWaitingFlag=" + Flag);
		if(Flag)
		{
			StopCoroutine("DelayOpenLoadingUI");
			StartCoroutine("DelayOpenLoadingUI", 0.1f);	
		}else
			CloseLoadingUI();
	}
	
	/// <summary>
	/// Waiting first means a reply that arrives within DelayTime never shows the overlay, since
	/// CloseLoadingUI stops this coroutine before it opens it.
	/// </summary>
	IEnumerator DelayOpenLoadingUI(float DelayTime)
	{
		// 延遲開啟網路等待中 DelayTime 秒
		yield return new WaitForSeconds(DelayTime);
		// 開啟網路等待中
		Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty);
	}
	
	void CloseLoadingUI()
	{
		// 停止 延遲開啟網路等待中 協程
		StopCoroutine("DelayOpenLoadingUI");
		// 關閉網路等待中
		Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty);
	}
       #endregion
}
