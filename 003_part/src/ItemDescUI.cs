using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemDescUI : MonoBehaviour {
	public GameObject ResetAdditionBtn;
	public bool ShowUnEquipBtn = false; //顯示卸裝備按鈕
	private ulong m_SlotItemUID;
	private int m_iItemID;
	private UILabel[] m_UILabels;
	private string m_strItemDesc;
	private UISlicedSprite[] m_listUISlicedSprite;
	private bool m_bIsShowEqStrength = false; //顯示強化按鈕旗標
	private GameObject EqStrengthBtn = null;
	private GameObject UnEquipBtn = null;
	private GameObject ChangeEquipBtn = null;
	private UISprite IconOutLine1 = null;
	private UISprite IconOutLine2 = null;
	private UIAtlas m_Atlas1004 = null;
	private UIAtlas m_Atlas1011 = null;
	private int EventGameMoneyID = 0;
	private int EventUpdateItemDescID = 0;
	private int EventChoiceResID = 0;
	private int EventClearCacheID = 0;

	private bool bCacheValid;
	
	void Awake() {
		m_UILabels = this.gameObject.transform.GetComponentsInChildren<UILabel>();
		m_listUISlicedSprite = this.gameObject.transform.GetComponentsInChildren<UISlicedSprite>();
		EqStrengthBtn = GameObject.Find("Button_EqStrength");
		UnEquipBtn = GameObject.Find("Button_UnEquip");
		ChangeEquipBtn = GameObject.Find("Button_EqCompare");
		foreach (UISlicedSprite uisprite in m_listUISlicedSprite) {
			if (uisprite.name == "ItemIcon") {
				m_Atlas1004 = uisprite.atlas;
				IconOutLine1 = NGUITools.AddWidget<UISprite>(this.gameObject);
				IconOutLine1.atlas = m_Atlas1004;
				IconOutLine1.spriteName = "Icon_Normal";
				IconOutLine1.transform.position = uisprite.transform.position;
				IconOutLine1.transform.localScale = new Vector3(80, 80, 1);
				IconOutLine1.depth = uisprite.depth + 1;
				IconOutLine1.name = "OutLine1";
				IconOutLine1.enabled = false;
			}
			if (uisprite.name == "ItemIcon2") {
				m_Atlas1011 = uisprite.atlas;
				IconOutLine2 = NGUITools.AddWidget<UISprite>(this.gameObject);
				IconOutLine2.spriteName = "Icon_Normal";
				IconOutLine2.transform.position = uisprite.transform.position;
				IconOutLine2.transform.localScale = new Vector3(80, 80, 1);
				IconOutLine2.depth = uisprite.depth + 1;
				IconOutLine2.name = "OutLine2";
				IconOutLine2.enabled = false;
			}
		}
		if (IconOutLine2 != null) {
			IconOutLine2.atlas = m_Atlas1004;
		}
	}

	// Use this for initialization
	void Start () {
		EventGameMoneyID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Set_GameMoney, ItemChange);
		EventUpdateItemDescID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UpdateItemDesc, UpdateItemDesc);
		EventChoiceResID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, ReceiveChoice);
		EventClearCacheID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_ClearDescUI_Cache, ClearCache);
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnDestroy() {
		Singleton<EventSystemMgr>.instance().CancelEvent(EventGameMoneyID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventUpdateItemDescID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventChoiceResID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventClearCacheID);
		m_listUISlicedSprite = null;
		m_UILabels = null;
		EqStrengthBtn = null;
		UnEquipBtn = null;
		m_Atlas1004 = null;
		m_Atlas1011 = null;
		IconOutLine1 = null;
		IconOutLine2 = null;
		ResetAdditionBtn = null;
	}

	void OnEnable() {
	}
			
	void ItemChange(string EventName, params object[] args) {
		if(this.gameObject.activeInHierarchy == false) {
			return;
		}

		this.gameObject.SetActive(false);
	}

	void UpdateItemDesc(string EventName, params object[] args) {
		if(this.gameObject.activeInHierarchy == false) {
			return;
		}

		SetUIInfo();
		ShowAnimation();

		bCacheValid = false;
	}

	void ReceiveChoice(string EventName, params object[] args) {
		if(this.gameObject.activeInHierarchy == false) {
			return;
		}

		string strFunctionName = (string)args[0];

		//沒按下的話
		bool bCheck = (bool)args[1];
		if(bCheck == false) {
			return;
		}
		
		//裝備洗練
		switch(strFunctionName) { 
			case "Equip_Reset_Sub": 
				Singleton<PataponNetwork>.instance().Net_Equip_Reset_Sub(m_SlotItemUID);
				break;
		}
	}

	void ClearCache(string EventName, params object[] args) {
		bCacheValid = false;
	}

	void SetItemUID(object[] Args_) {
		ulong iSlotItemUID = (ulong)Args_[0];

		//最大幅降低重復刷新的可能
		if(bCacheValid == true && iSlotItemUID == m_SlotItemUID) {
#if UNITY_EDITOR
			Debug.Log("ItemDescUI-skipped");
#endif
			return;
		}

		bCacheValid = true;

		m_SlotItemUID = iSlotItemUID;
		m_bIsShowEqStrength = false;
		bool bCheck;
		if(Args_.GetLength(0) > 1 && (bool.TryParse((Args_[1]).ToString(), out bCheck) == true)) {
			m_bIsShowEqStrength = bCheck;
		}	
		
		SetUIInfo();
	}

	void SetItemID(object[] Args_) {
		m_SlotItemUID = 0;
		int iItemID = (int)Args_[0];

		//最大幅降低重復刷新的可能
		if(bCacheValid == true && iItemID == m_iItemID) {
#if UNITY_EDITOR
			Debug.Log("ItemDescUIg-skipped");
#endif
			return;
		}

		bCacheValid = true;
		
		m_iItemID = iItemID;
		m_bIsShowEqStrength = false;
		bool bCheck;
		if(Args_.GetLength(0) > 1 && (bool.TryParse((Args_[1]).ToString(), out bCheck) == true)) {
			m_bIsShowEqStrength = bCheck;
		}
		SetUIInfo();
	}

	void SetUIInfo() {
		if(m_SlotItemUID != 0) {
			m_iItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(m_SlotItemUID);
		}

		int PetID = 0;
		SetAllLabelText(m_UILabels, m_SlotItemUID, m_iItemID);
		SetAllTexture(m_listUISlicedSprite, m_SlotItemUID, m_iItemID, out PetID);
		ShowAllButton(m_bIsShowEqStrength, m_SlotItemUID, PetID);
	}
	
	bool IsShowEquipLV() {
		eItemType eType = Singleton<ItemMgr>.instance().GetItemTypeByItemID(m_iItemID);
		if(eType == eItemType.Equit) {
			return true;
		} else {
			return false;
		}
	}

	string GetJobIcon(int iJobID_) {
		string strJobIcon = string.Empty;
		
		switch(iJobID_) {
		case 1:
			strJobIcon = "Common_Partner_Property23";
			break;
		case 2:
			strJobIcon = "Common_Partner_Property20";
			break;
		case 3:
			strJobIcon = "Common_Partner_Property21";
			break;
		case 4:
			strJobIcon = "Common_Partner_Property22";
			break;
		default:
			strJobIcon = string.Empty;
			break;
		}
		return strJobIcon;
	}
	
	string GetJobName(int iJobID_) {
		string strJobName = string.Empty;
		
		switch(iJobID_) {
		case 1:
			strJobName = StringMap.instance().Get("Power");
			break;
		case 2:
			strJobName = StringMap.instance().Get("Magic");
			break;
		case 3:
			strJobName = StringMap.instance().Get("Far");
			break;
		case 4:
			strJobName = StringMap.instance().Get("Help");
			break;
		default:
			strJobName = string.Empty;
			break;
		}
		return strJobName;
	}
	
	int GetPetIDByDBID(int iPetDBID_) {
		if(PetTeamManager.instance.PetDict.ContainsKey(iPetDBID_) == false) {
			return 0;
		}
		
		PetData petData = PetTeamManager.instance.PetDict[iPetDBID_];
		return petData.ID;
	}

	public void PetUnEquip() {
		if(m_SlotItemUID == 0) {
			return;
		}

		if((PetTeamManager.instance.EquipMap.ContainsKey(m_SlotItemUID) == false) || 
			(PetTeamManager.instance.EquipMap[m_SlotItemUID] == 0)) {
			return;
		}
		int iPetDBID = PetTeamManager.instance.EquipMap[m_SlotItemUID];
		PetTeamManager.instance.UpdateEquip(m_SlotItemUID, iPetDBID);

		foreach (UISlicedSprite uisprite in m_listUISlicedSprite) {
			if (uisprite.name == "ItemIcon2") {
				uisprite.enabled = false;
			}
		}
		if (ShowUnEquipBtn == false) {
			IconOutLine2.enabled = false;
		}
	}

	private void SetIconOutLine(UISprite Sprite, int Quality) {
		if(Sprite == null) {
			return;
		}
		
		if(Quality < 2 || Quality > 6) {
			Sprite.enabled = false;
			return;
		}

		Sprite.spriteName = Singleton<ItemMgr>.instance().GetQualitySpriteName(Quality);
		Sprite.enabled = true;
	}

	public void ResetAddition() {
		string strMsg = string.Empty;
		int iQuality = Convert.ToInt32(Singleton<ItemMgr>.instance().Get(m_iItemID, "Quality_Icon").ToString());
		if(iQuality < 2) {
			strMsg = string.Format(StringMap.instance().Get("Shop_ChkEquip_Reset_Sub_Failure"));
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strMsg);
		} else {
			int Token = Const.Equip_ResetSub_Gem[iQuality];
			strMsg = string.Format(StringMap.instance().Get("Shop_ChkEquip_Reset_Sub"), Token);
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, 
				strMsg,
				"Equip_Reset_Sub");
		}
	}

	private void SetAllLabelText(UILabel[] LabelList, ulong ItemUID, int ItemID) {
		CItemData itemData = null;
		if(ItemUID != 0) {
			itemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID);
		}
		string strTemp = string.Empty;
		eItemType itemType = Singleton<ItemMgr>.instance().GetItemTypeByItemID(ItemID);

		foreach (UILabel label in m_UILabels) {
			switch(label.name) {
			case "ItemName":
				label.text = Singleton<ItemMgr>.instance().GetColorItemName(ItemID);
				break;
			case "ItemDesc": 
				strTemp = string.Empty;
				label.text = StringMap.instance().Get("ItemDesc_Error");
				if(itemType == eItemType.Equit) {
					if(itemData != null) {
						strTemp = Singleton<ItemMgr>.instance().GetDynamicItemDesc(itemData) + "\n\n" + itemData.GetSubSkillDesc();
					} else {
						strTemp = Singleton<ItemMgr>.instance().GetDynamicItemDesc(ItemID);
					}
				} 
				//NGUI2 TEXT COLOR 
				if (itemType == eItemType.Pet) {
					strTemp = EntityManager.Instance.PetTable.ReadField_AsString("Explain",ItemID);
					strTemp = TxtColorMgr.TxTColorMap(strTemp);
				} else  {	
					strTemp = strTemp + "\n\n" + Singleton<ItemMgr>.instance().GetItemDesc(ItemID);
				}
				label.text = strTemp;
				break;
			case "EqLevel" :
				label.text = string.Empty;
				if(IsShowEquipLV()) {
					if(itemData != null) {
						label.text = "LV : " + itemData.Get("StrengthLV").ToString();
					} else {
						label.text = "LV : 1";
					}
				} else {
					label.text = string.Empty;
				}
				break;
			case "PetInfo" :
				label.text = string.Empty;
				break;
			}
		}
	}

	//SpriteList為datalistener 所以set 給他們相對應的圖
	private void SetAllTexture(UISlicedSprite[] SpriteList, ulong ItemUID, int ItemID, out int PetID) {
		string strSpriteName = string.Empty;
		eItemType itemtype = Singleton<ItemMgr>.instance().GetItemTypeByItemID(ItemID);
		int Quality = 0;
		PetID = 0;
		int JobID;
		string strJobSpriteName;
		foreach (UISlicedSprite uisprite in SpriteList) {
			if (uisprite.name == "ItemIcon") {
				Quality = 1;
				if(itemtype == eItemType.Pet) {
					uisprite.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", ItemID);
					Quality = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ItemID);
				} else {
					uisprite.spriteName = Singleton<ItemMgr>.instance().GetItemIcon(ItemID);
					Quality = Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ItemID, "Quality_Icon"));
				}
				SetIconOutLine(IconOutLine1, Quality);
			} else if(uisprite.name == "ItemIcon2") {
				//檢查是否有裝備著
				//設定是否隱藏
				//裝備：裝備在誰身上
				//道具：需要什麼職業道具
				//傳奇卡：隱藏
				//XDATA：隱藏
				uisprite.enabled = false;
				Quality = 0;
				switch (itemtype){
					case eItemType.Equit:
						if((ItemUID != 0) && (PetTeamManager.instance.EquipMap.ContainsKey(ItemUID) == true)) {
							int PetDBID = PetTeamManager.instance.EquipMap[ItemUID];
							PetID = GetPetIDByDBID(PetDBID);
							if(PetID != 0) {
								uisprite.enabled = true;
								uisprite.atlas = m_Atlas1004;
								uisprite.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", PetID);
								Quality = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", PetID);
							}
						}
						break;
					case eItemType.Item:
						JobID = Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ItemID, "Item_Profession"));
						strJobSpriteName = GetJobIcon(JobID);
						Quality = 0;
						if(strJobSpriteName != string.Empty) {
							uisprite.enabled = true;
							uisprite.atlas = m_Atlas1011;
							uisprite.spriteName = strJobSpriteName;
						}
						break;
					case eItemType.Pet:
						JobID = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", ItemID);
						strJobSpriteName = GetJobIcon(JobID);
						Quality = 0;
						if(strJobSpriteName != string.Empty) {
							uisprite.enabled = true;
							uisprite.atlas = m_Atlas1011;
							uisprite.spriteName = strJobSpriteName;
						}
						break;
					default:
						uisprite.enabled = false;
						Quality = 0;
						break;
				} 
				SetIconOutLine(IconOutLine2, Quality);
			}
		}
	}

	private void ShowAllButton(bool ShowEqStrength, ulong ItemUID, int PetID) {
		//設定強化按鈕顯示
		if(EqStrengthBtn != null) {
			if(Singleton<BackpackMgr>.instance().FocusBackpackItemUID != 0) {
				EqStrengthBtn.SetActive(ShowEqStrength);
			} else {
				EqStrengthBtn.SetActive(false);
			}
		}
		//設定解除裝備顯示
		if(UnEquipBtn != null) {
			if(ShowUnEquipBtn == true && ProcessingInfo.instance.PetUID > 0) {
				UnEquipBtn.SetActive(true);
			} else if(Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.EqSellBackPack && PetID != 0) {
				UnEquipBtn.SetActive(true);
			} else {
				UnEquipBtn.SetActive(false);
			}
		}
		//設定裝備按鈕
		if(ChangeEquipBtn != null) {
			//一律先隱藏
			ChangeEquipBtn.SetActive(false);
			if(ShowUnEquipBtn == true && ProcessingInfo.instance.PetUID > 0) {
				ChangeEquipBtn.SetActive(true);
			}
		}
		//設定洗練按鈕
		if(ResetAdditionBtn != null) {
			if(Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.EqBackPack && ItemUID > 0) {
				ResetAdditionBtn.SetActive(true);
			} else {
				ResetAdditionBtn.SetActive(false);
			}
		}
	}
	
	void ShowAnimation() {
		TweenScale Scale = this.gameObject.GetComponent<TweenScale>();
		if(Scale == null)
		{
			Scale= this.gameObject.AddComponent<TweenScale>();
			if(Scale == null) {
				return;
			}
		}
		//這邊縮放為小彈出的位置
		Scale.from = new Vector3(1,1,1);
		Scale.to = new Vector3(0,1,1);
		Scale.style = UITweener.Style.Once;
		Scale.delay = 0f;
		Scale.duration = 0.15f;
		//先歸位
		Scale.Reset();
		//先播一次擺到定位
		Scale.Play(true);
		
		float DelaySecond = Scale.delay + Scale.duration;
		StopCoroutine("UIRollBack");
		const string strFuncName = "UIRollBack";
		List<object> listObj = new List<object>();
		listObj.Add(Scale);
		listObj.Add(DelaySecond);
		StartCoroutine(strFuncName, listObj);
	}
	
	IEnumerator UIRollBack(List<object> Args) {
		TweenScale UIScaleControl = (TweenScale)(Args[0]);
		float DelaySecond = (float)(Args[1]);
		
		yield return new WaitForSeconds (DelaySecond);
		
		UIScaleControl.from = new Vector3(0,1,1);
		UIScaleControl.to = new Vector3(1,1,1);
		UIScaleControl.style = UITweener.Style.Once;
		UIScaleControl.delay = 0f;
		UIScaleControl.duration = 0.15f;
		//先歸位
		UIScaleControl.Reset();
		//先播一次擺到定位
		UIScaleControl.Play(true);
	}

}
