/*
 * Restores the stage-select screen after the level button is clicked: OnClick only raises a flag,
 * and Update acts on it once the level panel is active. BackType picks which view is rebuilt
 * through BattleStageMgr. It also decides which of the two tab buttons is shown pressed and which
 * dark overlays and labels are visible. NormalBtn resets BackType to 0 through this component.
 */
using UnityEngine;

public class LevelBtn : MonoBehaviour
{

	public GameObject LevelPanel;
	public GameObject reBlackNormal;
	public GameObject reBlackActivity;
	public GameObject ActiveLabel;
	public GameObject disActiveLabel;
	public GameObject disActiveLabel2;
	public GameObject NormalBtn;
	public GameObject ActiveBtn;
	public GameObject Stage;
	public GameObject TeamAttack;
	public GameObject BackGround;
	public GameObject YellowTitle;
	bool onOpen = false;
	public int BackType = 0;
	// Use this for initialization

	void Start()
	{

	}

	// Update is called once per frame

	void Update()
	{

		// The flag stays raised until LevelPanel is active, so the restore runs once per click, on
		// the first frame the panel is showing.
		if (onOpen && LevelPanel.active == true) {
			onOpen = false;
			BackGround.SetActive(true);

			NormalBtn.SetActive(true);
			ActiveBtn.SetActive(true);

			// Unless NewPlayerState is -2, any stored BackType is overridden and the plain normal
			// list is shown.
			if (Singleton<PlayerInfo>.instance().NewPlayerState != -2) {
				BackType = 0;
			}

			if (BackType == 0) {
				BattleStageMgr.m_instance.GetNormalStage();
				reBlackNormal.SetActive(false);
				reBlackActivity.SetActive(false);
				ActiveLabel.SetActive(true);

				// NormalBtn was just activated, so this is false only when one of its parents is
				// inactive; then Stage is shown in place of TeamAttack.
				if (NormalBtn.activeInHierarchy == false) {
					TeamAttack.SetActive(false);
					Stage.SetActive(true);
				}
				NormalBtn.GetComponent<UIImageButton>().SendMessage("OnPress", true);
				ActiveBtn.GetComponent<UIImageButton>().SendMessage("OnPress", false);
				ActiveLabel.SetActive(true);
				if (disActiveLabel != null)
					disActiveLabel.SetActive(false);
				if (disActiveLabel2 != null)
					disActiveLabel2.SetActive(false);

			} else if (BackType == 1) {
				// BackType 1 reopens a normal sub-stage view: the back flag is set on the manager
				// before the stage list is fetched, and the title label is hidden.
				BattleStageMgr.m_instance.isBackFlag = true;
				Stage.SetActive(true);
				BattleStageMgr.m_instance.GetNormalStage();
				NormalBtn.GetComponent<UIImageButton>().SendMessage("OnPress", true);
				ActiveBtn.GetComponent<UIImageButton>().SendMessage("OnPress", false);
				reBlackActivity.SetActive(false);
				ActiveLabel.SetActive(false);
				reBlackNormal.SetActive(true);
				if (disActiveLabel != null)
					disActiveLabel.SetActive(false);
				disActiveLabel2.SetActive(true);
				BattleStageMgr.m_instance.TitleLableSetActive(false);


			} else if (BackType == 2) {
				Stage.SetActive(true);
				BattleStageMgr.m_instance.GetActivityStage();
				ActiveBtn.GetComponent<UIImageButton>().SendMessage("OnPress", true);
				NormalBtn.GetComponent<UIImageButton>().SendMessage("OnPress", false);
				if (disActiveLabel != null)
					disActiveLabel.SetActive(false);
				if (disActiveLabel2 != null)
					disActiveLabel2.SetActive(false);

			} else if (BackType == 3) {
				Stage.SetActive(true);
				// BackType 3 reopens an activity sub-stage, using the page stage ID the manager
				// kept.
				BattleStageMgr.m_instance.GetActivity_UnderlyingStage(BattleStageMgr.m_instance.iPageStageID);
				reBlackActivity.SetActive(true);
				ActiveLabel.SetActive(false);
				reBlackNormal.SetActive(false);


				if (disActiveLabel2 != null)
					disActiveLabel2.SetActive(false);
				disActiveLabel.SetActive(true);

				ActiveBtn.GetComponent<UIImageButton>().SendMessage("OnPress", true);
				NormalBtn.GetComponent<UIImageButton>().SendMessage("OnPress", false);
				BattleStageMgr.m_instance.TitleLableSetActive(false);

			}
		}
	}

	void OnClick()
	{
		onOpen = true;
	}
}
