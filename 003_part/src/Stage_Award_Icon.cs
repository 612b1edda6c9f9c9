/*
 * Shows one stage reward. Setting ItemID picks the icon, the quality frame and, for pets, a star
 * count from the item tables. Enable dims or restores the icon, and a click toggles the item
 * description panel for that item.
 */
using UnityEngine;

public class Stage_Award_Icon : MonoBehaviour
{
    public UISprite Quality_UI;
    public UISprite Star;
    public UILabel Star_Num;
    public ItemDescUI ItemDesc_UI;
    int itemID;

    void OnDestroy()
    {
        Quality_UI = null;
        if(ItemDesc_UI != null)
            ItemDesc_UI.gameObject.SetActive(false);
        ItemDesc_UI = null;
    }

    /// <summary>
    /// Hides the description panel whenever this icon is disabled, so the panel is not left open by
    /// itself.
    /// </summary>
    void OnDisable()
    {
        if (ItemDesc_UI != null)
            ItemDesc_UI.gameObject.SetActive(false);        
    }

    void Awake()
    {
        // Removes any UIPanel component on the parent object once, when this icon is created.
        DestroyImmediate(this.transform.parent.GetComponent<UIPanel>());
    }

    /// <summary>
    /// Setting -1 hides the whole parent object, 0 shows a fixed dropped-item sprite with no
    /// quality frame, and other IDs are looked up by item type. Stars are hidden at the start of
    /// every set and shown again only for pets.
    /// </summary>
    public int ItemID
    {
        set
        {
            itemID = value;
            Star.enabled = Star_Num.enabled = false;

            if (itemID == -1)
            {
                this.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                UISprite IconUI = base.GetComponent<UISprite>();
                if (itemID == 0)
                {
                    IconUI.spriteName = "Icon_Dropped_T28";
                    Quality_UI.enabled = false;
                }
                else
                {
                    eItemType Type = Singleton<ItemMgr>.instance().GetItemTypeByItemID(itemID);

                    switch(Type)
                    {
                        case eItemType.Item:
                        {
                            IconUI.spriteName = EntityManager.Instance.ItemTable.ReadField_AsString("Icon", itemID);
                        }break;

                        case eItemType.Equit:
                        {
                            IconUI.spriteName = EntityManager.Instance.EquipTable.ReadField_AsString("Icon", itemID);
                        }break;

                        case eItemType.Pet:
                        {
                            IconUI.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", itemID);
                            Star.enabled = Star_Num.enabled = true;
                            Star_Num.text = EntityManager.Instance.PetTable.ReadField_AsString("Pet_star", itemID);
                        }break;
                    }
                    // Quality 1 hides the frame and 2 to 6 show the matching sprite; other values
                    // leave the frame as it was.
                    int iQuality = System.Convert.ToInt32(Singleton<ItemMgr>.instance().Get(itemID, "Quality_Icon"));
                    switch (iQuality)
                    {
                        case 1:
                            Quality_UI.enabled = false;
                            break;
                        case 2:
                            Quality_UI.spriteName = "Icon_Tensei_B02";
                            Quality_UI.enabled = true;
                            break;
                        case 3:
                            Quality_UI.spriteName = "Icon_Tensei_B03";
                            Quality_UI.enabled = true;
                            break;
                        case 4:
                            Quality_UI.spriteName = "Icon_Tensei_B04";
                            Quality_UI.enabled = true;
                            break;
                        case 5:
                            Quality_UI.spriteName = "Icon_Tensei_B05";
                            Quality_UI.enabled = true;
                            break;
                        case 6:
                            Quality_UI.spriteName = "Icon_Tensei_B06";
                            Quality_UI.enabled = true;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// False tints the icon and its quality frame to half grey, and true restores white; the
    /// property can only be written.
    /// </summary>
    public bool Enable
    {
        set
        {
            UISprite IconUI = base.GetComponent<UISprite>();
            if (value == false)
            {
                Quality_UI.color = IconUI.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
            else
            {
                Quality_UI.color = IconUI.color = new Color(1, 1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Clicking the ID-0 reward does nothing. Otherwise the click toggles the description panel and
    /// sends it the ID only when the panel ends up shown.
    /// </summary>
    void OnClick()
    {
        if (itemID == 0)
            return;

        ItemDesc_UI.gameObject.SetActive(!ItemDesc_UI.gameObject.activeSelf);
        if (ItemDesc_UI.gameObject.activeSelf)
            ItemDesc_UI.SendMessage("SetItemID", new object[] { itemID });

    }
}
