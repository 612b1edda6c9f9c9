/*
 * Switches the stage list to normal stages when clicked, resetting the tab overlays and labels and
 * recording BackType 0 on the main menu button's LevelBtn.
 */
using UnityEngine;

public class NormalBtn : MonoBehaviour
{
	public GameObject reBlackNormal;
	public GameObject reBlackActivity;
	public GameObject ActiveLabel;
	public GameObject disActiveLabel;
	public GameObject disActiveLabel2;
	private GameObject MainBtn;
	public GameObject ActiveBtn;

	// Use this for initialization

	void Start()
	{
		// Looked up by name; that object must exist and carry a LevelBtn, or OnClick fails at its
		// last step.
		MainBtn = GameObject.Find("ImageButton_Main_Rightmenu01");
	}

	// Update is called once per frame

	void Update()
	{

	}
	void OnEnable()
	{
		disActiveLabel.SetActive(true);
	}
	void OnDisable()
	{
		disActiveLabel.SetActive(false);
	}
	void OnClick()
	{
		Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty);
		BattleStageMgr.m_instance.GetNormalStage();
		reBlackNormal.SetActive(false);
		reBlackActivity.SetActive(false);
		
		ActiveLabel.SetActive(true);
		ActiveBtn.GetComponent<UIImageButton>().SendMessage("OnPress", false);
		
		if (disActiveLabel != null)
			disActiveLabel.SetActive(false);
		if (disActiveLabel2 != null)
			disActiveLabel2.SetActive(false);

		MainBtn.GetComponent<LevelBtn>().BackType = 0;
	}
}
