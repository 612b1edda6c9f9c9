/*
 * Builds and fills the item backpack grid. InitItemBackpackSize adds slot objects, one per index,
 * up to a capped maximum size. UpdateData then binds each slot to BackpackMgr item data, shows
 * empty slots up to the player's real size and hides the rest. Size-change events rebuild the grid
 * at once while the panel is active; otherwise they set BackpackMgr's dirty flag, which OnEnable
 * checks. A separate event dims one slot to mark it as selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemBackpackSlot : MonoBehaviour {

	/// <summary>
	/// Number of slot objects created so far, which is also the next index InitItemBackpackSize
	/// fills.
	/// </summary>
	int m_iExistItemBackPackSize = 0;

	/// <summary>
	/// The larger of the real size and BackpackMgr's size, capped by the MaxItemBackpackSize config
	/// value: real 30, manager 35 and cap 40 give 35.
	/// </summary>
	private int m_iMaxItemBackPackSize {

		get {
			int iMaxBackPackSize = System.Math.Max (m_iItemBackPackRealSize, 
			                                        Singleton<BackpackMgr>.instance().GetItemBackpackSize());
			iMaxBackPackSize = System.Math.Min(iMaxBackPackSize,
			                                   int.Parse(Config.instance().Get("MaxItemBackpackSize")));

			return iMaxBackPackSize;
		}
	}

	/// <summary>
	/// PlayerInfo.ItemBackpackSize plus the StartItemBackpackSize config value, for example 10 + 20
	/// = 30.
	/// </summary>
	private int m_iItemBackPackRealSize {
		get {
			return Singleton<PlayerInfo>.instance().ItemBackpackSize + 
				int.Parse(Config.instance().Get("StartItemBackpackSize"));
		}
	}

	public GameObject ItemGrid = null;
	private int EventBackpackSizeID = 0;
	private int EventLockSlotID = 0;
	UILabel m_TemplateLabel = null;
	UILabel m_TemplateLabel2 = null;
	GameObject m_StartIcon = null;
	GameObject m_NPCTalk = null;
	GameObject []m_ArrStartIcon = null;
	/// <summary>
	/// Slot objects keyed by index from 0 to m_iExistItemBackPackSize - 1 with no gaps; UpdateData
	/// and SetLockSlot index into it directly.
	/// </summary>
	Dictionary<int, GameObject> m_dictItemSlotMap = new Dictionary<int, GameObject>();



	/// <summary>
	/// -1 means no slot is selected.
	/// </summary>
	int m_iLastLockSlot = -1;
	
	void Awake()
	{
		m_TemplateLabel = GameObject.Find("Template_Label").GetComponent<UILabel>();
		m_TemplateLabel2 = GameObject.Find("Template_Label2").GetComponent<UILabel>();

		m_ArrStartIcon = new GameObject[int.Parse(Config.instance().Get("MaxItemBackpackSize"))];

		RegisterEvent();
	}

	void OnEnable()
	{
		// Clears any selection left over from the previous opening.
		SetLockSlot(-1);

		InitItemBackpackSize ( );



		if (Singleton<BackpackMgr>.instance().IsItemBackpackDirty())
		{
			UpdateData();
		}

		Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.ProbBackPack, false);
		foreach(GameObject Obj in m_dictItemSlotMap.Values)
		{
			Obj.GetComponent<ItemSlot>().ResetAlpha();
		}

		// The NPC text is set 0.1 s later through Invoke.
		Invoke ( "SetNPCTalk", 0.1f );
	}

	void OnDisable()
	{
		// Resets the open mode, which SetNPCTalk reads to choose its text.
		Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.NoOpen;
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_ClearDescUI_Cache);
	}

	void SetNPCTalk ( )
	{
		if ( m_NPCTalk == null ){
			// The label is looked up once and then cached.
			m_NPCTalk = GameObject.Find ( "Label_BackpackNPCTalk" );
		} 
		if ( m_NPCTalk != null ){
			if ( Singleton <BackpackMgr>.instance().OpenBackPackMode == BackPackMode.ItemBackPack){
				m_NPCTalk.GetComponent <UILabel>().text = TxtColorMgr.TxTColorMap ( StringMap.instance().Get ( "NPCTalk_ItemBackPack" ) );
			} else if ( Singleton <BackpackMgr>.instance().OpenBackPackMode == BackPackMode.ItemSellBackPack){
				m_NPCTalk.GetComponent <UILabel>().text = TxtColorMgr.TxTColorMap ( StringMap.instance().Get ( "NPCTalk_ItemBackPack_Sell" ) );
			} else {
				m_NPCTalk.GetComponent <UILabel>().text = string.Empty;
			}
		}
	}

	public void RegisterEvent()
	{	
		EventBackpackSizeID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Update_Item_Backpack_Size, UpdateItemBackpackSize);
		EventLockSlotID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Slot_LockSelf, SetLockSlotEvent);
	
	}

	void UpdateData()
	{
		Singleton<BackpackMgr>.instance().SellItemList.Clear();
		int iBackpackRealSize = m_iItemBackPackRealSize;
		// Slots below this index stay visible, so items past the real size are still shown; 12
		// items with a real size of 10 fill slots 0-11.
		int iMaxIndex = System.Math.Max(Singleton<BackpackMgr>.instance().GetItemBackpackData().Count, iBackpackRealSize);
		
		for(int i = 0 ; i < m_dictItemSlotMap.Count ; i++)
		{
			GameObject Slot = m_dictItemSlotMap[i];
			Slot.transform.parent.gameObject.SetActive(true);

			Slot.GetComponent<ItemSlot>().ResetItemSlot();

			SetProbLevel(Slot, m_ArrStartIcon[i], 0);

			if (i >= iMaxIndex)
			{
				Slot.transform.parent.gameObject.SetActive(false);
				continue;
			}

			// A slot within the real size but without an item becomes an empty slot with the
			// outline for UID 0.
			if (i >= Singleton<BackpackMgr>.instance().GetItemBackpackData().Count &&
			    i < iBackpackRealSize)
			{
				SetSlotOutLine(Slot, 0);
				continue;
			}

			CItemData ItemData = Singleton <BackpackMgr>.instance().GetItemBackpackData()[i];
			// The item display is staggered by 0.1 s per index.
			Singleton<ItemSlotMgr>.instance().SetItemSlot(Slot.name, ItemData.GetItemUID(),false, i * 0.1f);
			SetSlotOutLine(Slot, ItemData.GetItemUID());
			SetProbLevel(Slot, m_ArrStartIcon[i], ItemData.GetItemUID());
		}
		

		Singleton<BackpackMgr>.instance().SetItemBackpackDirty(false);
		// Reports the item count and the real size to listeners.
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_BackPack_Update_Number, Singleton <BackpackMgr>.instance().GetItemBackpackData().Count, iBackpackRealSize);
	}
	
	void UpdateItemBackpackSize(string streventName_,  params object[] args_)
	{
	
		// When the panel is inactive, only the dirty flag is set, and OnEnable does the rebuild.
		if ( gameObject.activeInHierarchy ){
			InitItemBackpackSize();
			UpdateData();
		}else{
			Singleton<BackpackMgr>.instance().SetItemBackpackDirty(true);
		}
	}

	void SetLockSlotEvent(string streventName_,  params object[] args_)
	{		
		// The event's first argument must be a boxed int, or the cast throws.
		SetLockSlot( (int)args_[0] );
	}

	void SetLockSlot ( int iNewIndex_)
	{
		if (m_iLastLockSlot == iNewIndex_)
			return;

		// An index outside the slot range changes no slot, but it is still stored as the
		// selection.
		if(m_iLastLockSlot != -1 && m_iLastLockSlot < m_dictItemSlotMap.Count)
		{
			ItemSlot slot = m_dictItemSlotMap[m_iLastLockSlot].GetComponent<ItemSlot>();
			slot.ResetAlpha();
		}

		if (iNewIndex_ != -1 && iNewIndex_ < m_dictItemSlotMap.Count)
		{
			ItemSlot slot = m_dictItemSlotMap[iNewIndex_].GetComponent<ItemSlot>();
			slot.SetHalfAlpha( "已點選" );
		}

		m_iLastLockSlot = iNewIndex_;

	}
	
	void OnDestroy()
	{
		// Uses the IDs saved in RegisterEvent so the handlers stop firing after destruction.
		Singleton<EventSystemMgr>.instance().CancelEvent(EventBackpackSizeID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventLockSlotID);
		m_dictItemSlotMap.Clear();
		ItemGrid = null;
		m_TemplateLabel = null;
		m_NPCTalk = null ;
		m_ArrStartIcon = null ;
	}

	Vector3 GetPositionByIndex ( int iIndex_ )
	{
		// Five columns 90 units apart, starting at (-45, 155): index 7 is row 1, column 2, which
		// gives (135, 65, -10).
		int iRow = iIndex_ / 5;
		int iCol = iIndex_ % 5;



		float offsetX = -45F + iCol * 90;
		float offsetY = 155F - iRow * 90;

		return new Vector3(offsetX, offsetY, -10);
	}

	string GetItemSlotName(int iIndex_)
	{

		// Pads to two digits, so 7 becomes ItemBackpack_Slot_07, while 123 stays 123.
		string strItemSlotName = string.Format("ItemBackpack_Slot_{0:d2}", iIndex_);
		return strItemSlotName;
	}

	void InitItemBackpackSize ( )
	{
		GameObject TemplateObj = GameObject.Find("UI_BackpackProps_Slot_Template");
		m_StartIcon = GameObject.Find ( "ProbStartIcon" );

		// Starts at the count already created, so repeated calls only add the missing slots; slots
		// are not removed when the maximum shrinks.
		for( int i =  m_iExistItemBackPackSize ; i < m_iMaxItemBackPackSize ; i ++)
		{
			m_iExistItemBackPackSize ++;
			// create Grid Item
			GameObject SlotObj = CreateEmptyGameObject(ItemGrid, i);
			
			GameObject newItemSlot = Instantiate(TemplateObj.gameObject) as GameObject;

			NGUITools.SetActive ( newItemSlot.gameObject, true );

			newItemSlot.gameObject.transform.parent = SlotObj.gameObject.transform;	

			newItemSlot.gameObject.transform.localScale = TemplateObj.gameObject.transform.localScale;
			newItemSlot.gameObject.transform.localRotation = TemplateObj.gameObject.transform.localRotation;
			newItemSlot.gameObject.transform.localPosition = GetPositionByIndex(i);

			newItemSlot.name = GetItemSlotName(i);
			newItemSlot.GetComponent<ItemSlot>().RegisterItemSlotMgr(string.Empty);

			newItemSlot.GetComponent<ItemSlot>().ResetItemSlot();
			SetSlotOutLine(newItemSlot, 0);			

			// Draws the copy 5 depth levels above the template.
			newItemSlot.GetComponent<UISlicedSprite>().depth += 5;
			m_dictItemSlotMap[i] = newItemSlot;
		}

		// Makes the UIGrid lay out its children again.
		ItemGrid.GetComponent<UIGrid>().repositionNow = true;
	}


	GameObject CreateEmptyGameObject (GameObject ParentObj_, int iIndex_){

		// create Grid Item
		var newItemSlot = new GameObject(string.Format("BackPackSlot{0}", iIndex_));


		// Falls back to this object when no grid parent is given.
		if(ParentObj_ == null) {

			newItemSlot.transform.parent = this.transform;
		}else{
			newItemSlot.transform.parent = ParentObj_.transform;
		}
		
		newItemSlot.gameObject.transform.localPosition = new Vector3(0f, 0f, -10f);
		newItemSlot.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

		Vector3 ItemSlotPos = GetPositionByIndex (iIndex_);
		UILabel Label = NGUITools.AddWidget<UILabel>(newItemSlot.gameObject);
		Label.transform.position = newItemSlot.gameObject.transform.position;
		// The label sits 5 units above the slot position and 10 units nearer in z, using the
		// template label's font and colour.
		Label.transform.localPosition = new Vector3(ItemSlotPos.x, ItemSlotPos.y + 5, ItemSlotPos.z - 10);
		Label.transform.localScale = new Vector3(25, 32, 1);
		Label.effectStyle = UILabel.Effect.Outline;
		Label.effectDistance = new Vector2(3, 3);
		Label.font = m_TemplateLabel.font;
		Label.pivot = UIWidget.Pivot.Top;
		Label.color = m_TemplateLabel.color;
		Label.name = "BackPackSelectLabel";
		return newItemSlot;
	}

	void SetSlotOutLine(GameObject Slot_, ulong ItemUID_)
	{

		// Empty slots pass UID 0. The outline shows only when ItemMgr returns a quality sprite
		// name for the item ID.
		int iItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(ItemUID_);

		string strSpriteName;
		if (Singleton<ItemMgr>.instance().GetQualitySpriteNameByItemID(iItemID, out strSpriteName) == true)
		{
			Slot_.GetComponent<UISlicedSprite>().enabled = true;
			Slot_.GetComponent<UISlicedSprite>().spriteName = strSpriteName;
		}
		else
		{
			Slot_.GetComponent<UISlicedSprite>().enabled = false;
		}

	}


	void SetProbLevel(GameObject Slot_, GameObject StartIcon, ulong ItemUID_)
	{
	}
}
