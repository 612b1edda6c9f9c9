/*
 * Runs a two-step equipment evolution screen: the player picks an equipment piece to evolve, then
 * a same-item sacrifice, and finally presses a button that validates both and sends an upgrade
 * request. Clicks arrive as events and drive a small state machine held in two step flags plus the
 * two selected UIDs. Choosing the first piece narrows the grid to backpack entries sharing its
 * item ID. Each selection dims or restores slot icons and forwards UIDs to two info panels through
 * SendMessage. SetEquipGrid reuses a growing pool of slot objects, and FindIndexOfItemUID maps a
 * UID to a slot index through the currently shown data list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EqEvolution : MonoBehaviour
{
   	public GameObject Btn_Evolution;
	public GameObject EquipGrid;
	public GameObject ItemIcon;
	public GameObject DynamicInfoUI;
	public GameObject NeedItemInfoUI;
	public GameObject ScrollBarObj;
	public GameObject BackPackMenu;
	
	/// <summary>
	/// Data behind the visible slots; index i here matches slot i in EquipSlotList, which
	/// FindIndexOfItemUID relies on.
	/// </summary>
	private List<CItemData>		EquipItemDataList;
	private List<GameObject>	EquipSlotList; // 裝備欄裡的裝備
	
	/// <summary>
	/// A value of 0 means nothing is selected; OnEnable, OnDisable and ClearOblationItem reset to
	/// 0, and ChkEquipEvo rejects 0.
	/// </summary>
	private ulong  EvoEquipUID;
	private ulong  OblationEquipUID;
	
	/// <summary>
	/// Together the two flags give three states: nothing chosen, evolve target chosen, or target
	/// and sacrifice both chosen.
	/// </summary>
	private bool EquipingStep1Flag;		// 已經選擇想要進化的裝備
	private bool EquipingStep2Flag;		// 已經選擇進化祭品
	
	#region - UI 初始化 -
	void Awake()
	{
		this.EquipSlotList = new List<GameObject>();
		this.RegisterEvent();
	}
	
	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent( Const.m_strEvent_EvoSlot_Click, new EventSystemMgr.OnEventCallback( this.RecieveEvoSlotClick ) );
		Singleton<EventSystemMgr>.instance().RegisterEvent( Const.m_strEvent_EvoSlot_Click_ClearOblation, new EventSystemMgr.OnEventCallback( this.RecieveClearOblation ) );
		Singleton<EventSystemMgr>.instance().RegisterEvent( Const.m_strEvent_EvoSlot_Click_ClearEquiping, new EventSystemMgr.OnEventCallback( this.RecieveClearEquiping ) );
		Singleton<EventSystemMgr>.instance().RegisterEvent( Const.m_strEvent_Evo_Complete_Res, new EventSystemMgr.OnEventCallback( this.RecieveEvoFinish ) );
	}

	/// <summary>
	/// Drops references to scene objects and lists when the component is destroyed.
	/// </summary>
	void OnDestroy()
	{
		this.Btn_Evolution = null;
		this.EquipGrid = null;
		this.ItemIcon = null;
		this.DynamicInfoUI = null;
		this.NeedItemInfoUI = null;
		this.ScrollBarObj = null;
		this.EquipItemDataList = null;
		this.EquipSlotList = null;
		this.BackPackMenu = null;
	}
	
	void OnDisable()
	{
		this.EvoEquipUID = 0;
		this.OblationEquipUID = 0;
		this.EquipingStep1Flag = false;
		this.EquipingStep2Flag = false;
	}
	
	/// <summary>
	/// Restarts the selection from scratch and refills the grid with the whole equipment backpack;
	/// ClearEquipInfo also calls this to reset the screen.
	/// </summary>
	void OnEnable()
	{
		this.EvoEquipUID = 0;
		this.OblationEquipUID = 0;
		this.EquipingStep1Flag = false;
		// Goes through SetStepFalg2 so the evolve button is hidden along with the flag.
		this.SetStepFalg2( false );
		this.SetEquipGrid( Singleton<BackpackMgr>.instance().GetEqBackpackData() );
	}
	
	void Update()
	{
		
	}
	#endregion
	
	#region - Event Processor -	
	private void RecieveClearOblation( string streventName_, params object[] Args_ )
	{
		// The Unity null check makes a call on a destroyed component return early, and a hidden
		// panel ignores the event.
		if(this == null || !this.gameObject.activeInHierarchy)
		{
			return;
		}
		this.ClearOblationItem();
		this.SetStepFalg2( false );
	}
	
	private void RecieveClearEquiping( string streventName_, params object[] Args_ )
	{
		if(this == null || !this.gameObject.activeInHierarchy)
		{
			return;
		}
		this.ClearEquipInfo();
	}
	
	private void RecieveEvoFinish( string streventName_, params object[] Args_ )
	{
		if(this == null || !this.gameObject.activeInHierarchy)
		{
			return;
		}
		
		// Only the "EquipEvoRes" keyword is handled; the event's second argument carries the UID
		// of the resulting equipment.
		string strKeyWord = (string)Args_[0];
		if( strKeyWord != "EquipEvoRes" )
		{
			return;
		}
		
		// Kept before the UID is replaced so the info panel can animate from the old piece's
		// attributes to the new ones.
		ulong OldEvoEquipUID = this.EvoEquipUID;
		
		ulong NewEvoEquipUID = System.Convert.ToUInt64( Args_[1] );
		// Passing false skips the evolvable check, so the new piece is selected and the grid is
		// filtered to its item ID even if it cannot evolve further.
		this.ClickEquipStep1( NewEvoEquipUID ,false );
		this.EquipingStep1Flag = true;
		this.SetStepFalg2( false );
		this.EvoEquipUID = NewEvoEquipUID;

		this.DynamicInfoUI.SendMessage("PlayerNewAttrAni", OldEvoEquipUID);
	}
	
	/// <summary>
	/// Handles a slot click by the current step. First click selects the target. In the second
	/// step, clicking the target again deselects everything, and any other item becomes the
	/// sacrifice. In the third step, the target is refused, clicking the sacrifice again clears it,
	/// and another item replaces it.
	/// </summary>
	private void RecieveEvoSlotClick( string streventName_, params object[] Args_ )
	{
		if(this == null || !this.gameObject.activeInHierarchy)
		{
			return;
		}
		
		ulong ItemUID = (ulong)Args_[0];
		
		if( this.EquipingStep1Flag == false && this.EquipingStep2Flag == false )
		{
			if( this.ClickEquipStep1( ItemUID ) == true )
			{
				this.EquipingStep1Flag = true;
				this.EvoEquipUID = ItemUID;
			}
			else
			{
				Singleton<DebugLogger>.instance().WriteLog( "[EquipEvolution]" , LogPriority.WARNING , string.Format( "Select Evo Equip Faild : {0}" , ItemUID ) );
			}
		}
		else if( this.EquipingStep1Flag == true && this.EquipingStep2Flag == false )
		{
			// Re-clicking the chosen target undoes step one and rebuilds the full grid.
			if( ItemUID == this.EvoEquipUID )
			{
				this.EquipingStep1Flag = false;
				ClearEquipInfo();
			}
			else if( this.ClickEquipStep2( ItemUID ) == true )
			{
				this.OblationEquipUID = ItemUID;
				this.SetStepFalg2( true );
			}
			else
			{
				Singleton<DebugLogger>.instance().WriteLog( "[EquipEvolution]" , LogPriority.WARNING , string.Format( "Select Oblation Equip Faild : {0}" , ItemUID ) );
			}
		}
		else if( this.EquipingStep1Flag == true && this.EquipingStep2Flag == true )
		{
			if( ItemUID == this.EvoEquipUID )
			{
				Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { "進化中的裝備無法做為祭品" } );
				return;
			}
			
			if( ItemUID == this.OblationEquipUID )
			{
				this.ClearOblationItem();
				this.SetStepFalg2( false );
			}
			else if( this.ClickEquipStep2( ItemUID ) == true )
			{
				this.OblationEquipUID = ItemUID;
				this.SetStepFalg2( true );
			}
			else
			{
				Singleton<DebugLogger>.instance().WriteLog( "[EquipEvolution]" , LogPriority.WARNING , string.Format( "Select Oblation Equip Faild : {0}" , ItemUID ) );
			}
		}
	}
	#endregion
	
	#region - Select Slot Function -
	/// <summary>
	/// Selects the evolve target. A player click is refused when the item's Equip_Evolution_To
	/// value is 0 or less. Otherwise the grid is rebuilt with only backpack entries of the same
	/// item ID, the target slot is dimmed with the evolving label, and both info panels receive the
	/// UID. The grid must be rebuilt before the index lookup, because the slot index is taken from
	/// the new list.
	/// </summary>
	private bool ClickEquipStep1( ulong ItemUID , bool IsPlayerClick = true )
	{
		string strMsg = string.Empty;
		
		int SelItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID( ItemUID );
		int InitItemID = SelItemID;

		if( System.Convert.ToInt32( Singleton<ItemMgr>.instance().Get( SelItemID , "Equip_Evolution_To" ) ) <= 0 && IsPlayerClick == true )
		{
			strMsg = string.Format( StringMap.instance().Get( "EquipEvo_No_Oblation" ) , Singleton<ItemMgr>.instance().GetColorItemName( SelItemID ) );
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		
		this.SetEquipGrid( this.GetEquipListByItemID( InitItemID ) );
		
		int Index;
		if( this.FindIndexOfItemUID( ItemUID , out Index ) == false )
		{
			return false;
		}
		
		this.EquipSlotList[Index].SendMessage("SetHalfAlPha", StringMap.instance().Get("ItemSlot_Evoing"));
		this.DynamicInfoUI.SendMessage( "SetEquipDynamicInfo" , ItemUID );
		this.NeedItemInfoUI.SendMessage( "SetNeedEquipAndItem" , ItemUID );
		return true;
	}
	
	private void ClearEquipInfo()
	{
		this.DynamicInfoUI.SendMessage( "ClearInfo" );
		this.NeedItemInfoUI.SendMessage( "ClearUI" );
		this.OnEnable();
	}
	
	/// <summary>
	/// Sets a new sacrifice. Equipped items are refused. The previous sacrifice's slot, if any, is
	/// restored before the new slot is dimmed, so only one sacrifice is highlighted at a time.
	/// Returns false when the UID is not in the shown list.
	/// </summary>
	private bool ClickEquipStep2( ulong ItemUID)
	{
		if( this.ChkEquiping( ItemUID ) == true )
		{
			string strMsg = string.Format( StringMap.instance().Get( "EquipEvo_Equiping2" ) , Singleton<ItemMgr>.instance().GetColorItemName( Singleton<ItemDataMgr>.instance().GetItemIDByItemUID( ItemUID ) ) );
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		
		int Index;
		if( this.OblationEquipUID != 0 )
		{
			if( this.FindIndexOfItemUID( this.OblationEquipUID , out Index ) == true )
			{
				this.EquipSlotList[Index].SendMessage("ResetAlPha");
			}
			else
			{
				Singleton<DebugLogger>.instance().WriteLog( "[EquipEvolution]" , LogPriority.WARNING , string.Format( "Cannot Find Old Oblation Equip : {0}" , this.OblationEquipUID ) );
			}
		}

		if( this.FindIndexOfItemUID( ItemUID , out Index ) == false )
		{
			return false;
		}
		
		this.EquipSlotList[Index].SendMessage( "SetHalfAlPha" , StringMap.instance().Get( "ItemSlot_Select" ) );
		this.NeedItemInfoUI.SendMessage( "SetOblationUID" , ItemUID );
		return true;
	}
	
	/// <summary>
	/// When the current sacrifice UID is not in the shown list, this returns early and leaves
	/// OblationEquipUID unchanged.
	/// </summary>
	private void ClearOblationItem()
	{
		int Index;
		if( this.FindIndexOfItemUID( this.OblationEquipUID , out Index ) == false )
		{
			return;
		}
		
		this.EquipSlotList[Index].SendMessage("ResetAlPha");
		this.NeedItemInfoUI.SendMessage("ClearOblationUID");
		this.OblationEquipUID = 0;
	}
	#endregion
	
	#region - Create GUI -
	/// <summary>
	/// Builds one pooled slot under the grid; Counter becomes its slot index and a two-digit name
	/// suffix, for example 3 gives "EqEvo_Slot03".
	/// </summary>
	private GameObject CreateItemIcon( int Counter )
	{
		GameObject ItemIconObj;
		
		ItemIconObj = UnityEngine.Object.Instantiate( this.ItemIcon ) as GameObject;
		ItemIconObj.transform.parent = this.EquipGrid.transform;
		// Setting transform.parent keeps the world scale, so the local scale is reset to 1 to
		// match the grid.
		ItemIconObj.transform.localScale = new Vector3( 1f , 1f , 1f );
		ItemIconObj.SendMessage("SetSlotIndex",Counter);
		
		ItemIconObj.name = string.Format("EqEvo_Slot{0:d2}" , Counter );
		
		Transform OtherMsg = ItemIconObj.transform.FindChild( "Label_OtherMsg" );
		if( OtherMsg != null )
		{
			UILabel OtherMsgLabel = OtherMsg.GetComponent<UILabel>() as UILabel;
			OtherMsgLabel.transform.localScale = new Vector3( 25f , 32f , 1f );
			OtherMsgLabel.effectStyle = UILabel.Effect.Outline;
			OtherMsgLabel.effectDistance = new Vector2( 3f , 3f );
		}

		return ItemIconObj;
	}
	#endregion
	
	#region - Refresh Grid -
	/// <summary>
	/// Shows at most MaxEqBackpackSize entries. Slots are only ever added, never destroyed, and
	/// slots beyond the list length are deactivated. Example: 30 items, a limit of 50 and 3
	/// existing slots give ShowCount 30, so slots 3 to 29 are created and all 30 are filled. Each
	/// filled slot is restored to full alpha first; it is then dimmed with the equipped label when
	/// worn, or with an empty label when Equip_Evolution_To is exactly 0.
	/// </summary>
	private void SetEquipGrid( List<CItemData> NewItemDataList )
	{
		int ShowCount = Math.Min( NewItemDataList.Count , System.Convert.ToInt32( Config.instance().Get( "MaxEqBackpackSize" ) ) );
		
		this.EquipItemDataList = NewItemDataList;
		
		if( this.EquipSlotList.Count < ShowCount )
		{
			for( int Counter = this.EquipSlotList.Count ; Counter < ShowCount ; ++Counter )
			{
				this.EquipSlotList.Add( this.CreateItemIcon( Counter ) );
			}
		}
		
		GameObject NowItemObj;
		CItemData NowItemData;
		EvoSlot ew;
		int NowItemID;

		for( int i = 0 ; i < this.EquipSlotList.Count ; ++i )
		{
			// This compares against the full data list rather than ShowCount.
			if( i >= this.EquipItemDataList.Count )
			{
				this.EquipSlotList[i].SetActive( false );
				continue;
			}
			
			NowItemObj = this.EquipSlotList[i];
			NowItemData = this.EquipItemDataList[i];
			ew = NowItemObj.GetComponent<EvoSlot>();
			// A slot without an EvoSlot component is logged and hidden rather than filled.
			if( ew == null )
			{
				Singleton<DebugLogger>.instance().WriteLog( "[EquipEvolution]" , LogPriority.WARNING , string.Format( "{0} Cannot Find EvoSlot" , NowItemObj.name ) );
				NowItemObj.SetActive( false );
				continue;
			}
			
			NowItemID = (int)NowItemData.Get("ItemID");
			
			NowItemObj.SetActive( true );
			ew.SetItemIcon( new object[2]{ NowItemID , 0 } );
			ew.SetItemIconUID( new object[1]{ NowItemData.GetItemUID( ) } );
			ew.ResetAlPha();
			
			if( this.ChkEquiping( NowItemData.GetItemUID() ) == true )
			{
				ew.SetHalfAlPha(StringMap.instance().Get("ItemSlot_Equiping"));	
			}
			else if( System.Convert.ToInt32( Singleton<ItemMgr>.instance().Get( NowItemID , "Equip_Evolution_To" )) == 0 )
			{
				ew.SetHalfAlPha(string.Empty);
			}
		}
		
		// The grid is repositioned and the scrollbar returned to the top after every refill.
		this.EquipGrid.GetComponent<UIGrid>().repositionNow = true;
		this.ScrollBarObj.GetComponent<UIScrollBar>().scrollValue = 0;
	}
	
	/// <summary>
	/// Does a linear search of the shown data list. The index returned is only valid for
	/// EquipSlotList while that list matches the last SetEquipGrid call. Returns -1 with false when
	/// the UID is absent.
	/// </summary>
	private bool FindIndexOfItemUID( ulong ItemUID , out int ResultIndex )
	{
		ResultIndex = -1;
		CItemData TempData;
		
		for( int Counter = 0 ; Counter < this.EquipItemDataList.Count ; ++Counter )
		{
			TempData = this.EquipItemDataList[Counter];
			if( ItemUID == TempData.GetItemUID() )
			{
				ResultIndex = Counter;
				return true;
			}
		}
		
		return false;
	}
	#endregion
	
	#region - GetEquipList -
	/// <summary>
	/// Resolves each backpack UID for the item ID to its data and skips UIDs that resolve to null.
	/// </summary>
	private List<CItemData> GetEquipListByItemID( int ItemID )
	{
		List<CItemData> ResultList = new List<CItemData>();
		CItemData TempData;
		foreach( ulong TempKey in Singleton<BackpackMgr>.instance().GetEqBackpackListByItemID( ItemID ) )
		{
			TempData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID( TempKey );
			if( TempData == null )
			{
				continue;
			}
			ResultList.Add( TempData );
		}
		return ResultList;
	}
	#endregion
	
	#region - UI Visable -
	/// <summary>
	/// Couples the step-two flag with the evolve button, so the button is visible only while a
	/// sacrifice is selected.
	/// </summary>
	private void SetStepFalg2( bool Flag )
	{
		this.EquipingStep2Flag = Flag;
		this.Btn_Evolution.SetActive( Flag );
	}
	#endregion
	
	#region - Button Press -
	/// <summary>
	/// Sends the request only after all local checks pass; the selection state is not changed here.
	/// </summary>
	public void PressEquipEvo()
	{
		if( this.ChkEquipEvo() == false )
		{
			return;
		}

		//Send to Server
		Singleton<PataponNetwork>.instance().Net_EquipUpgrade( this.EvoEquipUID , this.OblationEquipUID );
	}
	#endregion
	
	#region - Check Evo -
	/// <summary>
	/// Runs the checks in a fixed order and stops at the first failure, each failure opening its
	/// own system message: both UIDs set, target evolvable, sacrifice rules, required materials,
	/// then gold.
	/// </summary>
	private bool ChkEquipEvo()
	{
		string strMsg = string.Empty;
		
		if( this.EvoEquipUID == 0 || this.OblationEquipUID == 0 )
		{
			strMsg = StringMap.instance().Get( "EquipEvo_Equip_Not_Enough" );
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		
		int ItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID( this.EvoEquipUID );
		if( System.Convert.ToInt32( Singleton<ItemMgr>.instance().Get( ItemID , "Equip_Evolution_To" ) ) <= 0 )
		{
			strMsg = string.Format( StringMap.instance().Get( "EquipEvo_No_Oblation" ) , Singleton<ItemMgr>.instance().GetColorItemName( ItemID ) );
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		
		if( this.ChkOblation( this.EvoEquipUID , this.OblationEquipUID ) == false )
		{
			return false;
		}
		
		if( this.ChkProb( this.EvoEquipUID ) == false )
		{
			return false;
		}
		
		if( this.ChkGameMoney( this.EvoEquipUID ) == false )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The sacrifice must have the same item ID as the target. Both pieces must be at or above the
	/// item's maximum strength level, and neither may be equipped. Strength levels are read as
	/// strings and converted to integers.
	/// </summary>
	private bool ChkOblation( ulong SrcEvoUID , ulong SrcOblationUID )
	{
		string strMsg = string.Empty;
		
		int EvoItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID( SrcEvoUID );
		int OblationItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID( SrcOblationUID );
		if( OblationItemID != EvoItemID )
		{
			strMsg = StringMap.instance().Get( "EquipEvo_Oblation_Error" );
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		
		CItemData EvoUIDdata = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID( SrcEvoUID );
		CItemData OblaUIDdata = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID( SrcOblationUID );
		int StrMaxLv = Singleton<ItemMgr>.instance().GetStrengthMaxLevel( EvoItemID );
		
		if( System.Convert.ToInt32(EvoUIDdata.Get("StrengthLV").ToString()) < StrMaxLv)
		{
			strMsg = string.Format( StringMap.instance().Get( "EquipEvo_LV_Error1" ) , Singleton<ItemMgr>.instance().GetColorItemName( EvoItemID ) , StrMaxLv);
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		
		if(System.Convert.ToInt32(OblaUIDdata.Get("StrengthLV").ToString()) < StrMaxLv)
		{
			strMsg = string.Format( StringMap.instance().Get( "EquipEvo_LV_Error2" ) , Singleton<ItemMgr>.instance().GetColorItemName( EvoItemID ) , StrMaxLv);
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		
		if( this.ChkEquiping(SrcEvoUID) == true )
		{
			strMsg = string.Format( StringMap.instance().Get( "EquipEvo_Equiping1" ),Singleton<ItemMgr>.instance().GetColorItemName( EvoItemID ) );
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		if( this.ChkEquiping(SrcOblationUID) == true )
		{
			strMsg = string.Format( StringMap.instance().Get( "EquipEvo_Equiping2" ) , Singleton<ItemMgr>.instance().GetColorItemName( EvoItemID ) );
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Equip_Evolution_Item is read as entries separated by '|', each holding an item ID and a
	/// count separated by ';'. For example, "1001;2|1002;1" needs two of item 1001 and one of item
	/// 1002. The owned count is the number of backpack entries for that ID, and the message reports
	/// the shortfall. A null or empty value needs no materials.
	/// </summary>
	private bool ChkProb( ulong SrcEvoUID )
	{
		string strMsg = string.Empty;
		
		int EvoItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID( SrcEvoUID );

		object ObjItemList = Singleton<ItemMgr>.instance().Get( EvoItemID, "Equip_Evolution_Item" );
		if(ObjItemList != null && ObjItemList.ToString() != string.Empty)
		{
			string[] NeedPropList = ((string)ObjItemList).Split( '|' );
			int NeedItemID;
			int NeedCount;
			int NowCount;
			foreach( string NowProp in NeedPropList)
			{
				NeedItemID = System.Convert.ToInt32(NowProp.Split(';')[0]);
				NeedCount = System.Convert.ToInt32(NowProp.Split(';')[1]);
				NowCount = Singleton<BackpackMgr>.instance().GetItemBackpackListByItemID(NeedItemID).Count;
				if(NowCount < NeedCount)
				{
					strMsg = string.Format( StringMap.instance().Get( "EquipEvo_Prob_Not_Enough" ) , Singleton<ItemMgr>.instance().GetColorItemName(NeedItemID), NeedCount-NowCount);
					Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
					return false;
				}
			}
		}
		return true;
	}
	
	private bool ChkGameMoney( ulong SrcEvoUID )
	{
		string strMsg = string.Empty;
		
		int EvoItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID( SrcEvoUID );
		
		// The gold cost is read per item. Example: a cost of 500 with 320 owned fails and reports
		// 180 missing.
		int NeedGameMoney = System.Convert.ToInt32( Singleton<ItemMgr>.instance().Get( EvoItemID, "Equip_Evolution_Gold" ).ToString() );
		
		
		if( Singleton<PlayerInfo>.instance().PlayerGameMoney < NeedGameMoney)
		{
			strMsg = string.Format( StringMap.instance().Get( "EquipEvo_GameMoney_Not_Enough" ), NeedGameMoney - Singleton<PlayerInfo>.instance().PlayerGameMoney );
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Open_SystemMsg , new object[] { strMsg } );
			return false;
		}
		return true;
	}
	#endregion	
	
	#region - UI Message Function -
	/// <summary>
	/// An item counts as equipped only when EquipMap has its UID with a value above 0.
	/// </summary>
	private bool ChkEquiping( ulong ItemUID )
	{
		if( PetTeamManager.instance.EquipMap.ContainsKey(ItemUID) == false )
		{
			return false;
		}
		if(	PetTeamManager.instance.EquipMap[ItemUID] <= 0)
		{
			return false;
		}
		return true;
	}
	#endregion
	
	/// <summary>
	/// Back action that undoes one step at a time. With nothing chosen, it reopens the backpack
	/// menu. With only the target chosen, it clears everything. With both chosen, it drops only the
	/// sacrifice.
	/// </summary>
	public void LastStep()
	{
		if( !this.EquipingStep1Flag && !this.EquipingStep2Flag )
		{
			BackPackMenu.SetActive( true );
		}
		else if( this.EquipingStep1Flag && !this.EquipingStep2Flag)
		{
			this.EquipingStep1Flag = false;
			ClearEquipInfo();
		}
		else if( this.EquipingStep1Flag && this.EquipingStep2Flag )
		{
			this.ClearOblationItem();
			this.SetStepFalg2( false );
		}
	}
};
