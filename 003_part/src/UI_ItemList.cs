using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The result list window ("Anchor_Center/UI_ItemList"): a title and a grid of ItemListUnit entries,
/// one per pet, item or equipment ID. ProcessingInfo.ShowResultList opens it, e.g. for a stage's
/// drop table (with detail) or the items a converted pet gave (without). Entries are pooled and
/// reused.
/// </summary>
public class UI_ItemList : MonoBehaviour
{
	public UILabel Title_UI;
	public UIGrid Grid;
	public GameObject Unit;
	public GameObject UI_ItemDesc;

	private List<GameObject> listUnit = new List<GameObject>();

	void OnDestroy()
	{
		Title_UI = null;
		Grid = null;
		Unit = null;
		UI_ItemDesc = null;
		listUnit.Clear();
	}

	/// <summary>
	/// IDList holds the IDs as boxed numbers (ints, or longs from JSON). With ShowDetail a click on
	/// an entry opens UI_ItemDesc; without it the entries only show.
	/// </summary>
	public void UpdateList(List<object> IDList, string strTitle, bool ShowDetail)
	{
		gameObject.SetActive(true);
		Title_UI.text = strTitle;

		foreach (GameObject obj in listUnit)
		{
			obj.SetActive(false);
		}

		for (int i = 0; i < IDList.Count; i++)
		{
			if (i >= listUnit.Count)
			{
				listUnit.Add(CreateUnit());
			}
			GameObject UnitObj = listUnit[i];
			UnitObj.SetActive(true);

			ItemListUnit ILU = UnitObj.GetComponent<ItemListUnit>();
			ILU.TargetType = -1;
			ILU.UI_ItemDesc = UI_ItemDesc;
			ILU.SetID(Convert.ToInt32(IDList[i]));
			// ID 0 makes ItemListUnit.OnClick open no description.
			if (!ShowDetail)
			{
				ILU.ID = 0;
			}
		}

		Grid.Reposition();
	}

	private GameObject CreateUnit()
	{
		GameObject UnitObj = UnityEngine.Object.Instantiate(Unit) as GameObject;
		// The prefab's own UIPanel is removed so the entry draws under the grid's panel.
		UnityEngine.Object.DestroyImmediate(UnitObj.GetComponent<UIPanel>());
		UnitObj.transform.parent = Grid.transform;
		UnitObj.transform.localScale = new Vector3(1, 1, 1);
		UnitObj.transform.localPosition = Vector3.zero;
		return UnitObj;
	}
}
