/*
 * Turns an equipped item's skill into spawned effect objects. CastSkillByEquip is a coroutine. It
 * reads the item's AIObject list from the Equip table and fills one EquipSkillData per entry with
 * position and stats. Each entry's effect prefab is requested from SkillMgr 0.2 seconds apart.
 * When a load finishes, DownloadCompleted passes the data to CastAIObject. That method reads the
 * AIObject table row, rolls buffs, and applies conditional bonuses through SpecialCondition and
 * GetCareerBonus. It then configures the Battle component on the pooled particle and starts its
 * EquipSkill coroutine. The tables are created in Start, so Start must run before any cast.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 主角身上的裝備帶出來的技能
/// </summary>
public class PlayerEquipSkill : MonoBehaviour {
    /// <summary>
    /// The table fields are null until Start builds them, so every method below depends on Start
    /// having run first.
    /// </summary>
    private StaticTable skillTable;//技能表
    private StaticTable BuffTable;
    private StaticTable AIObjectTable;
    private StaticTable EquipTable;
    private static Dictionary<string, int> et;
    private static Dictionary<string, int> eu;

    // Use this for initialization
    void Start () {
        // Each StaticTable is opened by name here and then read by row ID in the cast methods.
        skillTable = new StaticTable("Skill");
        AIObjectTable = new StaticTable("AIObject");
        BuffTable = new StaticTable("Buff");
        EquipTable = new StaticTable("Equip");
    
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 裝備使用技能
    /// </summary>
    /// <param name="eEquipData">裝備資料</param>
    /// <param name="caster">施放者</param>
    /// <param name="EquipCount">裝備數量</param>
    public IEnumerator CastSkillByEquip(EquipAttr eEquipData, GameObject caster,int EquipCount=0)
    {

        // The equip stats are captured once and shared by every AIObject the item spawns, so all
        // projectiles from one cast carry the same ATK, Cure, Crit and BuffLife.
        int iItemID = eEquipData.ItemID;
        int iEquipATK = eEquipData.SkillAtk;
        int iEquipCure = eEquipData.SkillCure;
        int iBuffLife = eEquipData.BuffLife;
        int iCrit = 0;
        // With no caster, the avatar's ATK, Heal and Crit replace the equip's SkillAtk and
        // SkillCure. With a caster, the equip values are kept and only Crit comes from the
        // caster's EntityCommAttr, which must be present.
        if (caster == null)
        {
            iEquipATK = PlayerAvatarObj.instance.ATK;
            iEquipCure = PlayerAvatarObj.instance.Heal;
            iCrit = PlayerAvatarObj.instance.Crit;
        }
        else
        {
            iCrit = caster.GetComponent<EntityCommAttr>().Crit;
        }


        // 取出table 中的AIObject ID
        List<EquipSkillData> AIObjectDataList = new List<EquipSkillData>();
        // The list built here holds one entry per '|' segment of the item's Equip_Skill_AIObject
        // field, in table order.
        AIObjectDataList = GetEquipSkillData(iItemID, caster);

        foreach (EquipSkillData AIData in AIObjectDataList)
        {
            string AIObject_Strat_EffectValue = AIObjectTable.ReadField_AsString("AIObject_Strat_Effect", AIData.ID);
            // An entry with no start effect stops the whole coroutine, not just that entry.
            // Entries already handed to SkillMgr still fire, and later entries are dropped.
            if (AIObject_Strat_EffectValue == String.Empty)
            {
                Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, string.Format("Error 沒有填飛行特效 我不知道怎麼幫你處理 : {0} 技能球ID", AIData.ID));
                yield break;//error 沒有這項技能或沒有填到技能特效
            }
            AIData.ATK = iEquipATK;
            AIData.Cure = iEquipCure;
            AIData.Crit = iCrit;
            AIData.BuffLife = iBuffLife;
            AIData.EquipCount = EquipCount;
            // Only the first ';' field of AIObject_Strat_Effect is the prefab name here;
            // CastAIObject also reads the second field as the effect size.
            string prefabName = (AIObject_Strat_EffectValue.Split(';'))[0];//技能飛行物預設
            // Loading is asynchronous. The same AIData object travels as userState and comes back
            // in DownloadCompleted, so the stats set just above must be assigned before this call.
            SkillMgr.instance.LoadSkillObject(prefabName, new SkillCallBack(DownloadCompleted), AIData, true);
            // Spacing the requests 0.2 seconds apart staggers the launches. For three entries, the
            // last request goes out about 0.4 seconds after the first.
            yield return new WaitForSeconds(0.2f);
        }
        yield return null;
    }
    /// <summary>
    /// 透過技能表裡面物件的ID拆解AIObject
    /// </summary>
    /// <param name="ItemID"></param>
    /// <param name="caster"></param>
    /// <returns></returns>
    private List<EquipSkillData> GetEquipSkillData(int ItemID, GameObject caster)
    {
        List<EquipSkillData> tempEDataList = new List<EquipSkillData>();
        GameObject MainCameraobj = SuperManModule.instance.Cameraobj;
        // The field is expected as '|'-separated "id;x;y" segments, for example
        // "501;2;8.5|502;-2;8.5". A segment with fewer than three parts throws an
        // IndexOutOfRangeException, and a non-numeric part throws a FormatException.
        string Equip_Skill_AIObject = EquipTable.ReadField_AsString("Equip_Skill_AIObject", ItemID);
        string[] Skill_SpecialSummon_Pos = Equip_Skill_AIObject.Split('|');
        foreach (string strPos in Skill_SpecialSummon_Pos)
        {
            EquipSkillData AIData = new EquipSkillData();
            string[] spriteData =strPos.Split(';');
            int AIObject_ID = System.Convert.ToInt32(spriteData[0]);
            float AIObject_location_X = System.Convert.ToSingle(spriteData[1]);
            float AIObject_location_Y = System.Convert.ToSingle(spriteData[2]);
            //主角飛出來的
            if (caster != null)
            {
                 // The offset is relative to the caster, with Z forced to 0. A caster at (1,3)
                 // with offset 2;8.5 spawns at (3,11.5,0).
                 AIData.positon = new Vector3(caster.transform.position.x + AIObject_location_X, caster.transform.position.y + AIObject_location_Y, 0); //左上角2,8.5
            }
            else 
                AIData.positon = new Vector3(MainCameraobj.camera.ScreenToWorldPoint(new Vector3(0, 0, 0)).x + AIObject_location_X, MainCameraobj.camera.ScreenToWorldPoint(new Vector3(0, 0, 0)).y + AIObject_location_Y, 0); //左上角2,8.5
            
            AIData.ID = AIObject_ID;
            AIData.Caster = caster;
            tempEDataList.Add(AIData);
        }
        return tempEDataList;
    }
    /// <summary>
    /// 技能特效下載完成後檢查下載結果決定是否使用技能
    /// </summary>
    /// <param name="result">CALLBACK</param>
    /// <param name="userState">CALLBACK</param>
    private void DownloadCompleted(bool result, object userState)
    {
        // userState is always the EquipSkillData passed to LoadSkillObject, so the cast is safe
        // only while CastSkillByEquip is the sole caller of this callback.
        EquipSkillData AIData = (EquipSkillData)userState;
        string AIObject_Strat_EffectValue = AIObjectTable.ReadField_AsString("AIObject_Strat_Effect", AIData.ID);
        string prefabName = (AIObject_Strat_EffectValue.Split(';'))[0];//技能飛行物預設

        // A failed load is only logged, and no object is spawned for that entry.
        if (result==true)
        {
            CastAIObject(AIData);
        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, string.Format("Error 載不到這個飛行特效 : {0} 技能球ID", AIData.ID));
            //error 載不到這個飛行特效
        } 
    }
    private void CastAIObject(EquipSkillData AIData)
    {
        string AIObject_Strat_EffectValue = AIObjectTable.ReadField_AsString("AIObject_Strat_Effect", AIData.ID);
        string prefabName = (AIObject_Strat_EffectValue.Split(';'))[0];//技能飛行物預設
        // The second field of AIObject_Strat_Effect is parsed with Convert.ToInt16. It becomes a
        // uniform scale, so "fx;3" triples the particle in every axis.
        int AIObject_Effect_Size = System.Convert.ToInt16((AIObject_Strat_EffectValue.Split(';'))[1]);//特效大小
        //朝向偏移角度
        Vector3 forwardContainAngle = PlayerAvatarObj.instance.lLinePet[0].transform.forward;		// 朝向 
        int angle = AIObjectTable.ReadField_AsInt("AIObject_Angle", AIData.ID);
        // The first line pet's forward vector is rotated by the table angle in degrees around the
        // negative Z axis, giving the launch direction passed to SetForward.
        forwardContainAngle = Quaternion.AngleAxis(angle, new Vector3(0, 0, -1)) * forwardContainAngle;

        string AIObject_SoundValue = AIObjectTable.ReadField_AsString("Skill_Born_Sound", AIData.ID);//技能飛行物音效

        int AIObject_CollisionValue = AIObjectTable.ReadField_AsInt("AIObject_Collision", AIData.ID);//無視碰撞強制設定

        int MainCharacterRedBloodPercent = PlayerAvatarObj.instance.GetNowBloodPercent();//目前血量百分比

        string AIObject_BuffidList = AIObjectTable.ReadField_AsString("AIObject_Buffid", AIData.ID);

        List<int> tempSkililBuffIDList = new List<int>();
        // An empty field or "0" means no plain buffs. Otherwise each '|' segment is either
        // "buffId", which always passes, or "probability;buffId".
        if (AIObject_BuffidList != String.Empty && AIObject_BuffidList != "0")
        {
            string[] AIObject_BuffidListArray = AIObject_BuffidList.Split('|');
            foreach (string BuffListValue in AIObject_BuffidListArray)
            {
                string[] BuffListValueArray = BuffListValue.Split(';');
                int BuffID;
                int Propability;
                if (BuffListValueArray.Length < 2)
                {
                    BuffID = System.Convert.ToInt32(BuffListValueArray[0]);
                    Propability = 100;
                }
                else
                {
                    Propability = System.Convert.ToInt32(BuffListValueArray[0]);
                    BuffID = System.Convert.ToInt32(BuffListValueArray[1]);
                }

                if (BuffTable.HasKey(BuffID) == false)
                {
                    Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, string.Format("Error 沒有該BuffID : {0}  請檢查謝謝 , 特效球ID : {1}", prefabName, AIData.ID));
                    // An unknown buff ID aborts the whole cast of this AIObject, so no particle is
                    // spawned even if other buffs were valid.
                    return;//沒有該BuffID 請檢查謝謝
                }
                // Random.Range with ints excludes the upper bound and yields 1 to 99. A
                // probability of 100 therefore always passes, and 30 passes on rolls 1 to 29.
                int RandomPropability = UnityEngine.Random.Range(1, 100);
                if (RandomPropability < Propability)
                {
                    tempSkililBuffIDList.Add(System.Convert.ToInt32(BuffID));
                }
            }
        }
        string AIObject_SpecialBuffidList = AIObjectTable.ReadField_AsString("AIObject_Special_Buffid", AIData.ID);//特殊狀態Buff ==============================================
        // Special buff segments read "case;conditionValue;type;buffId" or
        // "case;conditionValue;type;probability;buffId". The buff is rolled only when
        // SpecialCondition accepts the avatar's current blood percent.
        if (AIObject_SpecialBuffidList != String.Empty && AIObject_SpecialBuffidList != "0")
        {
            string[] AIObject_SpecialBuffidListArray = AIObject_SpecialBuffidList.Split('|');
            for (int i = 0; i < AIObject_SpecialBuffidListArray.Length; i++)
            {


                string[] AIObject_SpecialBuffidListListArray = (AIObject_SpecialBuffidListArray[i]).Split(';'); ;

                //特殊條件判斷
                if (SpecialCondition(AIObject_SpecialBuffidListListArray[0], System.Convert.ToInt32(AIObject_SpecialBuffidListListArray[1]), AIObject_SpecialBuffidListListArray[2], MainCharacterRedBloodPercent))
                {
                    int BuffID;
                    int Propability;
                    if (AIObject_SpecialBuffidListListArray.Length < 5)
                    {
                        BuffID = System.Convert.ToInt32(AIObject_SpecialBuffidListListArray[3]);
                        Propability = 100;
                    }
                    else
                    {
                        Propability = System.Convert.ToInt32(AIObject_SpecialBuffidListListArray[3]);
                        BuffID = System.Convert.ToInt32(AIObject_SpecialBuffidListListArray[4]);
                    }


                    if (BuffTable.HasKey(BuffID) == false)
                    {
                        Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, string.Format("Error 沒有該BuffID : {0}  請檢查謝謝 , 特效球ID : {1}", BuffID, AIData.ID));
                        return;//沒有該BuffID 請檢查謝謝
                    }
                    int RandomPropability = UnityEngine.Random.Range(1, 100);
                    if (RandomPropability < Propability)
                    {
                        tempSkililBuffIDList.Add(System.Convert.ToInt32(BuffID));
                    }
                }
            }
        }


        float AIObject_LifeTime = AIObjectTable.ReadField_AsFloat("AIObject_Life_Time", AIData.ID);

        int AIObject_Shock = AIObjectTable.ReadField_AsInt("AIObject_Shock", AIData.ID);//攻擊時候抖動攝影機
        // When the shock flag is 1, the camera shakes for the object's lifetime.
        if (AIObject_Shock == 1) { SuperManModule.instance.ShockCamer(AIObject_LifeTime, 1); }
        int AIObject_Type = AIObjectTable.ReadField_AsInt("AIObject_Type", AIData.ID);//這個物件是攻擊還是補血


        TempoControl.m_instance.PlayAudio(AIObject_SoundValue);
        //get damage data
        GameObject tmpObj = SkillMgr.instance.GetParticle(prefabName, true);
        tmpObj.transform.localScale = AIObject_Effect_Size * new Vector3(1, 1, 1);
        tmpObj.transform.position = AIData.positon;
        Battle tmpBattle = tmpObj.GetComponent<Battle>();
        // The caster becomes the Battle master when present; otherwise the first line pet takes
        // that role, matching the fallback stats chosen in CastSkillByEquip.
        if (AIData.Caster != null)
        {
            tmpBattle.SetMaster(AIData.Caster);
            tmpBattle.MasterID = AIData.Caster.GetComponent<EntityCommAttr>().id;
        }
        else
        {
            tmpBattle.SetMaster(PlayerAvatarObj.instance.lLinePet[0]);
            tmpBattle.MasterID = PlayerAvatarObj.instance.lLinePet[0].GetComponent<EntityCommAttr>().id;
        }


        tmpBattle.EquipCount = AIData.EquipCount;
        tmpBattle.SetForward(forwardContainAngle);


        tmpBattle.BuffCanResist = AIObjectTable.ReadField_AsInt("AIObject_Buff_Def", AIData.ID);
        tmpBattle.AtkType = AIObjectTable.ReadField_AsInt("AIObject_Atk", AIData.ID);
        tmpBattle.AIObjectHP = AIObjectTable.ReadField_AsInt("AIObject_HP", AIData.ID);
        tmpBattle.AIObjectDEF = AIObjectTable.ReadField_AsInt("AIObject_Def", AIData.ID);
        int clearDebuff = AIObjectTable.ReadField_AsInt("AIObject_Clear_Debuff", AIData.ID);
        tmpBattle.SetClearDebuff(clearDebuff);

        // AtkType 0 makes the collider a trigger, and any other value makes it solid. Objects
        // without a collider skip this step.
        if (tmpObj.collider != null)
        {
            if (tmpBattle.AtkType == 0)
            {
                tmpObj.collider.isTrigger = true;
            }
            else
            {
                tmpObj.collider.isTrigger = false;
            }
        }
        tmpBattle.hitSound = AIObjectTable.ReadField_AsString("AIObject_Hit_Sound", AIData.ID);
        tmpBattle.hitEffect = AIObjectTable.ReadField_AsString("AIObject_Hit_Effect", AIData.ID);

        tmpBattle.SetLifeTime(AIObject_LifeTime);
        // Buffs and the equip's BuffLife are passed only when at least one buff survived the
        // rolls.
        if (tempSkililBuffIDList.Count > 0)
        {
            tmpBattle.BuffTime = AIData.BuffLife;
            tmpBattle.SetBuffList(tempSkililBuffIDList);
        }
        tmpBattle.SetIsSuper(0);
        tmpBattle.SetAttackNumb(AIObjectTable.ReadField_AsInt("AIObject_Continuous_Atk", AIData.ID));

        // Both multipliers come from GetCareerBonus, so a type whose count is zero cancels the
        // base bonus it multiplies.
        int CareerBonus = GetCareerBonus(AIObjectTable.ReadField_AsInt("AIObject_Damage_Add01", AIData.ID));
        int HealBonus = GetCareerBonus(AIObjectTable.ReadField_AsInt("AIObject_Heal_Add01", AIData.ID));

        tmpBattle.SkillType = AIObject_Type;
            
        // Type 0 configures damage, and types 2 and 3 configure healing. Any other type gets only
        // the shared setup above and below.
        if (AIObject_Type == 0)//攻擊
        {
            //能量攻擊
            float EnergyDamage = 0;
            int AIObject_Energy_Damage = AIObjectTable.ReadField_AsInt("AIObject_Energy_Damage", AIData.ID);
            if (AIObject_Energy_Damage != 0)
            {
                // Energy scales by table value over 90. Energy 45 with a table value of 20 gives
                // 45*20/90 = 10, truncated to int when added to bonusATK.
                EnergyDamage = SuperManModule.instance.GetSuperEnergy() * AIObject_Energy_Damage / 90f;
            }



            // The field reads "case;conditionValue;type;amount". An amount containing '%' feeds
            // the bonus percentage, and a plain number is added straight to attack.
            string AIObject_addValue4 = AIObjectTable.ReadField_AsString("AIObject_Damage04", AIData.ID);
            int AIObject_AddRealDamage = 0;
            int AIObject_AddDamagePercent = 0;
            if (AIObject_addValue4 != String.Empty && AIObject_addValue4 != "0")
            {


                string[] AIObject_addValue4_List = AIObject_addValue4.Split(';');


                //特殊條件判斷
                if (SpecialCondition(AIObject_addValue4_List[0], System.Convert.ToInt32(AIObject_addValue4_List[1]), AIObject_addValue4_List[2], MainCharacterRedBloodPercent))
                {



                    // The '%' test picks the branch. "1;50;2;15%" at 30% blood adds 15 to
                    // bonusATK, while "1;50;2;200" adds 200 to SetAttack instead.
                    if (AIObject_addValue4_List[3].IndexOf("%") != -1)//固定攻擊傷害
                    {

                        AIObject_AddDamagePercent = System.Convert.ToInt16(AIObject_addValue4_List[3].Split('%')[0]);

                    }
                    else
                    {
                        AIObject_AddRealDamage = System.Convert.ToInt32(AIObject_addValue4_List[3]);
                    }


                }

            }
            tmpBattle.SetAttack(AIData.ATK + AIObject_AddRealDamage);
            tmpBattle.SetCrit(AIData.Crit);//暴擊
            // AIObject_Damage01 must hold at least "reduceDef;bonus", both within Int16 range, or
            // Convert throws.
            string[] valueArray = AIObjectTable.ReadField_AsString("AIObject_Damage01", AIData.ID).Split(';');
            int reduceDEF = System.Convert.ToInt16(valueArray[0]);
            // Worked example: a bonus of 10 with 3 warriors (career type 1) gives 30. Adding
            // energy 10 and a conditional 15% gives bonusATK 55.
            int bonusATK = System.Convert.ToInt16(valueArray[1]) * CareerBonus + (int)EnergyDamage + AIObject_AddDamagePercent;
            int addATK = AIObjectTable.ReadField_AsInt("AIObject_Damage02", AIData.ID);
            int percentageATK = AIObjectTable.ReadField_AsInt("AIObject_Damage03", AIData.ID);
            int takeVampire = AIObjectTable.ReadField_AsInt("AIObject_Damage_Heal", AIData.ID);
            tmpBattle.SetVampire(takeVampire);
            tmpBattle.SetATKBonus(bonusATK);
            tmpBattle.SetReduceDEF(reduceDEF);
            tmpBattle.SetAddATK(addATK);
            tmpBattle.SetPercentageATK(percentageATK);
            float DmgWeaken = AIObjectTable.ReadField_AsFloat("AIObject_Damage_Weaken", AIData.ID);
            // A zero read, which includes an unset field, is replaced by 1 before SetAttackWeaken.
            if (DmgWeaken == 0)
            {
                DmgWeaken = 1;
            }
            tmpBattle.SetAttackWeaken(DmgWeaken);
        }
        else if (AIObject_Type == 2 || AIObject_Type == 3)//補血
        {
            // Heal follows the same "case;conditionValue;type;amount" format as the damage bonus.
            // A '%' amount goes to bonusHeal, and a plain amount is added to the base Cure.
            string AIObject_addValue4 = AIObjectTable.ReadField_AsString("AIObject_Heal03", AIData.ID);
            int AIObject_AddRealHeal = 0;
            int AIObject_AddHealPercent = 0;
            if (AIObject_addValue4 != String.Empty && AIObject_addValue4 != "0")
            {


                string[] AIObject_addValue4_List = AIObject_addValue4.Split(';');

                //特殊條件判斷
                if (SpecialCondition(AIObject_addValue4_List[0], System.Convert.ToInt32(AIObject_addValue4_List[1]), AIObject_addValue4_List[2], MainCharacterRedBloodPercent))
                {



                    if (AIObject_addValue4_List[3].IndexOf("%") != -1)
                    {
                        AIObject_AddHealPercent = System.Convert.ToInt16(AIObject_addValue4_List[3].Split('%')[0]);
                    }
                    else
                    {
                        AIObject_AddRealHeal = System.Convert.ToInt32(AIObject_addValue4_List[3]);
                    }



                }
            }
            tmpBattle.SetHeal(AIData.Cure + AIObject_AddRealHeal);

            //能量補血
            float EnergyHeal = 0;
            int AIObject_Energy_Heal = AIObjectTable.ReadField_AsInt("AIObject_Energy_Heal", AIData.ID);
            if (AIObject_Energy_Heal != 0)
            {
                // Same formula as energy damage: energy times the table value divided by 90.
                EnergyHeal = SuperManModule.instance.GetSuperEnergy() * AIObject_Energy_Heal / 90f;
            }


            // bonusHeal is the Heal01 value times the heal career multiplier, plus truncated
            // energy heal and any conditional percentage.
            int bonusHeal = AIObjectTable.ReadField_AsInt("AIObject_Heal01", AIData.ID) * HealBonus + (int)EnergyHeal + AIObject_AddHealPercent;
            int addHeal = AIObjectTable.ReadField_AsInt("AIObject_Heal02", AIData.ID);
            int perHeal = AIObjectTable.ReadField_AsInt("AIObject_Heal04", AIData.ID);
            tmpBattle.SetHealBonus(bonusHeal);
            tmpBattle.SetAddHeal(addHeal);
            tmpBattle.SetPerHeal(perHeal);
        }

        tmpBattle.SetAddForce(AIObjectTable.ReadField_AsString("AIObject_Move", AIData.ID));

        int buffTime = AIObjectTable.ReadField_AsInt("AIObject_StartTime", AIData.ID);
        // The Battle coroutine runs on this component, so it stops if this MonoBehaviour is
        // disabled or destroyed. The start delay and the collision override are read from the
        // table.
        StartCoroutine(tmpBattle.EquipSkill(buffTime, AIObject_CollisionValue));
    }
    /// <summary>
    /// Case 1 : 判斷血量 符合條件回傳TRUE
    /// </summary>
    /// <param name="Case"></param>
    /// <param name="ConditionValue"></param>
    /// <param name="Type"></param>
    /// <param name="BloodValue"></param>
    /// <returns></returns>
    private bool SpecialCondition(string Case, int ConditionValue, string Type, int BloodValue)
    {
        // Only case "1" (blood check) is handled. Any other case string returns false, so its
        // bonus or buff never applies.
        bool BoolResult = false;
        switch (Case)
        {
            case "1":
                BoolResult=BloodCondition(ConditionValue, Type, BloodValue);
                break;
        }
        return BoolResult;
    }

    /// <summary>
    /// 判斷血量 符合條件回傳TRUE
    /// </summary>
    /// <param name="ConditionValue"></param>
    /// <param name="Type"></param>
    /// <param name="BloodValue"></param>
    /// <returns></returns>
    private bool BloodCondition(int ConditionValue, string Type, int BloodValue)
    {
        // All comparisons are strict. With blood at 50, "1;50;1" is false, "1;50;2" is false and
        // "1;50;3" is true. Unknown type strings return false.
        bool BoolResult = false;
        switch (Type)
        {
            case "1":
                if (BloodValue > ConditionValue)
                {
                    BoolResult = true;
                }
                break;
            case "2":
                if (BloodValue < ConditionValue)
                {
                    BoolResult = true;
                }
                break;
            case "3":
                if (BloodValue == ConditionValue)
                {
                    BoolResult = true;
                }
                break;
        }
        return BoolResult; 
    }

    /// <summary>
    /// Type 0 and any unlisted type return 1. Types 1 to 4 count avatar members by career, and
    /// types 5 to 8 count them by race.
    /// </summary>
    private int GetCareerBonus(int Type)
    {
        int capability = 1;
        switch (Type)
        {
            case 0:
                capability = 1;
                break;
            case 1:
                capability = PlayerAvatarObj.instance.getCareerCount(EntityCareer.Warrior);
                break;
            case 2:
                capability = PlayerAvatarObj.instance.getCareerCount(EntityCareer.Magic);
                break;
            case 3:
                capability = PlayerAvatarObj.instance.getCareerCount(EntityCareer.Arrow);
                break;
            case 4:
                capability = PlayerAvatarObj.instance.getCareerCount(EntityCareer.Minister);
                break;
            case 5:
                capability = PlayerAvatarObj.instance.getRaceCount(EntityRace.Monster);
                break;
            case 6:
                capability = PlayerAvatarObj.instance.getRaceCount(EntityRace.Ghost);
                break;
            case 7:
                capability = PlayerAvatarObj.instance.getRaceCount(EntityRace.Goblin);
                break;
            case 8:
                capability = PlayerAvatarObj.instance.getRaceCount(EntityRace.God);
                break;


        }
        return capability;
    }

}

/// <summary>
/// Per-AIObject payload carried from GetEquipSkillData through the async load callback into
/// CastAIObject. Each instance is filled in two steps: position, ID and caster first, then the
/// equip stats.
/// </summary>
class EquipSkillData
{
    public int ID { get; set; }
    public Vector3 positon { get; set; }
    public int ATK { get; set; }
    public int Cure { get; set; }
    public int Crit { get; set; }
    public int BuffLife { get; set; }
    public GameObject Caster { get; set; }
    public int EquipCount { get; set; }

}

/// <summary>
/// Pairs a buff table ID with a separate UID.
/// </summary>
public struct BuffCallBackData
{
    public int BuffID;
    public int BuffUID;
    public BuffCallBackData(int ID, int UID)
    {
        BuffID = ID;
        BuffUID = UID;
    }
}
