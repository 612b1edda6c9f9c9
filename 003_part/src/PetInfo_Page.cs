/*
 * Shows a detail page for one pet: its stats, level and experience, job, element, skills and
 * equipment slots. The pet is an owned pet, a friend's pet, or a preview pet in introduce mode.
 * Awake finds the widgets by scene name and registers three events, and OnDestroy cancels them by
 * ID. Opening the page activates the object, and OnEnable then calls SetInfo with the current pet
 * UID from ProcessingInfo. SetInfo fills the labels and buttons and caches the skill text in
 * SkillTextList, which GetSkillText later passes to a Skill_Info. Equipment and element events
 * refresh only stats or the element sprite, not the whole page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The page is meant to be activated by the open-skill-page event and deactivated elsewhere; every
/// enable must be paired with a disable because both adjust shared transforms.
/// </summary>
public class PetInfo_Page : MonoBehaviour {
    public UILabel Name_UI;
    public UILabel LV_UI;
    public UILabel Cost_UI;
    public UILabel HP_UI;
    public UILabel Heal_UI;
    public UILabel Damage_UI;
    public UILabel Defense_UI;
    public UILabel Crit_UI;
    public UILabel ResistCrit_UI;
    public UILabel SSkill_UI;
    public UILabel Star_UI;
    public UILabel Job_Text_UI;

    public UILabel Replace_Tip;
    
    /// <summary>
    /// Two entries: index 0 holds the normal attack and defense skill text, index 1 the special
    /// (craze) pair; SetInfo rebuilds them and GetSkillText reads them.
    /// </summary>
    List<SkillText> SkillTextList;
    /// <summary>
    /// One entry per equip slot, Const.Item_In_Team_Number in all, taken from the children named
    /// EquipUnit0, EquipUnit1 and so on; PetUID and UID on each entry drive the skill override loop
    /// in SetInfo.
    /// </summary>
    List<EquipUnit> Equip_UI_List;

    UISprite Job_UI;

    //元素相關
    UISprite Element_UI;
    /// <summary>
    /// Filled fraction of the experience bar, set from current over required experience.
    /// </summary>
    UIFilledSprite Exp_UI;

    Button_Return Return;

    public GameObject Main;
    public GameObject BackGround;

    public GameObject Replace;
    public GameObject ElementEffect;
    
    public GameObject NormalSkill;
    public GameObject CrazeSkill;

    public GameObject Composite_Button;
    public GameObject Evolution_Button;

    public GameObject UI_ItemDesc;
    
    /// <summary>
    /// Skill table used to turn skill IDs into names and descriptions for every skill line on the
    /// page.
    /// </summary>
    StaticTable SkillTable;

    /// <summary>
    /// Guards registration, because GetSkillText can call Awake a second time and would otherwise
    /// register each handler twice.
    /// </summary>
    bool EventsRegistered;
    /// <summary>
    /// Registration IDs kept so OnDestroy can cancel exactly these handlers.
    /// </summary>
    int EventOpenSkillPageID = 0;
    int EventNetWorkID = 0;
    int EventUpdateEquipID = 0;

    /// <summary>
    /// Cancelling first stops the event system from calling handlers on a destroyed component; the
    /// reference clearing that follows only drops links to scene objects.
    /// </summary>
    void OnDestroy() {
        Singleton<EventSystemMgr>.instance().CancelEvent(EventOpenSkillPageID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventNetWorkID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventUpdateEquipID);
        Name_UI = null;
        LV_UI = null;
        Cost_UI = null;
        HP_UI = null;
        Heal_UI = null;
        Damage_UI = null;
        Defense_UI = null;
        Crit_UI = null;
        ResistCrit_UI = null;
        SSkill_UI = null;
        Star_UI = null;
        Job_Text_UI = null;
        Element_UI = null;
        // Only the entries are set to null; the list itself and its count stay.
        if (SkillTextList != null) {
            for (int a = 0; a < SkillTextList.Count; ++a) {
                SkillTextList[a] = null;
            }
        }
        Job_UI = null;
        Exp_UI = null;
        Return = null;
        Main = null;
        BackGround = null;
        Replace = null;
        ElementEffect = null;
        NormalSkill = null;
        CrazeSkill = null;
        Replace_Tip = null;
        UI_ItemDesc = null;
    }

    void Awake() {
        // GameObject.Find only returns active objects, so each named widget must exist and be
        // active when Awake runs or GetComponent is called on null.
        Star_UI = GameObject.Find("Label_Star_SkillPage").GetComponent<UILabel>();
        Job_Text_UI = GameObject.Find("Label_Info_Job_Page").GetComponent<UILabel>();
        Name_UI = GameObject.Find("Label_Info_Name_Page").GetComponent<UILabel>();
        LV_UI = GameObject.Find("Label_Info_LV_Page").GetComponent<UILabel>();
        Cost_UI = GameObject.Find("Label_Info_Cost_Page").GetComponent<UILabel>();
        HP_UI = GameObject.Find("Label_Info_HP_Page").GetComponent<UILabel>();
        Heal_UI = GameObject.Find("Label_Info_Heal_Page").GetComponent<UILabel>();
        Damage_UI = GameObject.Find("Label_Info_Damage_Page").GetComponent<UILabel>();
        Defense_UI = GameObject.Find("Label_Info_Defense_Page").GetComponent<UILabel>();
        Crit_UI = GameObject.Find("Label_Info_Crit_Page").GetComponent<UILabel>();
        ResistCrit_UI = GameObject.Find("Label_Info_ResistCrit_Page").GetComponent<UILabel>();
        Job_UI = GameObject.Find("Sprite_Skill_Job").GetComponent<UISprite>();
        Element_UI = GameObject.Find("Element").GetComponent<UISprite>();
        Exp_UI = GameObject.Find("ExpBar_SkillPage").GetComponent<UIFilledSprite>();
        Main = GameObject.Find("UI_Main");
        BackGround = GameObject.Find("Texture_Common_Main_Overallbg");
        ElementEffect = transform.FindChild("ElementEffect").gameObject;
        // Equipment widgets are looked up under this object's own children rather than by global
        // name.
        Equip_UI_List = new List<EquipUnit>(Const.Item_In_Team_Number);
        for (int a = 0; a < Const.Item_In_Team_Number; ++a) {
            Equip_UI_List.Add(transform.FindChild("EquipUnit" + a).GetComponentInChildren<EquipUnit>());
        }
        Return = GetComponentInChildren<Button_Return>();
        if (SkillTextList == null) { //不判斷這個的話，同方法在此集合插入兩倍的元素。
            SkillTextList = new List<SkillText>(2);
            SkillTextList.Add(new SkillText());
            SkillTextList.Add(new SkillText());
        }
        SkillTable = new StaticTable("Skill");
        Composite_Button = transform.FindChild("Button_ToComposite").gameObject;
        Evolution_Button = transform.FindChild("Button_ToEvolution").gameObject;

        // Registration happens at most once per instance even if Awake is re-entered from
        // GetSkillText.
        if (!EventsRegistered) {
            EventsRegistered = true;
            EventOpenSkillPageID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SkillPage, OpenEvent);
            EventNetWorkID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, UpdateInfo);
            EventUpdateEquipID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Update_Equip, GetOnEquip_Done);
        }
    }
    
    /// <summary>
    /// args[0] must be an int pet UID; the page refreshes only for the pet it shows and only while
    /// the item description panel is open, and UpdateEquip then closes that panel.
    /// </summary>
    void GetOnEquip_Done(string eventName, params object[] args) {
        if ((int)args[0] == ProcessingInfo.instance.PetUID) {
            if (UI_ItemDesc.activeSelf == true)
                UpdateEquip();
        }
    }
    
    /// <summary>
    /// Only the "ReplaceElement" network reply is handled; it expects the new element list of type
    /// List&lt;PetAttr&gt; at args[2], plays the effect, then swaps the sprite.
    /// </summary>
    void UpdateInfo(string eventName, params object[] args) {
        if ((string)args[0] == "ReplaceElement") {
            PlayShowItemAni();
            UpdateElement((List<PetAttr>)args[2]);
        }
    }

    /// <summary>
    /// Activation triggers OnEnable, which does the actual loading.
    /// </summary>
    void OpenEvent(string eventName, params object[] args) {
        gameObject.SetActive(true);
    }
    
    void OnEnable() {
        // Pushes the main UI back by 280 and the background by 50 on z so this page draws in
        // front; OnDisable adds the same amounts back.
        Main.transform.localPosition -= new Vector3(0, 0, 280);
        BackGround.transform.localPosition -= new Vector3(0, 0, 50);
        SetInfo(ProcessingInfo.instance.PetUID);
        // The element replacement hint appears only for owned pets (positive UID) outside
        // introduce mode.
        bool flag = (ProcessingInfo.instance.PetUID > 0) && !(ProcessingInfo.instance.Introducing);
        Replace.SetActive(flag);//開啟元素置換提示
        Replace_Tip.enabled = flag; //開啟元素置換提示
    }

    /// <summary>
    /// Undoes the z offsets from OnEnable and closes the item description panel so it is not left
    /// open next time.
    /// </summary>
    void OnDisable() {
        Main.transform.localPosition += new Vector3(0, 0, 280);
        BackGround.transform.localPosition += new Vector3(0, 0, 50);
        UI_ItemDesc.SetActive(false);
    }

    /// <summary>
    /// Index encodes the source: positive is a key into PetDict, negative selects
    /// FriendPetDataList[-Index - 1], and in introduce mode Index plus 2000 is the pet table ID.
    /// </summary>
    public void SetInfo(int Index) {
        int ID;
        int LV;
        int NowExp;
        int MaxLV;
        int MaxExp;
        int PetStar;
        List<PetAttr> petElementInfo;
        if (ProcessingInfo.instance.Introducing == true) {
            // For example Index 15 in introduce mode reads table row 2015.
            ID = Index + 2000;
            // A preview pet is shown at its maximum level with a full bar, since NowExp is set
            // equal to MaxExp.
            LV = MaxLV = EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", ID);
            PetStar = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", ID);
            NowExp = MaxExp = (EntityManager.getTableKeyValue("Lvup_Exp", LV, EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp", ID), ID));
            Element_UI.gameObject.SetActive(false);
            
            // Only the parents of the first two equip widgets are toggled, so the list must hold
            // at least two entries.
            Equip_UI_List[0].transform.parent.gameObject.SetActive(false);
            Equip_UI_List[1].transform.parent.gameObject.SetActive(false);
            Composite_Button.SetActive(false);
            Evolution_Button.SetActive(false);

            // Clearing UID to 0 makes the equipment skill loop below skip every slot for a preview
            // pet.
            for (int a = 0; a < Const.Item_In_Team_Number; ++a) {
                Equip_UI_List[a].PetUID = 0;
                Equip_UI_List[a].UID = 0;
            }
        } else {
            Equip_UI_List[0].transform.parent.gameObject.SetActive(true);
            Equip_UI_List[1].transform.parent.gameObject.SetActive(true);

            if (Index > 0) {
                var CurPetData = PetTeamManager.instance.PetDict[Index];
                ID = CurPetData.ID;
                LV = CurPetData.LV;
                NowExp = CurPetData.Exp;
                petElementInfo = CurPetData.petElementInfo;

                for (int a = 0; a < Const.Item_In_Team_Number; ++a) {
                    Equip_UI_List[a].PetUID = Index;
                    Equip_UI_List[a].UID = CurPetData.petEquip[a];
                }
            } else {
                // For example Index -1 reads friend entry 0 and -3 reads entry 2.
                var CurPetData = PetTeamManager.instance.FriendPetDataList[-Index - 1];
                ID = CurPetData.ID;
                LV = CurPetData.LV;
                // Friend experience is not shown; the bar stays empty.
                NowExp = 0;
                petElementInfo = CurPetData.petElementInfo;

                for (int a = 0; a < Const.Item_In_Team_Number; ++a) {
                    Equip_UI_List[a].PetUID = Index;
                    Equip_UI_List[a].UID = CurPetData.petEquip[a];
                }
            }

            PetStar = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", ID);
            // Required experience depends on the current level, looked up through the pet's
            // Lvup_Exp table key.
            MaxExp = (EntityManager.getTableKeyValue("Lvup_Exp", LV, EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp", ID), ID));
            Element_UI.gameObject.SetActive(true);

            UpdateElement(petElementInfo);
        }
        PetStar = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", ID);

        Name_UI.text = EntityManager.Instance.PetTable.ReadField_AsString("Name", ID);
        Cost_UI.text = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Cast", ID);
        // Index is passed on so equipment bonuses are summed for the same pet.
        UpdateValueInfo(Index, ID, LV);


        MaxLV = EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", ID);
        // A zero requirement would divide by zero; for example 30 of 120 gives a fill of 0.25.
        if (MaxExp != 0)
        {
            Exp_UI.fillAmount = (float)NowExp / (float)MaxExp;
        }
        else
        {
            Exp_UI.fillAmount = 0f;
        }

        // Below max level, or in preview, the label reads level over max, and compositing is
        // offered only for owned pets outside preview.
        if (LV != MaxLV || ProcessingInfo.instance.Introducing == true) {
            LV_UI.text = LV.ToString() + "/" + MaxLV.ToString();
            if (ProcessingInfo.instance.Introducing == true || Index < 0) {
                Composite_Button.SetActive(false);
            } else {
                Composite_Button.SetActive(true);
            }
            Evolution_Button.SetActive(false);
        } else {
            // At max level evolution is offered only to owned pets whose owner has enough gold and
            // every required item.
            LV_UI.text = "MAX";
            Composite_Button.SetActive(false);
            if (Index < 0) {
                Evolution_Button.SetActive(false);
            } else {
                // Cost is the Lvup_Gold value at level Max_Lv - 1 times three; a value of 500
                // would require 1500 gold.
                int PartnerCost1 = EntityManager.getTableKeyValue("Lvup_Gold",
                                    EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", ID) - 1,
                                    EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp", ID), ID) * 3;
                if (PartnerCost1 > Singleton<PlayerInfo>.instance().PlayerGameMoney) {
                    Evolution_Button.SetActive(false);
                } else {
                    // The requirement string is a ';'-separated list of "itemID|count" pairs; an
                    // empty string means the pet cannot evolve.
                    string ItemStr = EntityManager.Instance.PetTable.ReadField_AsString("Evolution_Need", ID);
                    if (ItemStr == string.Empty) {
                        Evolution_Button.SetActive(false);
                    } else {
                        bool check = true;
                        // Item counts are refreshed before checking so the comparison uses current
                        // inventory.
                        PetTeamManager.instance.UpdateItemCount();
                        int ItemUID = 0;
                        string[] ItemStr_Temp1;
                        string[] ItemStr_Temp2 = ItemStr.Split(';');
                        foreach (string each in ItemStr_Temp2) {
                            ItemStr_Temp1 = each.Split('|');
                            ItemUID = Convert.ToInt32(ItemStr_Temp1[0]);
                            // The first item that is missing or below its count hides the button
                            // and ends the scan.
                            if (!PetTeamManager.instance.ItemNumberCount.ContainsKey(ItemUID) ||
                                PetTeamManager.instance.ItemNumberCount[ItemUID] < Convert.ToInt32(ItemStr_Temp1[1])) {
                                check = false;
                                Evolution_Button.SetActive(false);
                                break;
                            }
                        }
                        if (check == true) {
                            Evolution_Button.SetActive(true);
                        }
                    }
                }
            }
        }

        // Quality 1 or any value outside 2 to 6 leaves the name without an NGUI color tag.
        int Quality_Icon = 1;//防呆
        if (ID != 0) {
            Quality_Icon = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ID);
        }
        switch (Quality_Icon) {
            case 2:
                Name_UI.text = "[ADFF2F]" + Name_UI.text;
                break;
            case 3:
                Name_UI.text = "[87CEFA]" + Name_UI.text;
                break;
            case 4:
                Name_UI.text = "[FFFF00]" + Name_UI.text;
                break;
            case 5:
                Name_UI.text = "[9370DB]" + Name_UI.text;
                break;
            case 6:
                Name_UI.text = "[EE82EE]" + Name_UI.text;
                break;
        }

        // A job value outside 1 to 4 leaves the sprite and text from the previously shown pet.
        int Job = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", ID);
        switch (Job) {
            case 1:
                Job_UI.spriteName = "Common_Partner_Property13";
                Job_Text_UI.text = StringMap.instance().Get("Power");
                break;
            case 2:
                Job_UI.spriteName = "Common_Partner_Property10";
                Job_Text_UI.text = StringMap.instance().Get("Magic");
                break;
            case 3:
                Job_UI.spriteName = "Common_Partner_Property11";
                Job_Text_UI.text = StringMap.instance().Get("Far");
                break;
            case 4:
                Job_UI.spriteName = "Common_Partner_Property12";
                Job_Text_UI.text = StringMap.instance().Get("Help");
                break;
        }
        string Attack_Skill = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Atk_Skill", ID);
        string Defence_Skill = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Def_Skill", ID);
        string SpecialAttack_Skill = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Super_Atk", ID);
        string SpecialDefence_Skill = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Super_Def", ID);

        // Base skills are written first so equipment matching the pet's type can overwrite
        // individual entries below.
        SkillTextList[0].ASkill = SetSkillInfo(0, Attack_Skill);
        SkillTextList[0].DSkill = SetSkillInfo(0, Defence_Skill);
        SkillTextList[1].ASkill = SetSkillInfo(1, SpecialAttack_Skill);
        SkillTextList[1].DSkill = SetSkillInfo(1, SpecialDefence_Skill);

        int Pet_Type = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", ID);
        int Skill_Type = 0;
        int SkillID = 0;
        string Skill_Type_ID = string.Empty;
        int Train_Skill_ID = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_God_Skill", ID);
        
        SSkill_UI.text = SkillTable.ReadField_AsString("Skill_Name", Train_Skill_ID) +
                            "\n" + SkillTable.ReadField_AsString("Skill_Depiction", Train_Skill_ID);
        // For each filled slot whose equipment Equip_Pet_Type equals the pet's Pet_Type, skill
        // types 1 to 4 replace normal attack, special attack, normal defense or special defense,
        // and type 5 replaces the special skill line; later slots override earlier ones.
        for (int a = 0; a < Const.Item_In_Team_Number; ++a) {
            if (Equip_UI_List[a].UID != 0) {
                SkillID = Convert.ToInt32(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(Equip_UI_List[a].UID).Get("ItemID"));
                if (Pet_Type == EntityManager.Instance.EquipTable.ReadField_AsInt("Equip_Pet_Type", SkillID)) {
                    Skill_Type = EntityManager.Instance.EquipTable.ReadField_AsInt("Equip_Skill_Type", SkillID);
                    Skill_Type_ID = EntityManager.Instance.EquipTable.ReadField_AsString("Equip_Skill_ID", SkillID);
                    switch (Skill_Type) {
                        case 1:
                            SkillTextList[0].ASkill = SetSkillInfo(0, Skill_Type_ID, true);
                            break;
                        case 2:
                            SkillTextList[1].ASkill = SetSkillInfo(1, Skill_Type_ID, true);
                            break;
                        case 3:
                            SkillTextList[0].DSkill = SetSkillInfo(0, Skill_Type_ID, true);
                            break;
                        case 4:
                            SkillTextList[1].DSkill = SetSkillInfo(1, Skill_Type_ID, true);
                            break;
                        case 5:
                            Train_Skill_ID = Convert.ToInt32(Skill_Type_ID);
                            SSkill_UI.text = "[FFFF00]" + SkillTable.ReadField_AsString("Skill_Name", Train_Skill_ID) +
                            "\n" + SkillTable.ReadField_AsString("Skill_Depiction", Train_Skill_ID);
                            break;
                    }
                }
            }            
        }

        // Cleared so both tabs count as not yet handed to a Skill_Info since this rebuild.
        SkillTextList[0].Setted = false;
        SkillTextList[1].Setted = false;

        Star_UI.text = PetStar.ToString();
        
        // The page always opens on the normal skill tab.
        NormalSkill.SetActive(true);
        CrazeSkill.SetActive(false);
        
    }

    /// <summary>
    /// Called with no arguments, ID stays -1 and the current pet is read from PetDict, so that path
    /// only fits owned pets.
    /// </summary>
    void UpdateValueInfo(int Index = -1, int ID = -1, int LV = -1) {
        if (ID == -1) {
            Index = ProcessingInfo.instance.PetUID;
            var CurPetData = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
            ID = CurPetData.ID;
            LV = CurPetData.LV;
        }

        // Each stat comes from its level table key at LV, selected by the string stored in the pet
        // row.
        int HP = (EntityManager.getTableKeyValue("Pet_HP", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Hp", ID), ID));
        int Heal = (EntityManager.getTableKeyValue("Pet_Heal", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Heal", ID), ID));
        int Damage = (EntityManager.getTableKeyValue("Pet_Damage", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Damage", ID), ID));
        int Defense = (EntityManager.getTableKeyValue("Pet_Defense", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Defense", ID), ID));
        float Crit = (EntityManager.getTableKeyValue("Pet_Crit", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Crit", ID), ID));
        float Resist_Crit = (EntityManager.getTableKeyValue("Pet_Resist_Crit", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Resist_Crit", ID), ID));

        // Equipment bonuses are added only outside preview; GetEquipValue must supply all six keys
        // or the indexer throws.
        if (!ProcessingInfo.instance.Introducing) {
            Dictionary<string, int> EquipValue = PetTeamManager.instance.GetEquipValue(Index);
            HP += EquipValue["HP"];
            Heal += EquipValue["Heal"];
            Damage += EquipValue["Damage"];
            Defense += EquipValue["Defense"];
            Crit += EquipValue["Crit"];
            Resist_Crit += EquipValue["Resist_Crit"];
        }

        HP_UI.text = HP.ToString();
        Heal_UI.text = Heal.ToString();
        Damage_UI.text = Damage.ToString();
        Defense_UI.text = Defense.ToString();
        Crit_UI.text = Crit.ToString();
        ResistCrit_UI.text = Resist_Crit.ToString();
    }

    /// <summary>
    /// Only the first element in the list is shown, so the list must not be empty.
    /// </summary>
    public void UpdateElement(List<PetAttr> petElementInfo) {
        Element_UI.spriteName = PetTeamManager.instance.GetElementSpritName_Big(petElementInfo[0]);
    }

    /// <summary>
    /// Reset before Play restarts the fade from the beginning each time an element is replaced.
    /// </summary>
    void PlayShowItemAni() {
        ElementEffect.GetComponent<TweenAlpha>().enabled = true;
        ElementEffect.GetComponent<TweenAlpha>().Reset();
        ElementEffect.GetComponent<TweenAlpha>().Play(true);
    }

    /// <summary>
    /// Waits 0.7 seconds and then hides the element effect object.
    /// </summary>
    IEnumerator ShowAniEnd() {
        yield return new WaitForSeconds(0.7f);
        ElementEffect.SetActive(false);
    }

    /// <summary>
    /// Each ';'-separated entry must be "chance|skillID"; for "30|1001" it appends the skill name,
    /// the chance as 30%, and the description, and an entry without a '|' or with a non-integer ID
    /// throws.
    /// </summary>
    string SetSkillInfo(int Index, string SkillList, bool SpecialSkill = false) {
        string Text = string.Empty;
        string Chance = string.Empty;
        int Skill_ID = 0;
        // Equipment-granted skills get a yellow header line before their entries.
        if (SpecialSkill == true) {
            Text = "[FFFF00]專武技能\n";
        }
        string[] EachSkill_Temp = SkillList.Split(';');
        foreach (string each in EachSkill_Temp) {
            Chance = each.Split('|')[0];//取機率字串
            Skill_ID = Convert.ToInt32(each.Split('|')[1]);
            Text += SkillTable.ReadField_AsString("Skill_Name", Skill_ID);
            Text += " (發動機率：" + Chance + "%)\n";
            Text += SkillTable.ReadField_AsString("Skill_Depiction", Skill_ID) + "\n";
        }
        return Text;
    }
    
    /// <summary>
    /// Passes the cached attack and defense text for tab Type (0 normal, 1 special) to the given
    /// Skill_Info.
    /// </summary>
    public void GetSkillText(int Type, Skill_Info Skill_Info) {
        // If this runs before Awake, it builds the list and then runs Awake and SetInfo by hand;
        // Awake's own null check then stops the list from being filled twice.
        if (SkillTextList == null) {//如果次方法先呼叫，必須先初始化，否則程式會報錯。
            SkillTextList = new List<SkillText>(2);
            SkillTextList.Add(new SkillText());
            SkillTextList.Add(new SkillText());
            Awake();
            SetInfo(ProcessingInfo.instance.PetUID);
        }
        // Setted marks that this tab's text has been delivered since the last SetInfo.
        Skill_Info.GetSkillText(SkillTextList[Type].ASkill, SkillTextList[Type].DSkill);
        SkillTextList[Type].Setted = true;
    }

    /// <summary>
    /// Reloads slot UIDs and recomputes stats for the current owned pet, then closes the item
    /// panel; skill text is not rebuilt here.
    /// </summary>
    public void UpdateEquip() {
        var CurPetData = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
        for (int a = 0; a < Const.Item_In_Team_Number; ++a) {
            Equip_UI_List[a].UID = CurPetData.petEquip[a];
        }
        UpdateValueInfo();
        UI_ItemDesc.SetActive(false);
    }
}
