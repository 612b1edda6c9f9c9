/*
 * Handles an NPC being damaged, healed or given life steal. SkillOnFireBallHit plays a hit voice,
 * tints the mesh red and shakes non-trap NPCs. It then works out damage from the attack's
 * attribute map, the attacker's bonuses and this NPC's defence, and feeds it to the ChangeHP
 * coroutine. It also turns the AI on the attacker, reports the hit and returns life steal to the
 * attacker. SkillOnHealHit and GetVampire use the same coroutine, which applies amounts to
 * EntityNPC in timed ticks. Start must run first to cache components and tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NPCSkillHit : MonoBehaviour {

    private EntityNPC NPCObj = null;
    private NPC_AI NPCAIObj = null;
    private EntityCommAttr CommAttrObj = null;
	/// <summary>
	/// Keyed by this NPC's career. The value names the Pet table column read with the attacking
	/// pet's ID to get its career bonus.
	/// </summary>
	Dictionary<EntityCareer, string> CareerStrMap = new Dictionary<EntityCareer, string>(){{EntityCareer.Minister, "Pet_Magician_Add"},
	{EntityCareer.Warrior, "Pet_Soldier_Add"},{EntityCareer.Magic , "Pet_Helper_Add"},{EntityCareer.Arrow , "Pet_Archer_Add"},{EntityCareer.Special,"Pet_Special_Add"}};
	StaticTable PetTable = null;
	StaticTable NPCTable = null;

    bool IsHit = false;

#region 怪物纹理颜色
//Mat 材质对象
UnityEngine.SkinnedMeshRenderer MeshRenderObj = null;
#endregion

    void OnDestroy()
    {
        // renderer.material gives this renderer its own material instance, which is destroyed
        // along with the object.
        if (MeshRenderObj != null && MeshRenderObj.renderer.material != null)
        {
            GameObject.DestroyImmediate(MeshRenderObj.renderer.material);
        }
    }


	void Start () {
		NPCObj = GetComponent<EntityNPC>();
		NPCAIObj = GetComponent<NPC_AI>();
		PetTable = new StaticTable("Pet");				
		NPCTable = new StaticTable("Mob");
		CommAttrObj = GetComponent<EntityCommAttr>();
		MeshRenderObj = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		// Hit voices come from this NPC's Mob table row as a "|"-separated list; an empty field
		// leaves the list empty, so hits make no sound.
		string VoiceStr = NPCTable.ReadField_AsString("Mob_Hit_Voice" , NPCObj.NPCid);
		if (VoiceStr != string.Empty)
		{
			string[] TstrArray = StringUtility.instance().Split(VoiceStr , "|");
			for (int i = 0; i < TstrArray.Length; i++)
			{
				HitVoiceStrList.Add(TstrArray[i]);
			}
		}
	}

	void Update () {
	
	}
    //火焰属性技能被击
    public void SkillOnFireHit()
    {

    }
    //被击中的对象（颜色变红）
    IEnumerator processSkillHitColor()
    {
        yield return new WaitForSeconds(0.2f);

        // Runs 0.2 seconds after a hit, setting the colour to red with zero alpha.
        Material m = MeshRenderObj.renderer.material;
        m.color = new Color(1,0,0,0);
        m = null;
    }

    //气功波被击

    /// <summary>
    /// 受伤函数
    /// </summary>
    /// <param name="BattleAttr">战斗属性</param>
    /// <param name="attackWeaken">被攻击时自身在技能里的伤害参数</param>
    /// <param name="killer">杀手对象</param>
    /// <param name="HitPos">被击中位置 主要是为了玩家技能被击的位置偏移</param>
    public void SkillOnFireBallHit(Dictionary<string, int> BattleAttr, float attackWeaken, GameObject killer, Vector3 HitPos = default(Vector3))
    {
        // No damage or hit effects are applied while the super-skill module's timer is running.
        if (SuperSkillUIModule.instance.IsStartTime)
        {
            return;
        }
        if (HitVoiceStrList.Count != 0)
        {
            int rand = Random.Range(0, HitVoiceStrList.Count);
            TempoControl.m_instance.PlayAudio(HitVoiceStrList[rand]);
        }

        if (MeshRenderObj !=null)
        {
            Material m = MeshRenderObj.renderer.material;
            m.color = new Color(1,0,0,1);
            StartCoroutine(processSkillHitColor());
            m = null;
        }

        if(NPCObj.Type != EntityNPC.NPCType.Trap)
        {
            iTween.ShakePosition(gameObject, new Vector3(0, 0, 0.8f), 0.1f); 
        }
        //技能参数
        int AddATK = BattleAttr["AddATK"];    //技能增加的攻击力
        float ATKBonus = ( BattleAttr["ATKBonus"]) / 100f;    //技能攻击力加成
        int DEFReduce = BattleAttr["DEFReduce"];    //技能减少目标防御力
        int skillATK = BattleAttr["ATK"];     //技能攻击力
        int PerAtk = BattleAttr["PercentageATK"]*NPCObj.InitHP/100;//技能攻击力按比例算
        int skillCrit = BattleAttr["Crit"];   //技能暴击率
        int NPCCrit = CommAttrObj.ResistCrit;   //NPC防暴

        // Defence is cut by the skill percentage, then scaled by the NPC's bonus in integer steps:
        // DEF 200, DEFReduce 25 and AddDEF_Per 20 give 150 * 120 / 100 = 180.
        int DEF = (CommAttrObj.DEF - CommAttrObj.DEF * DEFReduce / 100) * (100 + NPCObj.AddDEF_Per) / 100;  

        float attackWeakenParam = attackWeaken; //被击中的伤害系数
        int Vampire = BattleAttr["Vampire"];  //吸血率
        float criticalAttackParam = 1.0f;

        float CareerBonus = 0;
        int TEnergyNumb = 0;
        int KilledScene = 1;
        // Only player attackers add a career bonus, attack percent, crit bonus and energy. Against
        // a boss they also add their boss-damage bonus and set the hit scene to 2.
        if (killer != null && killer.tag == "Player")
        {
            EntityAvatar PlayerObj = killer.GetComponent<EntityAvatar>();
            CareerBonus = PetTable.ReadField_AsFloat(CareerStrMap[CommAttrObj.Career], PlayerObj.PetID);
            skillATK = skillATK * (100 +  PlayerObj.AddATK_Per)/100;

            criticalAttackParam = ((100 +  PlayerObj.CriBonus)) / 100f;
            TEnergyNumb = PlayerObj.AddEnergyNumb;

            if (NPCObj.Type == EntityNPC.NPCType.Boss)
            {
                ATKBonus = (BattleAttr["ATKBonus"] + PlayerObj.BossDamageBonus) / 100f;
                KilledScene = 2;
                
            }
        }
        // A career bonus of 1 or less, and every hit in pkScene, uses a neutral multiplier of 1.
        if (CareerBonus <= 1 || ProcessingInfo.instance.SceneName == "pkScene")
        {
            CareerBonus = 1.0f;
        }

            // HitRand is 1 to 99 and the variance factor is 0.95 to 1.04, because integer
            // Random.Range excludes its upper bound.
            int HitRand = Random.Range(1, 100);
            int CritRand = Random.Range(0, 2000);
            float RandFloat2 = (100 + Random.Range(-5, 5)) / 100f;

            // skillCrit 500, CritRand 1000 and ResistCrit 300 give 12, so a crit needs a HitRand
            // below 12. A crit adds 0.5 and sends Type 3; otherwise the multiplier resets to 1,
            // which drops any player crit bonus.
            int TCrit = (skillCrit + CritRand - NPCCrit) / 100;
            int crit = 1;
            if (HitRand < TCrit)
            {
                criticalAttackParam += 0.5f;
                crit = 3;
            }
            else
            {
                criticalAttackParam = 1;
            }

        // killorder stays -1 unless the attacker is a player. enhanceValue comes from how this
        // NPC's attribute matches up against the attacker's.
        int killerID = 0;
        int killorder = -1;
        float enhanceValue = 1;
        // The Player tag check above also tests killer for null before reading its tag.
        if (killer != null)
        {
            EntityCommAttr killAttr = killer.GetComponent<EntityCommAttr>();
            PetAttr KillPetAttr = killAttr.SelfAttr;
            killerID = killAttr.id;
            enhanceValue = SkillMgr.instance.GetSelfAttrBonus(CommAttrObj.SelfAttr, KillPetAttr);
            if (killer.tag =="Player")
            {
                killorder = killer.GetComponent<Avatar_AI>().orderIndex;
            }

        }
        // For example, skillATK 1000, CareerBonus 1, ATKBonus 1.2, DEF 180, no crit, variance 1,
        // AddATK 0, attackWeaken 1, ReduceDamage 10 and enhanceValue 1 give 90 * 1020 / 100 = 918.
        skillATK =(int)( (100 - NPCObj.ReduceDamage ) * ((skillATK * CareerBonus * ATKBonus - DEF) * criticalAttackParam * RandFloat2 + AddATK) / attackWeakenParam/100 *enhanceValue);
        // When defence cancels the damage, it is floored at 1, or at 2 on a crit.
        if (skillATK <= 0)
        {
            skillATK = 1;
            if (criticalAttackParam > 1)
            {
                skillATK = 2;
            }
        }
        // Damage based on a percent of initial HP is added after the floor, so defence, crit and
        // reduction do not affect it.
        if (PerAtk > 0)
        {
            skillATK += PerAtk;
        }

        // The negative amount is applied AttackNumb times, 0.2 seconds apart.
        StartCoroutine(ChangeHP(-skillATK, BattleAttr["AttackNumb"], crit, BattleAttr["isSuper"],HitPos, killorder, killer ));

        NPCAIObj.changeNPCState(NPC_AI.NPCState.Attack, killer);

        Vector3 HitEvenPos = gameObject.transform.position + Vector3.up;
        // Hit feedback goes at the HP_chest point when it exists, otherwise one unit above the
        // NPC's origin.
        if (gameObject.GetComponent<SkillCommend>().hpMap["HP_chest"] != null)
        {
           HitEvenPos = gameObject.GetComponent<SkillCommend>().hpMap["HP_chest"].position;
        }
        
        TempoControl.m_instance.NPCHitEven(killerID, HitEvenPos, KilledScene, TEnergyNumb);
        // Life steal is a percent of the final per-tick damage. It goes to the attacker's hit
        // component, chosen by tag, with the same tick count.
        if (Vampire != 0 && killer != null)
        {
            if (killer.tag == "Player")
            {
                killer.GetComponent<PlayerSkillHit>().GetVampire(skillATK * Vampire / 100, BattleAttr["AttackNumb"],BattleAttr["isSuper"]);
            }
            else if (killer.tag == "NPC")
            {
                killer.GetComponent<NPCSkillHit>().GetVampire(skillATK * Vampire / 100, BattleAttr["AttackNumb"], BattleAttr["isSuper"]);
            }
        }

    }

    public void SkillOnHealHit(Dictionary<string, int> BattleAttr, GameObject killer)
    {
        float HealBonus = BattleAttr["HealBonus"] / 100f;   //技能加血加成
        int skillHeal = BattleAttr["Heal"];             //技能加血
        int TAddHeal = BattleAttr["AddHeal"];
        // For example, Heal 200, HealBonus 150 and AddHeal 20 give 320; PerHeal 5 on 1000 initial
        // HP adds 50, for 370 per tick.
        int totalHeal = (int)((skillHeal * HealBonus) + TAddHeal);
        int PerHeal = BattleAttr["PerHeal"]*NPCObj.InitHP/100;
        totalHeal += PerHeal;
        StartCoroutine(ChangeHP(totalHeal, BattleAttr["AttackNumb"], 0));
    }


    List<string> HitVoiceStrList = new List<string>();
    Dictionary<int, string> m_dictPetColor = new Dictionary<int, string> { { 5, "Blue" }, { 1005, "Blue" }, { 2005, "Blue" }, { 9, "Red" }, { 1009, "Red" }, { 2009, "Red" }, { 11, "Green" }, { 1011, "Green" }, { 2011 , "Green" } };
    Dictionary<int, string> m_dictKillorderColor = new Dictionary<int, string> { { -1, "white" },{ 0, "Blue" }, { 1, "Red" }, { 2, "white" }, { 3, "Green" } };
    /// <summary>
    ///  时间间隔伤害或加血
    /// </summary>
    IEnumerator ChangeHP(int values, int numb, int Type, int isSuper = 0,Vector3 HitPos = default(Vector3), int killorder = -1, GameObject killer = null)
    {
        Debug.Log("IEnumerator ChangeHP killorder=" + killorder);
        for (int i = 0; i < numb; i++)
        {
            string strColor = "White";
            NPCObj.ChangeHP(values, Type, HitPos, killorder, strColor);
            // Types 1 and 3 (damage from SkillOnFireBallHit and negative GetVampire amounts) add
            // the absolute amount as treasure points; heals send Type 0 and add none.
            if (Type == 1 || Type == 3)
            {
                TreasureNPCMgr.instance.SetPoint(Mathf.Abs(values), isSuper);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    ///  时间间隔伤害吸血
    /// </summary>
    public void GetVampire(int blood, int numb, int isSuper)
    {
        int TType = 0;
        // Negative amounts are sent as Type 1 damage, and all others as Type 0.
        if (blood < 0)
        {
            TType = 1;
        }

        StartCoroutine(ChangeHP(blood, numb, TType, isSuper));
    }

}
