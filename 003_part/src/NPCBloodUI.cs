/*
 * Builds and updates a health bar above an NPC that is not in PK mode. UIInit loads the BloodUI
 * prefab, places it over the collider and parents it to the NPC. It then caches the NPC's
 * attribute components and picks an attribute icon. changeHPUI later sets the bar's fill from
 * current HP over initial HP. UIInit must run first, because changeHPUI does nothing while the
 * fill sprite is unset.
 */
using UnityEngine;

public class NPCBloodUI : MonoBehaviour {


    private UIFilledSprite BloodFilledUI = null;
    private EntityCommAttr CommAttrObj = null;
    private EntityNPC NPCObj = null;
    /// <summary>
    /// If this is set before UIInit runs, no bar is created and changeHPUI stays inert.
    /// </summary>
    bool mIsPK = false;

    void OnDestroy()
    {
        GameObject.DestroyImmediate(BloodFilledUI);
        BloodFilledUI = null;
        CommAttrObj = null;
        NPCObj = null;
    }

    void Start() {
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance BloodUI is PK.
    /// </summary>
    public bool IsPK
    {
        get { return mIsPK; }
        set { mIsPK = value; }
    }

    /// <summary>
    /// Creates the health bar above the NPC.
    /// </summary>
    public void UIInit()
    {
        if (IsPK) return;
        GameObject HPBar = Instantiate(Resources.Load("BloodUI")) as GameObject;
        BloodFilledUI = HPBar.GetComponentInChildren<UIFilledSprite>();

        // The bar sits one unit above the collider's full height, measured from the transform's
        // position, so taller colliders lift it higher.
        Vector3 TPos = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + gameObject.collider.bounds.size.y + 1, gameObject.transform.position.z);
        HPBar.transform.position = TPos;
        HPBar.transform.parent = gameObject.transform;

        CommAttrObj = GetComponent<EntityCommAttr>();
        NPCObj = GetComponent<EntityNPC>();

        #region 怪物技能属性
        GameObject AttrObj = HPBar.transform.FindChild("Attr").gameObject;
        // With no attribute the icon child is hidden; any other value, including ones not listed
        // below, gets a sprite name.
        if (CommAttrObj.SelfAttr == PetAttr.Nothing)
        {
            AttrObj.SetActive(false);
        }
        else
        {
            string strAttrPath = string.Empty;
            if (CommAttrObj.SelfAttr == PetAttr.Gold)
            {
                strAttrPath = "UniqueSkill_Main_Object04";
            }
            else if (CommAttrObj.SelfAttr == PetAttr.Wood)
            {
                strAttrPath = "UniqueSkill_Main_Object02";
            }
            else if (CommAttrObj.SelfAttr == PetAttr.Water)
            {
                strAttrPath = "UniqueSkill_Main_Object03";
            }
            else if (CommAttrObj.SelfAttr == PetAttr.Fire)
            {

                strAttrPath = "UniqueSkill_Main_Object01"; 
            }
            else
            {
                strAttrPath = "UniqueSkill_Main_Object05";
            }
            AttrObj.GetComponent<UISprite>().spriteName = strAttrPath;
        }
        #endregion


    }

    /// <summary>
    /// Changes the HP UI.
    /// </summary>
    public void changeHPUI() {
        if (BloodFilledUI != null && !IsPK)
        {
            // Fill is current HP over initial HP; for example, 50 of 200 HP gives 0.25.
            BloodFilledUI.fillAmount =  (float)CommAttrObj.HP / (float)NPCObj.InitHP;
        }
    }
}
