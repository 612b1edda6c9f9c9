/*
 * Fills this grid with one row per entry of the PK list selected by
 * ProcessingInfo.instance.Arena_ListType. Existing child rows are reused, and a new row is cloned
 * from the Unit prefab only when more are needed. The list refreshes whenever the object is
 * enabled, and when the PK data ready event fires while the object is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaPlayerList : MonoBehaviour
{
	public GameObject Unit;

	void OnDestroy()
	{
		Unit = null;
	}

	
	void Awake()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_PKData_Ready, this.UpdateDataEvent);
	}


	void OnEnable()
	{
		UpdateData();
	}

	void OnDisable()
	{
	}

	private void UpdateDataEvent(string eventName, params object[] args)
	{
		if (this == null || !gameObject.activeSelf || !gameObject.activeInHierarchy)
			return;
		UpdateData();
	}
	public void UpdateData()
	{
		int ID = 0;
		UIGrid Grid = GetComponent<UIGrid>();

		List<PKData> BillBoard = null;
		switch (ProcessingInfo.instance.Arena_ListType)
		{
			case "Challenger":
				BillBoard = Singleton<PKDataMgr>.instance().GetChallengeList();
				break;
			case "GlobalBillBoard":
				BillBoard = Singleton<PKDataMgr>.instance().GetGlobalBillBoard();
				break;
			case "Friend":
				BillBoard = Singleton<FriendDataMgr>.instance().GetFriendPKRankList();
				break;
			case "Revenge":
				BillBoard = Singleton<PKDataMgr>.instance().GetRevengeList();
				break;
		}
		ID = 0;
		// Rows beyond the list length are deactivated rather than destroyed, so a later, longer
		// list reuses them. With 8 children and 5 entries, children 5 to 7 end up hidden.
		for (; ID < BillBoard.Count; ID++)
		{
			GameObject Obj = null;
			if (ID < transform.childCount)
			{
				Obj = transform.GetChild(ID).gameObject;
				Obj.SetActive(true);
			}
			else
			{
				Obj = Instantiate(Unit) as GameObject;
				DestroyImmediate(Obj.GetComponent<UIPanel>());
				Obj.transform.parent = transform;
				Grid.Reposition();
			}
			// The row index doubles as the index EnemyUnit uses to read its entry back from the
			// same list.
			Obj.GetComponentInChildren<EnemyUnit>().ID = ID;
		}
		for (; ID < transform.childCount; ID++)
			transform.GetChild(ID).gameObject.SetActive(false);
	}
}
