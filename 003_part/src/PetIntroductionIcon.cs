/*
 * Shows one pet-book entry. The ID setter fills the icon, star count and book number from
 * PetTable. The Enable setter sets the icon, star and star count to 0.4 alpha or back to 1.0, then
 * redraws the quality badge. Sibling widgets are found under the parent transform. The
 * open-introduction event can switch a dimmed entry on, and a click opens SkillPage.
 */
using UnityEngine;

public class PetIntroductionIcon : MonoBehaviour
{
	public GameObject SkillPage;

	private UISlicedSprite Icon;
	private UISprite Quality;
	private UISprite Star;
	private UILabel StarNum;

	private UILabel Num;
	private int id;
	private bool enable;
	private int EventOpenIntroductionID = 0;

	void OnDestroy()
	{
		// Unregisters the handler added in Awake, so the event system stops calling UpdateUI on a
		// destroyed object.
		Singleton<EventSystemMgr>.instance().CancelEvent(EventOpenIntroductionID);
		SkillPage = null;
		Icon = null;
		Quality = null;
		Star = null;
		StarNum = null;
		Num = null;
	}

	void Awake()
	{
		Icon = GetComponent<UISlicedSprite>();
		Quality = transform.parent.FindChild("Quality").GetComponent<UISprite>();
		Star = transform.parent.FindChild("Star").GetComponent<UISprite>();
		StarNum = transform.parent.FindChild("StarNum").GetComponent<UILabel>();
		Num = transform.parent.FindChild("Num").GetComponent<UILabel>();
		// The returned id is kept so that OnDestroy can cancel this registration.
		EventOpenIntroductionID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Introduction, UpdateUI);
	}

	public void UpdateUI(string eventName, params object[] args)
	{
		// The first event argument is cast to int and compared with this pet's id; a match can
		// only turn a dimmed entry on, never off.
		if ((int)args[0] == id && enable == false)
			Enable = true;
	}

	public bool Enable
	{
		set {
			enable = value;
			if (Star == null)
				Star = transform.parent.FindChild("Star").GetComponent<UISprite>();
			if (enable)
			{
				Icon.alpha = Star.alpha = StarNum.alpha = 1.0f;
			}
			else
			{
				Icon.alpha = Star.alpha = StarNum.alpha = 0.4f;
			}
			// Badge visibility depends on enable, so the badge is redrawn on every change.
			SetQuality();
		}
	}

   public int  ID 
	   {
			set
			{
				id = value;
				// Widgets still unset are fetched here, so ID also works when it is assigned
				// before Awake has cached them.
				if (Icon == null)
					Icon = GetComponent<UISlicedSprite>();
				if (StarNum == null)
					StarNum = transform.parent.FindChild("StarNum").GetComponent<UILabel>();
				if (Num == null)
					Num = transform.parent.FindChild("Num").GetComponent<UILabel>();
				Icon.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", id);
				StarNum.text = EntityManager.Instance.PetTable.ReadField_AsString("Pet_star", id);
				// Appends the Book_ID text to whatever Num already shows instead of replacing it.
				Num.text += EntityManager.Instance.PetTable.ReadField_AsString("Book_ID", id);
			}
		
	}

	void SetQuality()
	{
		if (Quality == null)
			Quality = transform.parent.FindChild("Quality").GetComponent<UISprite>();
		// With no id set, quality stays 1; a table value of 0 hides the badge entirely.
		int quality = 1;
		if (id != 0)
			quality = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", id);
		Quality.gameObject.SetActive(enable && quality != 0);
		Quality.gameObject.GetComponent<TweenAlpha>().enabled = false;
		Quality.alpha = 1.0f;
		// On an enabled entry, quality 1 turns the sprite component off. Values 2 to 6 pick the
		// matching Icon_Tensei_B sprite, and other values keep the previous sprite name.
		switch (quality)
		{
			case 1:
				if (enable == true) 
					Quality.enabled = false;
				break ;
			case 2:
				Quality.spriteName = "Icon_Tensei_B02";
				break ;
			case 3:
				Quality.spriteName = "Icon_Tensei_B03";
				break ;
			case 4:
				Quality.spriteName = "Icon_Tensei_B04";
				break ;
			case 5:
				Quality.spriteName = "Icon_Tensei_B05";
				break ;
			case 6:
				Quality.spriteName = "Icon_Tensei_B06";
				break ;
		}
	}

	void OnClick()
	{
		// Stores this pet id in ProcessingInfo before showing SkillPage.
		ProcessingInfo.instance.PetUID = id;
		SkillPage.SetActive(true);
	}

}
