/*
 * Switches from this page to StartPage by deactivating itself, and reactivates the two EnableObj
 * objects each time it is enabled.
 */
using UnityEngine;

public class StageSelectPage : MonoBehaviour 
{

    void OnDestroy()
    {
        StartPage = null;
        EnableObj0 = null;
        EnableObj1 = null;
    }


	public GameObject 	StartPage;

	//Stage_Detail 要被關閉的物件0
	public GameObject 	EnableObj0;

	//Stage_Detail 要被關閉的物件1
	public GameObject 	EnableObj1;
	
	/// <summary>
	/// 翻頁用的函式.
	/// </summary>
	public void ChangePage()
	{
		//當前的障
		gameObject.SetActive(false);
		
		//將前往那一張UI打開
		StartPage.SetActive(true);
	}
	
	void OnEnable()
	{
		//打開所有物件
        EnableObj0.SetActive(true);
        EnableObj1.SetActive(true);
	}
}
