/*
 * Shows a detail panel for one pet. openUI reads the pet's name, star count, cost, stats, job and
 * three skills from the pet and skill tables. It also reparents the given 3D model under MainUI as
 * a frozen, scaled preview and slides the panel in with the shared TweenPosition; closeUI slides
 * the panel out. Start must run before either call, because it fetches the tween and builds the
 * skill table. controlAction drives the preview model's animation through its ActionMatcher and
 * plays a particle on the attack hit frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewPetUIControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and reset to null in OnDestroy, so other scripts reach the live panel through
    /// it only while the panel exists.
    /// </summary>
    public static NewPetUIControl instance;
    // Main UI
    public GameObject MainUI;
    public UILabel PetNameUI;
    public List<UISprite> PetStartUIList;
    private UILabel LevelUI;
    public UILabel ControlUI;
    public List<UISprite> SuperUIList;
    public UILabel HPLabelObj;             ///<summary> 宠物体力 </summary>
    public UILabel RecoverLabelObj;        ///<summary> 宠物恢复力 </summary>
	public UILabel AttacjLabelObj;         ///<summary> 宠物攻击力 </summary>
    public UILabel DefendLabelObj;         ///<summary> 宠物防御力 </summary>
    public UISprite CareerImg;
    public UILabel CareerNameUI;
    public UILabel FeverAttackSkillNameUI;
    public UILabel FeverAttackSkillDescUI;
    public UILabel FeverDefendSkillNameUI;
    public UILabel FeverDefendSkillDescUI;
    public UILabel SuperSkillNameUI;
    public UILabel SuperSkillDescUI;
    public UISprite NewSuperSkill;
    /// <summary>
    /// Fetched and disabled in Start; openUI and closeUI each overwrite from, to and duration
    /// before replaying it, so both share this one tween.
    /// </summary>
    private TweenPosition TweenPos;
    /// <summary>
    /// Id of the pet last passed to openUI.
    /// </summary>
    private int mPetID;
    private StaticTable SkillTable;
    // Avatar
    private GameObject AvatarPet;
    private GameObject m_LeftTop;      // 3d模型的左上座标角
    private GameObject m_RightBottom;  // 3d模型的右下座标角
    private Vector3    GodLvPos;       // 3D模型的坐标

    /// <summary>
    /// 交换場景前MainUI(游戏主3D模型)需Destroy
    /// </summary>
    void OnDestroy()
    {
        instance = null;

        PetNameUI = null;
        PetStartUIList.Clear();
        PetStartUIList = null;
        LevelUI = null;
        ControlUI = null;
        SuperUIList.Clear();
        SuperUIList = null;
        AvatarPet = null;
        
        if (MainUI != null)
        {
            // Destroying MainUI immediately also removes the preview model, because openUI parents
            // the model under it.
            DestroyImmediate(MainUI);
        }
        
        MainUI = null;
        
        TweenPos = null;
        LevelUI = RecoverLabelObj = AttacjLabelObj = DefendLabelObj = null;
        CareerImg = null;
        CareerNameUI = FeverAttackSkillNameUI = FeverAttackSkillDescUI =
            FeverDefendSkillNameUI = FeverDefendSkillDescUI = SuperSkillNameUI = SuperSkillDescUI = null;
        m_LeftTop = null;
        m_RightBottom = null;
        NewSuperSkill = null;
    }
    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start () 
    {
        // Looks up the corner markers by scene name; the two position getters throw if either
        // marker was not found.
        SetSelfPosition();
        MainUI.SetActive(false);
        TweenPos = GetComponent<TweenPosition>();
        // Kept disabled so nothing moves until openUI or closeUI sets endpoints and plays it.
        TweenPos.enabled = false;
        SkillTable = new StaticTable("Skill");
	}

    /// <summary>
    /// 根据偏移值设置自身显示位置
    /// </summary>
    private void SetSelfPosition()
    {
        m_LeftTop = GameObject.Find("GodLv_LeftTop");
        m_RightBottom = GameObject.Find("GodLv_RightBottom");
    }


    /// <summary>
    /// World position of the GodLv_LeftTop marker found in Start.
    /// </summary>
    public Vector3 getLeftTopPosition()
    {
        return m_LeftTop.gameObject.transform.position;
    }

    /// <summary>
    /// 得到右下角偏移值
    /// </summary>
    /// <returns>右下角偏移值</returns>
    public Vector3 getRightBottomPosition()
    {
        return m_RightBottom.gameObject.transform.position;
    }
    
    
    /// <summary>
    /// 關閉UI
    /// </summary>
    /// <param name="DuringTime"></param>
    public void closeUI(float DuringTime = 0.3f)
    {
        // Slides the panel on x from 0 to 2300 at depth -100; MainUI stays active and is only
        // moved off-screen.
        TweenPos.from = new Vector3(0f, 0f, -100f);
        TweenPos.to = new Vector3(2300f, 0f, -100f);
        TweenPos.duration = DuringTime;
        TweenPos.Reset();
        TweenPos.Play(true);
    }

    /// <summary>
    /// 開啟UI
    /// </summary>
    /// <param name="PetID">要显示UI的ID</param>
    /// <param name="PetObject">顯示的物件</param>
    /// <param name="SuperValue">超人技元素</param>
    /// <param name="DuringTime"></param>
    /// <param name="Z"></param>
    public void openUI(int PetID, GameObject PetObject, string SuperValue, float DuringTime = 0.3f, int Z = -300)
    {
        mPetID = PetID;
        
        // Only one preview model is kept, so the previous pet is destroyed before the new one is
        // set up.
        if (AvatarPet != null)
        {
            DestroyImmediate(AvatarPet);
        }

        MainUI.SetActive(true);

        // Slides in from x -2000 to 0 at depth Z, which defaults to -300; Reset before Play
        // restarts the tween from the new start point.
        TweenPos.from = new Vector3(-2000f, 0f, Z);
        TweenPos.to = new Vector3(0f, 0f, Z);
        TweenPos.duration = DuringTime;
        TweenPos.Reset();
        TweenPos.Play(true);

        float Pet_Cam_Body = EntityManager.Instance.PetTable.ReadField_AsFloat("Pet_Cam_Body", PetID);
        int   Pet_Cam_Rotation = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Cam_Rotation", PetID);
        // ActionMatcher is added here so controlAction can find it on AvatarPet later.
        PetObject.AddComponent<ActionMatcher>();
      
        // Freezing all rigidbody motion stops physics from moving the preview.
        PetObject.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        // Uniform scale is the table's Pet_Cam_Body times 1.5; for example, 0.8 gives 1.2 on each
        // axis.
        PetObject.transform.localScale = new Vector3(Pet_Cam_Body * 1.5f, Pet_Cam_Body * 1.5f, Pet_Cam_Body * 1.5f);
        // Turns the model about the world up axis through the origin by Pet_Cam_Rotation minus 90
        // degrees (for example, 180 gives 90). The position change is overwritten after
        // reparenting, so only the orientation is kept.
        PetObject.transform.RotateAround(Vector3.zero, Vector3.up, (Pet_Cam_Rotation - 90));
        PetObject.SetActive(true);
        PetObject.transform.parent = MainUI.transform;
        PetObject.transform.localPosition = new Vector3(-250f, -128f, -150f);
        

        PetNameUI.text = EntityManager.Instance.PetTable.ReadField_AsString("Name", PetID);
        int Pet_star = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", PetID);
        // Shows the first Pet_star star sprites and hides the rest; with 5 sprites and Pet_star 3,
        // indices 0 to 2 show and 3 and 4 hide.
        for (int i = 0; i < PetStartUIList.Count; i++)
        {
            if (i >= Pet_star)
            {
                PetStartUIList[i].enabled = false;
            }
            else
            {
                PetStartUIList[i].enabled = true;
            }
        }

        ControlUI.text = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Cast", PetID).ToString();
        // Each stat label shows the result of EntityManager.getTableKeyValue for the stat key, 1,
        // the pet's raw field string and the pet id.
        HPLabelObj.text = EntityManager.getTableKeyValue("Pet_HP", 1, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Hp", PetID), PetID).ToString();
        RecoverLabelObj.text = EntityManager.getTableKeyValue("Pet_Heal", 1, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Heal", PetID), PetID).ToString();
        AttacjLabelObj.text = EntityManager.getTableKeyValue("Pet_Damage", 1, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Damage", PetID), PetID).ToString();
        DefendLabelObj.text = EntityManager.getTableKeyValue("Pet_Defense", 1, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Defense", PetID), PetID).ToString();
        int PetCareerValue = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", PetID);
        string CareerSpriteName = string.Empty;
        // Jobs 1 to 4 pick an icon and a localized name; any other value leaves the icon and name
        // from the previously shown pet.
        switch (PetCareerValue)
        {
            case 1:
                CareerImg.spriteName = "Common_Partner_Property13";
                CareerNameUI.text = StringMap.instance().Get("Power");
                break;
            case 2:
                CareerImg.spriteName = "Common_Partner_Property10";
                CareerNameUI.text = StringMap.instance().Get("Magic");
                break;
            case 3:
                CareerImg.spriteName = "Common_Partner_Property11";
                CareerNameUI.text = StringMap.instance().Get("Far");
                break;
            case 4:
                CareerImg.spriteName = "Common_Partner_Property12";
                CareerNameUI.text = StringMap.instance().Get("Help");
                break;
				
        }

        int SuperSkillID = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_God_Skill", PetID);
        SuperSkillNameUI.text = SkillTable.ReadField_AsString("Skill_Name", SuperSkillID);
        SuperSkillDescUI.text = SkillTable.ReadField_AsString("Skill_Depiction", SuperSkillID);

        // Fever skills are stored as level|id lists, so getSkillID reduces each list to one skill
        // id before the lookup.
        int FeverAttackSkillID = getSkillID(EntityManager.Instance.PetTable.ReadField_AsString("Pet_Super_Atk", PetID));
        FeverAttackSkillNameUI.text = SkillTable.ReadField_AsString("Skill_Name", FeverAttackSkillID);
        FeverAttackSkillDescUI.text = SkillTable.ReadField_AsString("Skill_Depiction", FeverAttackSkillID);

        int FeverDefendSkillID = getSkillID(EntityManager.Instance.PetTable.ReadField_AsString("Pet_Super_Def", PetID));
        FeverDefendSkillNameUI.text = SkillTable.ReadField_AsString("Skill_Name", FeverDefendSkillID);
        FeverDefendSkillDescUI.text = SkillTable.ReadField_AsString("Skill_Depiction", FeverDefendSkillID);

        // Collapses every sphere collider under the model to zero radius while it is on display.
        SphereCollider[] sp = PetObject.GetComponentsInChildren<SphereCollider>();
        foreach (SphereCollider sub in sp)
        {
            sub.radius = 0;
        }
        AvatarPet = PetObject;
        // All super sprites are hidden; the element badge is shown only if a sprite name is found
        // below.
        for (int i = 0; i < SuperUIList.Count; i++)
        {
            SuperUIList[i].enabled = false;
        }
        NewSuperSkill.enabled = false;

        // Only the first ';'-separated part of SuperValue is used, parsed as an int and cast to
        // PetAttr. A non-numeric first part makes int.Parse throw after the rest of the panel has
        // been filled.
        int target = int.Parse(Singleton<StringUtility>.instance().Split(SuperValue,";")[0]);
        string elementSpriteName = PetTeamManager.instance.GetElementSpritName_Big((PetAttr)target);
        if (elementSpriteName != null && elementSpriteName != string.Empty)
        {
            NewSuperSkill.enabled = true;
            NewSuperSkill.spriteName = elementSpriteName;
        }
    }

    /// <summary>
    /// Parses ';'-separated entries of the form level|id and returns the id with the smallest
    /// level, keeping the first on a tie; "5|101;1|102" gives 102. Each entry needs both integer
    /// parts, otherwise Convert or the index throws. If every level is 1000000000 or more, the
    /// result stays 0.
    /// </summary>
    private int getSkillID(string SkillIDStr)
    {
        string[] SkillIDValue = SkillIDStr.Split(';');
        int SkillMaxLv = 1000000000;
        int ResultSkill = 0;
        for (int i = 0; i < SkillIDValue.Length; i++)
        {
            string[] SkillData = SkillIDValue[i].Split('|');
            int CurLv = Convert.ToInt32(SkillData[0]);
            int SkillID = Convert.ToInt32(SkillData[1]);
            if (CurLv < SkillMaxLv)
            {
                ResultSkill = SkillID;
                SkillMaxLv = CurLv;
            }
        }
        return ResultSkill;
    }



    /// <summary>
    /// 根据元素属性来回传纹理名字
    /// </summary>
    /// <param name="PetAttrValue">元素属性</param>
    /// <returns> 纹理名字 </returns>
    private string getSpriteName(PetAttr PetAttrValue)
    {
        // Maps each of five elements to its sprite name; any other value gives an empty string.
        switch (PetAttrValue)
        {
            case PetAttr.Gold:
                return "UniqueSkill_Main_Object04";
            case PetAttr.Wood:
                return "UniqueSkill_Main_Object02";
            case PetAttr.Water:
                return "UniqueSkill_Main_Object03";
            case PetAttr.Fire:
                return "UniqueSkill_Main_Object01";
            case PetAttr.Dust:
                return "UniqueSkill_Main_Object05";
        }
        return string.Empty;
    }
    
    /// <summary>
    /// 控制宠物动作
    /// </summary>
    /// <param name="ActionName">动作名字</param>
    /// <param name="IsAction">是否執行動作</param>
    public void controlAction(string ActionName, bool IsAction)
    {

        // Switches the named action on or off on the preview model, so AvatarPet must have been
        // set by openUI first.
        AvatarPet.GetComponent<ActionMatcher>().SetActionMatcherState(ActionName, IsAction);
        if(IsAction)
        {
            // When the action starts, registers a one-time callback for the HitFrame float state,
            // tested by Attack; each call with IsAction true adds another registration.
            AvatarPet.GetComponent<ActionMatcher>()
                    .RegisterStateChangeCallback("HitFrame", ActionStateType.Float,
                        new CheckerFunctor(Attack), onAttackHitFrame, CallBackType.Once);
        }
    }


    /// <summary>
    /// Checker for HitFrame that returns true for any non-zero value; the object must hold a boxed
    /// float, or the cast throws.
    /// </summary>
    private bool Attack(object Value)
    {
        float f = (float)Value;
        if (f != 0.0f)
            return true;
        return false;
    }

    private void onAttackHitFrame()
    {
        // Plays the consolidate particle attached to the preview model for 3 seconds.
        ParticleEffectMgr.ShowAttachedParticle("P_stg_Consolidate_01_01", AvatarPet, 3.0f) ;
    }
    // Update is called once per frame
    void Update () 
    {
	
	}
}
