/*
 * Builds one row for each achievement whose ApearUI value is 2 or 3. Each row is a clone of the
 * Unit prefab placed under this grid, and it receives its ID, its appear mode and its formatted
 * message. Once the grid has been laid out, the grandparent object is hidden. Later, UpdateData
 * asks every row to show or hide itself and then lays the grid out again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArenaAwareList : MonoBehaviour
{
	public GameObject Unit;

	private UIGrid Grid;
	private List<AwareUnit> AwareUnitList;

	void OnDestroy()
	{
		Unit = null;
		Grid = null;
		for (int i = 0; i < AwareUnitList.Count; i++)
		{
			AwareUnitList[i] = null;
		}
	}

	
	void Awake()
	{
		GameObject Obj = null;
		AwareUnitList = new List<AwareUnit>();
		foreach(KeyValuePair<int,Dictionary<string,object>> pair in Singleton<AchievementMgr>.instance().GetAllAchievement())
			switch ((int)pair.Value["ApearUI"])
			{
				case 2: 
				case 3:
					Obj = Instantiate(Unit) as GameObject;
					DestroyImmediate(Obj.GetComponent<UIPanel>());
					Obj.transform.parent = transform;
					AwareUnit NewUnit = Obj.GetComponentInChildren<AwareUnit>();
					AwareUnitList.Add(NewUnit);
					NewUnit.ID = pair.Key;
					NewUnit.AppearUI = (int)pair.Value["ApearUI"];
					NewUnit.ShowMsg(pair.Value["ShowMsg"] as string, pair.Value["Action"] as string, (int)pair.Value["ClearDate"]);
					break;	
			}
		Grid = GetComponent<UIGrid>();
		Grid.Reposition();
		// Hiding the grandparent here keeps the list out of view until something activates it
		// again.
		transform.parent.parent.gameObject.SetActive(false);
	}


	void OnEnable()
	{
		transform.parent.GetComponent<UIDraggablePanel>().verticalScrollBar.gameObject.SetActive(true);
	}

	void OnDisable()
	{
	}

	public void UpdateData()
	{
		foreach(AwareUnit Unit in AwareUnitList)
			Unit.ShowUI();

		// Rows toggled in ShowUI change which children are active, so the grid is repositioned
		// after them.
		Grid.Reposition();
	}
}
