using UnityEngine;
using System;

/// <summary>
/// One item slot of the backpacks and the gacha result. ItemSlotMgr reaches it by the slot's
/// GameObject name through SendMessage (SetItemSlot, SetItemIcon, Disable). The item is drawn on
/// the child sprite "ItemIcon"; the caption goes to the sibling label "BackPackSelectLabel" that
/// the backpack views create next to each slot (the gacha slots have none).
/// </summary>
public class ItemSlot : MonoBehaviour
{
	private UISprite ItemIcon = null;

	private UInt64 m_SlotItemUID = 0;
	private bool m_IsAnimation = false;
	private bool m_IsWaitShow = false;
	private float m_fShowTime = 0.0f;
	private string m_strSlotName = string.Empty;

	void Awake()
	{
		FindUI();
	}

	void OnDestroy()
	{
		if (m_strSlotName != string.Empty)
		{
			Singleton<ItemSlotMgr>.instance().CancelRegisterItemSlot(m_strSlotName);
		}
		ItemIcon = null;
	}

	/// <summary>
	/// An empty name registers the slot under its GameObject name.
	/// </summary>
	public void RegisterItemSlotMgr(string strName_)
	{
		if (string.IsNullOrEmpty(strName_))
		{
			strName_ = gameObject.name;
		}
		m_strSlotName = strName_;
		Singleton<ItemSlotMgr>.instance().RegisterItemSlot(m_strSlotName, gameObject);
	}

	public UInt64 GetSlotUID()
	{
		return m_SlotItemUID;
	}

	/// <summary>
	/// Args_ is { UInt64 ItemUID, bool IsAnimation, float DelayTime }. The UID is taken at once;
	/// the icon appears after the delay, faded in when IsAnimation is set.
	/// </summary>
	public void SetItemSlot(object[] Args_)
	{
		m_SlotItemUID = (UInt64)Args_[0];
		m_IsAnimation = (bool)Args_[1];
		float fDelayTime = (float)Args_[2];

		if (fDelayTime > 0.0f)
		{
			m_IsWaitShow = true;
			m_fShowTime = Time.time + fDelayTime;
		}
		else
		{
			m_IsWaitShow = false;
			ShowItem();
		}
	}

	/// <summary>
	/// Args_ is { string SpriteName }. Shows a sprite that is not an item (the gacha egg), so the
	/// slot holds no UID.
	/// </summary>
	public void SetItemIcon(object[] Args_)
	{
		m_IsWaitShow = false;
		m_SlotItemUID = 0;
		FindUI();
		if (ItemIcon == null)
			return;

		ItemIcon.spriteName = (string)Args_[0];
		ItemIcon.enabled = true;
	}

	public void Disable()
	{
		m_IsWaitShow = false;
		m_SlotItemUID = 0;
		FindUI();
		if (ItemIcon != null)
		{
			ItemIcon.enabled = false;
		}
	}

	public void ResetItemSlot()
	{
		Disable();
		ResetAlpha();
	}

	public void ResetAlpha()
	{
		FindUI();
		if (ItemIcon != null)
		{
			ItemIcon.alpha = 1.0f;
		}
		SetSelectText(string.Empty);
	}

	public void SetHalfAlpha(string strMsg_)
	{
		FindUI();
		if (ItemIcon != null)
		{
			ItemIcon.alpha = 0.5f;
		}
		SetSelectText(strMsg_);
	}

	/// <summary>
	/// Marks an item that a pet wears; the mark is taken off again once the item is no longer worn.
	/// </summary>
	public void SetEquiping()
	{
		if (m_SlotItemUID != 0 && PetTeamManager.instance.EquipMap.ContainsKey(m_SlotItemUID))
		{
			SetSelectText("裝備中");
		}
		else if (GetSelectLabel() != null && GetSelectLabel().text == "裝備中")
		{
			SetSelectText(string.Empty);
		}
	}

	/// <summary>
	/// In the two sell modes a click adds the item to BackpackMgr.SellItemList or takes it out
	/// again; the list is what "SellItems" and "EqTrans" send. Worn equipment is not taken.
	/// </summary>
	void OnClick()
	{
		BackPackMode Mode = Singleton<BackpackMgr>.instance().OpenBackPackMode;
		if (Mode != BackPackMode.ItemSellBackPack && Mode != BackPackMode.EqSellBackPack)
			return;
		if (m_SlotItemUID == 0)
			return;
		// The click that ends a long press only closes the description.
		ItemPress Press = GetComponent<ItemPress>();
		if (Press != null && Press.ShowBox)
			return;
		if (Mode == BackPackMode.EqSellBackPack && PetTeamManager.instance.EquipMap.ContainsKey(m_SlotItemUID))
			return;

		if (Singleton<BackpackMgr>.instance().SellItemList.Contains(m_SlotItemUID))
		{
			Singleton<BackpackMgr>.instance().SellItemList.Remove(m_SlotItemUID);
			ResetAlpha();
		}
		else
		{
			Singleton<BackpackMgr>.instance().SellItemList.Add(m_SlotItemUID);
			SetHalfAlpha("已點選");
		}
	}

	void Update()
	{
		if (m_IsWaitShow && Time.time >= m_fShowTime)
		{
			m_IsWaitShow = false;
			ShowItem();
		}
	}

	void ShowItem()
	{
		FindUI();
		if (ItemIcon == null)
			return;
		if (m_SlotItemUID == 0)
		{
			ItemIcon.enabled = false;
			return;
		}

		int iItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(m_SlotItemUID);
		ItemIcon.spriteName = Singleton<ItemMgr>.instance().GetItemIcon(iItemID);
		ItemIcon.enabled = true;

		if (m_IsAnimation)
		{
			ItemIcon.alpha = 0.0f;
			TweenAlpha.Begin(ItemIcon.gameObject, 0.3f, 1.0f);
		}
	}

	void SetSelectText(string strMsg_)
	{
		UILabel SelectLabel = GetSelectLabel();
		if (SelectLabel != null)
		{
			SelectLabel.text = strMsg_;
		}
	}

	/// <summary>
	/// Not cached, because a cloned slot is moved under its container after Awake.
	/// </summary>
	UILabel GetSelectLabel()
	{
		if (transform.parent == null)
			return null;
		Transform LabelTF = transform.parent.FindChild("BackPackSelectLabel");
		if (LabelTF == null)
			return null;
		return LabelTF.GetComponent<UILabel>();
	}

	void FindUI()
	{
		if (ItemIcon == null)
		{
			Transform IconTF = transform.FindChild("ItemIcon");
			if (IconTF != null)
				ItemIcon = IconTF.GetComponent<UISprite>();
		}
	}
}
