/*
 * Builds the pet-book grid once in Awake, one entry per PetTable row with a nonzero Book_ID, and
 * sets ProcessingInfo.Introducing while the list is enabled.
 */
using UnityEngine;

public class PetIntroductionList : MonoBehaviour {

	public GameObject PetIntroductionUnit;

	void OnDestroy()
	{
		PetIntroductionUnit = null;
	}

	void Awake()
	{
		int bookID;
		foreach (int key in EntityManager.Instance.PetTable.GetRowKeys())
		{
			bookID = EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID", key);
			if (bookID == 0)
				continue;
			GameObject obj = Instantiate(PetIntroductionUnit) as GameObject;
			DestroyImmediate(obj.GetComponent<UIPanel>());
			obj.transform.parent = transform;
			obj.transform.localScale = new Vector3(1, 1, 1);
			PetIntroductionIcon icon = obj.transform.FindChild("Icon").GetComponent<PetIntroductionIcon>();
			// ID must come before Enable: Enable redraws the quality badge from id, and with id
			// still 0 it would use quality 1.
			icon.ID = key;
			icon.Enable = Singleton<PetBookMgr>.instance().GetPetInCollectionInfo(key);
			// The entry is named by its zero-padded book number, so Book_ID 7 gives "0007".
			icon.transform.parent.name = string.Format("{0:d4}", bookID).ToString();
		    obj.SetActive(true);
		}
		// Lays out the grid once, after every entry has been added.
		GetComponent<UIGrid>().Reposition();
	}

	void OnEnable () 
	{
		ProcessingInfo.instance.Introducing = true;
	}
	
	void OnDisable () 
	{
		ProcessingInfo.instance.Introducing = false;
	}
}
