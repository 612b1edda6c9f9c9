/*
 * Shows the materials and gold needed to evolve the pet whose UID is in ProcessingInfo, marks the
 * slots the player lacks, and sets ItemEnought and MoneyEnought. It refreshes on enable and on
 * Event_UpdateEvolutionInfo. A network reply of "UpdateEvolutionInfo" closes the loading indicator
 * and shows ShowPage, which is hidden again on disable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EvolutionPage : MonoBehaviour {
	
	public static EvolutionPage instance;
	
	private List<ItemIconUnit> UsedItem_UI_List;
	public GameObject CloseButton;
	public GameObject ShowPage;
	private GameObject StartButton;
	
	private UILabel MoneyCost_UI;
	private string MoneyCost;
	
	public bool MoneyEnought;
	public bool ItemEnought;
	
	private float ShowTime = 3.0f;
	
	void OnDestroy() {
		CloseButton = null;
		ShowPage = null;
		StartButton = null;
		MoneyCost_UI = null;

		UsedItem_UI_List = null;

		instance = null;
	}
	
	void Awake()
	{
		instance = this;
		// Slots are found by name with indices 0 to MaxEvolutionNum - 1, each paired with its
		// count label.
		UsedItem_UI_List = new List<ItemIconUnit>(Const.MaxEvolutionNum);
		for(int i = 0 ; i< Const.MaxEvolutionNum; i++)
		{
			ItemIconUnit mItem = GameObject.Find("Icon_Evolution" + i.ToString()).GetComponent<ItemIconUnit>();
			mItem.ItemNum_UI =GameObject.Find("Label_Evolution_Num" + i.ToString()).GetComponent<UILabel>(); 
			mItem.ItemNum = 0;
			UsedItem_UI_List.Add(mItem);
			
		}
		
		StartButton = GameObject.Find("Button_StartCvolution");
		
		MoneyCost_UI = transform.FindChild("Label_MoneyCost").GetComponent<UILabel>();
		// The label's initial text is kept as a prefix, and the cost is later written after it.
		MoneyCost = MoneyCost_UI.text;
		
		// 註冊网络通讯返回事件
		EventSystemMgr.instance().RegisterEvent( Const.Event_Receive_NetWork, EvolutionNetWorkProcess );
		
		EventSystemMgr.instance().RegisterEvent( Const.Event_UpdateEvolutionInfo, EvolutionInfoUpdate );
	}
	
	private void EvolutionNetWorkProcess(string eventName, params object[] args)
	{
		
		string NetCommand = (string)args[0];
		switch(NetCommand)
		{
		case "UpdateEvolutionInfo":
			//關閉轉圈圈
			LoadingMgr.instance().CloseLoadingUI(string.Empty, null);
			
			ShowPage.SetActive(true);
			
			break;
		}
	}
	
	private void EvolutionInfoUpdate(string eventName, params object[] args)
	{
			
			UpdateItemInfo();
			
			StartButton.SetActive(true);
	
	}
	
	void OnEnable()
	{
		UpdateItemInfo();
	}
	
	void OnDisable()
	{
		ShowPage.SetActive(false);
	}
	
	private void UpdateItemInfo()
	{
		// 取得进化需要的材料
			PetData mPetInfo = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
			string strNeed;
			int ID, NUM;
			int i;
		
			// 開始按鈕
			StartButton.SetActive(true);
		
			// Evolution_Need lists "itemID|count" pairs separated by ';'. For "101|2;205|1", slot
			// 0 shows item 101 x2 and slot 1 shows item 205 x1, and each pair is checked against
			// PetTeamManager.ItemNumberCount.
			strNeed = EntityManager.Instance.PetTable.ReadField_AsString("Evolution_Need", mPetInfo.ID );
		
		
		// With no requirement, every slot and the cost text are cleared; the two Enought flags
		// keep their previous values in this branch.
		if(strNeed == string.Empty)
		{
			foreach(ItemIconUnit i2 in UsedItem_UI_List)
			{
				i2.ItemID = 0;
				i2.ItemNum = 0;
			}
			MoneyCost_UI.text = string.Empty;
			
		}
		else
		{
			
			// Enable is reset to true so a shortage marked for an earlier pet does not carry over.
			foreach(ItemIconUnit i2 in UsedItem_UI_List)
			{
				i2.ItemID = 0;
				i2.ItemNum = 0;
				i2.Enable = true;
			}
		
			
			ItemEnought = true;
			i=0;
			foreach(string s2 in strNeed.Split(';'))
			{
				string[] tmp = s2.Split('|');

				int value;
				value = Convert.ToInt32(tmp[0]);
				UsedItem_UI_List[i].ItemID = value;
				ID = value;
				value = Convert.ToInt32(tmp[1]);
				UsedItem_UI_List[i].ItemNum = value;
				NUM = value;
				if((!PetTeamManager.instance.ItemNumberCount.ContainsKey(ID) || PetTeamManager.instance.ItemNumberCount[ID] < NUM))
				{
					ItemEnought = UsedItem_UI_List[i].Enable = false;
				}
				
				i++;
			}
			
			// The cost is three times the level-up gold value looked up at one below the pet's max
			// level. This local shadows the field, so this.MoneyCost below is the label prefix.
			int MoneyCost = 0;
			// 取得花費數量
			MoneyCost = EntityManager.getTableKeyValue(
				"Lvup_Gold",
				EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", mPetInfo.ID )-1,
				EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp",mPetInfo.ID),
				mPetInfo.ID ) * 3;
			// 確認是否足夠
			if(MoneyCost > PlayerInfo.instance().PlayerGameMoney)
			{
				// The NGUI colour tag turns the text red when the player cannot afford the cost.
				MoneyCost_UI.text = "[FF0000]" + this.MoneyCost + MoneyCost.ToString();
				MoneyEnought = false;
			}
			else
			{
				MoneyCost_UI.text = this.MoneyCost + MoneyCost.ToString();
				MoneyEnought = true;
			}
		}
	}
}
