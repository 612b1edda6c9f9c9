/*
 * Drives a recycled vertical list of equipment for the current pet, reusing a fixed set of child
 * cells while DataList can be longer. UpdateList builds DataList from the backpack and assigns
 * item UIDs to cells. Each frame, Update moves a cell from one end to the other once the parent
 * has scrolled a cell height, then rescales cells by their distance from world y 0. The largest
 * cell becomes the focus, and SetEquipInfo shows its details and its stat differences against the
 * pet's current equipment.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingleLineList : MonoBehaviour {
	public List<CItemData> DataList = new List<CItemData>();
	public GameObject Unit;
	
	/// <summary>
	/// HeadIndex and TileIndex are the child indices of the top and bottom cells, and ItemIndex is
	/// the DataList index shown at the head; all three wrap modulo their counts.
	/// </summary>
	int HeadIndex, TileIndex, ItemIndex;
	int childCount;
	float cellHeight, OrgY, CenterY, Dist;
	
	public UILabel EquipName, EquipLV, EquipDesc;
	public UILabel HP, Heal,
	Atk, Def,
	Cri, Un_Cri;
	public Button_EquipChange Button;
    public Button_EquipCompare CButton;
	public int PCenterIndex;
	
	Dictionary<string, int> EquipValue, NewEquipValue;
	List<ItemIconUnit> IconUIList;
    bool InHead = false;
	
	void Awake()
	{
		childCount = transform.GetChildCount();
		IconUIList = new List<ItemIconUnit>(childCount);
		for(int i=0;i<childCount; i++)
		{
			// Cells are found by name, so the children must be named "0" to childCount-1 and each
			// must hold an ItemIconUnit.
			ItemIconUnit Icon = transform.FindChild(i + "").GetComponentInChildren<ItemIconUnit>();
			IconUIList.Add(Icon);
		}
		cellHeight = GetComponent<UIGrid>().cellHeight;
	}
	
	void OnDestroy()
	{
		Unit = null;
		EquipName = null;
		EquipLV = null;
		EquipDesc = null;
		HP = null;
		Heal = null;
		Atk = null;
		Def = null;
		Cri = null;
		Un_Cri = null;
		Button = null;
        CButton = null;
		for(int i=0;i<childCount; i++)
		{
			IconUIList[i] = null;
		}
	}
		
	void OnEnable()
	{
		UpdateList();
	}
		
	public void UpdateList()
	{
		if(ProcessingInfo.instance.Introducing || ProcessingInfo.instance.PetUID < 0)
		{
			return;
		}

		DataList.Clear();
		int CurPetJob = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID);
		int IDConvert;
		ulong UIDConvert;
		
        List<CItemData> ttDataList = new List<CItemData>();
        List<CItemData> KeepTid = new List<CItemData>();

        foreach (CItemData data in Singleton<BackpackMgr>.instance().GetEqBackpackData())
        {
            IDConvert = EntityManager.Instance.EquipTable.ReadField_AsInt("Equip_App_Profession", System.Convert.ToInt32(data.Get("ItemID")));
			// Keeps only items whose Equip_App_Profession is 5 or matches the pet's Pet_Job.
			if (IDConvert !=5 && IDConvert != CurPetJob)
			{
				continue;
			}
			UIDConvert = data.GetItemUID();
			
			// Items worn by another pet go to ttDataList, and unworn items go to KeepTid. DataList
			// therefore lists unworn items first and leaves out the current pet's own gear.
			if (true == PetTeamManager.instance.EquipMap.ContainsKey(UIDConvert))
			{
				if(false == PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].petEquip.Contains(UIDConvert))
				{
					ttDataList.Add(data);
				}
			}
            else
            {
				KeepTid.Add(data);
            }
		}
		DataList.AddRange(KeepTid);
        DataList.AddRange(ttDataList);

        if (DataList.Count == 0)
            CButton.Click("Skill");
		TileIndex = 0;
		
        ItemIconUnit Icon;

		// Cells beyond DataList are hidden, and TileIndex becomes the first hidden cell: 5 cells
		// with 3 items show cells 0 to 2 and set TileIndex to 3. With every cell filled, TileIndex
		// stays 0 and becomes childCount-1 below.
		for(int i=0; i<childCount; i++)
		{
            Icon = IconUIList[i];
			Icon.transform.parent.gameObject.SetActive(i < DataList.Count);		
			if(i < DataList.Count)
			{
				Icon.Type = ItemType.Equip;	
				Icon.UID = DataList[i].GetItemUID();
			}
			else if(TileIndex == 0)
			{
				TileIndex = i; 
			}
		}
		
		if(0 == TileIndex)
		{
			TileIndex = childCount-1;
		}
		
		GetComponent<UIGrid>().Reposition();
		OrgY = ItemIndex = HeadIndex = 0;
		CenterY = 0;
		
		// Dist is half the world-space vertical span from the head cell to the tail cell; it is
		// the distance at which UpdateScale's raw scale reaches 0.
		Dist = (Mathf.Abs(transform.GetChild(HeadIndex).position.y - transform.GetChild(TileIndex).position.y))/2.0f;
		
		if(NotFullList() && DataList.Count > 0)
        {
            GetComponent<UISingleLineCenter>().MoveDirect(0);
        }

        UpdateDesc();
	}

    public void UpdateDesc()
    {
        // EquipValue must be set before UpdateScale(true), because that calls SetEquipInfo, whose
        // label diffs subtract EquipValue.
        EquipValue = PetTeamManager.instance.GetEquipValue(ProcessingInfo.instance.PetUID);
        UpdateScale(true);
        GetComponent<UISingleLineCenter>().MoveDirect(-1);
    }
	
	void Update ()
	{
		if(ProcessingInfo.instance.Introducing || ProcessingInfo.instance.PetUID < 0)
		{
			return;
		}
		UpdateListPosition();
		UpdateScale();
	}
	public void UpdateListPosition()
	{
        // With fewer items than cells, every item already has a cell, so no recycling is done;
        // this also covers an empty DataList.
        if (NotFullList())
			return;
		// Once the head cell is more than one cellHeight up, it moves below the last cell and
		// shows item ItemIndex+childCount. With 5 cells and 7 items at ItemIndex 0 it shows item
		// 5, then all indices step forward.
		if(transform.GetChild(HeadIndex).localPosition.y + transform.parent.localPosition.y > cellHeight)
		{
			transform.GetChild(HeadIndex).localPosition = transform.GetChild((HeadIndex+childCount-1)%childCount).localPosition - new Vector3(0,cellHeight,0);
			transform.GetChild(HeadIndex).GetComponentInChildren<ItemIconUnit>().UID = DataList[(ItemIndex+childCount)%DataList.Count].GetItemUID();
			HeadIndex = (HeadIndex+1)%childCount;
			TileIndex = (TileIndex+1)%childCount;
			ItemIndex = (ItemIndex+1)%DataList.Count;
		}
		else if(transform.GetChild(HeadIndex).localPosition.y + transform.parent.localPosition.y < 0 )
		{
			transform.GetChild(TileIndex).localPosition = transform.GetChild(HeadIndex).localPosition + new Vector3(0,cellHeight,0);
			transform.GetChild(TileIndex).GetComponentInChildren<ItemIconUnit>().UID = DataList[(ItemIndex-1+DataList.Count)%DataList.Count].GetItemUID();
			HeadIndex = (HeadIndex-1+childCount)%childCount;
			TileIndex = (TileIndex-1+childCount)%childCount;
			ItemIndex = (ItemIndex-1+DataList.Count)%DataList.Count;
		}
	}

    public void UpdateListPosition(bool Up)
    {
        if (NotFullList())
            return;
        if (Up)
        {
            transform.GetChild(HeadIndex).localPosition = transform.GetChild((HeadIndex + childCount - 1) % childCount).localPosition - new Vector3(0, cellHeight, 0);
            transform.GetChild(HeadIndex).GetComponentInChildren<ItemIconUnit>().UID = DataList[(ItemIndex + childCount) % DataList.Count].GetItemUID();
            HeadIndex = (HeadIndex + 1) % childCount;
            TileIndex = (TileIndex + 1) % childCount;
            ItemIndex = (ItemIndex + 1) % DataList.Count;
        }
        else
        {
            transform.GetChild(TileIndex).localPosition = transform.GetChild(HeadIndex).localPosition + new Vector3(0, cellHeight, 0);
            transform.GetChild(TileIndex).GetComponentInChildren<ItemIconUnit>().UID = DataList[(ItemIndex - 1 + DataList.Count) % DataList.Count].GetItemUID();
            HeadIndex = (HeadIndex - 1 + childCount) % childCount;
            TileIndex = (TileIndex - 1 + childCount) % childCount;
            ItemIndex = (ItemIndex - 1 + DataList.Count) % DataList.Count;
        }
    }
	
	void UpdateScale(bool ForceUpdate = false)
	{
		// Runs only when forced or when the parent's y has changed since the last pass.
		if(ForceUpdate || OrgY != transform.parent.localPosition.y)
		{
			Transform Child;
			float MaxScale = 0, Scale = 1;
			int MaxIndex = 0;
			for(int i=0; i<childCount; i++)
			{
				if(i >= DataList.Count)
					break;
                Child = transform.GetChild(i);
				// The raw scale is 1 at world y 0 and falls linearly to 0 at Dist, then is pulled
				// 30% toward 1. With Dist 1 and y 0.5 that gives 0.5, then 0.65, shown at the 0.75
				// floor; the focus is picked before the floor applies.
				Scale = (Dist - Mathf.Abs(Child.position.y))/Dist;
				Scale = Scale + (1f-Scale) * 0.3f;
				if(MaxScale < Scale)
				{
					MaxIndex = i;
					MaxScale = Scale;
				}
				if(Scale < 0.75f)
				{
					Scale = 0.75f;
				}
				Child.localScale = new Vector3(Scale, Scale, Scale);
			}
			SetEquipInfo(MaxIndex);
			OrgY = transform.parent.localPosition.y;
		}
	}
	
	void SetEquipInfo(int Index)
	{
		if(Index >= DataList.Count)
			return;
		
		ulong UID = transform.GetChild(Index).GetComponentInChildren<ItemIconUnit>().UID;
		Button.ItemUID = UID;
        ulong UIDD = UID;

        CItemData item = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(UIDD);
		int IDD = System.Convert.ToInt32(item.Get("ItemID"));
		NewEquipValue = PetTeamManager.instance.GetEquipValue(ProcessingInfo.instance.PetUID, UIDD);
		
		EquipName.text = Singleton<ItemMgr>.instance().GetColorItemName(IDD);
		EquipLV.text = "LV : " + item.Get("StrengthLV").ToString();
		EquipDesc.text = Singleton<ItemMgr>.instance().GetDynamicItemDesc(item) + "\n\n" + item.GetSubSkillDesc();
		
		SetLableUI(HP, "HP");
		SetLableUI(Heal, "Heal");
		SetLableUI(Atk, "Damage");
		SetLableUI(Def, "Defense");
		SetLableUI(Cri, "Crit");
		SetLableUI(Un_Cri, "Resist_Crit");
		
		PCenterIndex = Index;
	}
	
	void SetLableUI(UILabel Lable, string Key)
	{
		// Both dictionaries must hold Key. A positive difference shows red with an up arrow, so
		// 120 against 100 gives "[FF0000]▲20"; a negative one shows green with a down arrow, and
		// zero clears the label.
		int Diff = NewEquipValue[Key] - EquipValue[Key];
		if(Diff > 0)
		{
			Lable.text = "[FF0000]▲" + Diff;
		}
		else if(Diff < 0)
		{
			Lable.text = "[00FF00]▼" + (-Diff);
		}
		else
		{
			Lable.text = string.Empty;
		}
	}
	
    public bool NotFullList()
    {
        return DataList.Count < childCount;
    }

    public int GetObjNum()
    {
        if (DataList.Count >= childCount)
            return childCount;
        else
            return DataList.Count;
    }
}
