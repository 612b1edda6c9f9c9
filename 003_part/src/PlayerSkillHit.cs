/*
 * Applies incoming damage and healing to the entity it sits on. Start reads the entity's hit
 * sounds from the Pet table. SkillOnFireBallHit turns the attacker's battle attributes and this
 * entity's defense into damage, and SkillOnHealHit works out a heal. Both pass the amount to the
 * ChangeHP coroutine, which applies it in timed ticks. Life steal goes back through GetVampire on
 * the attacker's own hit component. SetExclamation must run before ShowExclamation, which uses the
 * sprite it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerSkillHit : MonoBehaviour {
   /// <summary>
   /// These are filled in Start from components on the same GameObject, and the hit methods read
   /// them.
   /// </summary>
   private EntityAvatar EntiyAvatarScrip;
   private EntityCommAttr CommAttrObj;
   private StaticTable PetTable;
   List<string> HitVoiceStrList = new List<string>();


   //播放怪物受到伤害（震惊）时显示那个震惊的动画
   UISprite ExclamationIcon = null;
   AnimationMgr ExclamationAnm = null;

	// Use this for initialization
	void Start () {
		EntiyAvatarScrip = this.GetComponent<EntityAvatar>();
        CommAttrObj = this.GetComponent<EntityCommAttr>();
        this.PetTable = new StaticTable("Pet");
        // The row key is the entity's PetID. The field holds sound names separated by '|'; when it
        // is empty, the list stays empty and no hit sound plays.
        string HitVoiceStr = this.PetTable.ReadField_AsString("Pet_Hit_Voice", this.EntiyAvatarScrip.PetID);
        if (HitVoiceStr != string.Empty)
        {
            string[] temp = Singleton<StringUtility>.instance().Split(HitVoiceStr, "|");
            for (int i = 0; i < temp.Length; i++)
            {
                this.HitVoiceStrList.Add(temp[i]);
            }
        }
    }
    void Awake()
    {
    }
	// Update is called once per frame
	void Update () {
	
	}

    //初始化 “!” 动画
    public void SetExclamation()
    {
        Transform bptrans = base.gameObject.transform;
        ExclamationIcon = NGUITools.AddWidget<UISprite>(base.gameObject);
        ExclamationIcon.atlas = TempoControl.m_instance.BattleAtlas;
        ExclamationIcon.spriteName = "Fighting_Main_UImenu28";
        ExclamationIcon.enabled = false;
        // The icon sits 3 units along x from the transform and 2 units above a point raised by the
        // collider's height. It is then turned 90 degrees about world up and parented, so it
        // follows the entity.
        Vector3 tempPos = new Vector3(bptrans.position.x + 3.0f, bptrans.position.y + base.gameObject.collider.bounds.size.y + 2.0f, bptrans.position.z);
        ExclamationIcon.transform.position = tempPos;
        ExclamationIcon.transform.forward = Quaternion.AngleAxis(90f, Vector3.up) * ExclamationIcon.transform.forward;
        ExclamationIcon.transform.parent = bptrans;

        ExclamationIcon.gameObject.AddComponent<Animation>();
        AnimationClip ExclamationClip = PlayerAvatarObj.instance.ExclamationAniClip;
        // The shared clip is copied and stored under the name that ShowExclamation plays.
        AnimationClip tempClip = (AnimationClip)Instantiate(ExclamationClip);
        ExclamationIcon.animation.AddClip(tempClip, "ExclamationAnimation");
    }

    //显示 “!” 动画
    public IEnumerator ShowExclamation()
    {
        ExclamationIcon.enabled = true;
        ExclamationIcon.animation.CrossFadeQueued("ExclamationAnimation");
        yield return new WaitForSeconds(4.0f);
        ExclamationIcon.enabled = false;
    }

	//======= BOSS 技能
	public void SkillOnFireHit()
	{
        // The string must match the method name for the delayed call to find it.
        this.Invoke("CancelParticle", 2);
	}
    //======= 火焰实现的伤害功能
    public void SkillOnFireBallHit(Dictionary<string, int> BattleAttr, float attackWeaken, GameObject killer)
    {
        if (killer == null)
        {
            return;
        }

        if (this.HitVoiceStrList.Count != 0)
        {
            // The integer overload of Range excludes its maximum, so every index in the list can
            // be picked.
            int Index = UnityEngine.Random.Range(0, this.HitVoiceStrList.Count);
            TempoControl.m_instance.PlayAudio(this.HitVoiceStrList[Index]);
        }

        // The indexer throws on missing keys, so every key read here must be present. ATKBonus,
        // DEFReduce and Vampire are percentages.
        int AddATK = BattleAttr["AddATK"];
        float ATKBonus = BattleAttr["ATKBonus"] / 100f;
        int DEFReduce = BattleAttr["DEFReduce"];
        int rawSkillAtkDamage = BattleAttr["ATK"];
        // This is a percentage of the player's max blood, in integer math: 10 with a max of 5000
        // gives 500.
        int rawSkillHpDamage = BattleAttr["PercentageATK"] * PlayerAvatarObj.instance.mMaxBloodValue / 100;
        int Crit = BattleAttr["Crit"];

        // DEF 200 with DEFReduce 25 and AddDEF_Per 10 gives (200 - 50) * 110 / 100 = 165.
        int rawDef = (int)((CommAttrObj.DEF - CommAttrObj.DEF * DEFReduce / 100) * (100 + EntiyAvatarScrip.AddDEF_Per) / 100);
        int Resist_Crit = PlayerAvatarObj.instance.Resist_Crit;
        float weaken = attackWeaken;
        int Vampire = BattleAttr["Vampire"];

        int extraDamage;
        // The crit roll is 1..99 and beatBack is 0..1999. The attack jitter is 0.95..1.04. With
        // Crit 3000, beatBack 1000 and Resist_Crit 1000, criRatio is 30, so rolls of 1..29 crit.
        int crit = UnityEngine.Random.Range(1, 100);
        int beatBack = UnityEngine.Random.Range(0, 2000);
        float attackRandomRatio = (100 + UnityEngine.Random.Range(-5, 5)) / 100.0f;
        int criRatio = (Crit + beatBack - Resist_Crit) / 100;
        float beatBackRatio = 1;
        int isBeatBack = 1;

        if (killer.tag == "NPC")
        {
            EntityNPC npc = killer.GetComponent<EntityNPC>();
            rawSkillAtkDamage = rawSkillAtkDamage * (100 + npc.AddATK_Per) / 100;
            beatBackRatio = (100 + npc.CriBonus) / 100.0f;
        }

        // A crit adds 0.5 to the ratio and sets isBeatBack to 3. Without a crit, the ratio is
        // reset to 1, which drops any NPC CriBonus.
        if (crit < criRatio)
        {
            beatBackRatio += 0.5f;
            isBeatBack = 3;
        }
        else
        {
            beatBackRatio = 1;
        }

        extraDamage = (int)(rawSkillAtkDamage * 0.02f);

        int minDamage = rawSkillAtkDamage;
        int totalDamage = 0;

        int killerID = 0;
        EntityCommAttr killerCommAttr;
        float factionRatio = 1;

        if (killer != null)
        {
            killerCommAttr = killer.GetComponent<EntityCommAttr>();
            killerID = killerCommAttr.id;
            factionRatio = SkillMgr.instance.GetSelfAttrBonus(CommAttrObj.SelfAttr,killerCommAttr.SelfAttr);
        }
        else
        {
            factionRatio = 1;
        }

        // With ATK 1000, ATKBonus 1.2, rawDef 165, ratios of 1, AddATK 0, weaken 1, ReduceDamage
        // 10 and faction 1, damage is 1035 * 90 / 100 = 931.
        rawSkillAtkDamage = (int)((100 - EntiyAvatarScrip.ReduceDamage) * (((rawSkillAtkDamage * ATKBonus - rawDef) * beatBackRatio * attackRandomRatio + AddATK) / weaken) / 100.0f * factionRatio);

        // This raises the result to a floor below 10% of the attack. If defense is below the
        // attack, the floor is that 10%. Otherwise it shrinks, and with 100 attack against 150
        // defense it becomes 3. Whenever the scaled floor falls below extraDamage, extraDamage is
        // used instead.
        if (rawSkillAtkDamage < minDamage * 0.1f)
        {
            if (minDamage > rawDef)
            {
                rawSkillAtkDamage = (int)(minDamage * 0.1f);
            }
            else
            {
                totalDamage = (int)(minDamage * 0.1f * (1 - 2 * (rawDef - minDamage) / (float)rawDef));

                if (totalDamage < extraDamage)
                {
                    rawSkillAtkDamage = extraDamage;
                }
                else
                {
                    rawSkillAtkDamage = totalDamage;
                }
            }

            // A crit doubles the floored value.
            if (beatBackRatio > 1.0f) 
            {
                rawSkillAtkDamage *= 2;
            }
        }

        if (rawSkillAtkDamage <= 0)
        {
            rawSkillAtkDamage = 1;
        }

        // The max-blood part is added after defense and the floors, so defense never reduces it.
        if (rawSkillHpDamage > 0)
        {
            rawSkillAtkDamage += rawSkillHpDamage;
        }

        int killerGuid = -1;
        // Only Player attackers pass an order index; every other attacker passes -1.
        if (killer.tag == "Player")
        {
            killerGuid = killer.GetComponent<Avatar_AI>().orderIndex;
        }
        base.StartCoroutine(this.ChangeHP(-rawSkillAtkDamage, BattleAttr["AttackNumb"], isBeatBack, BattleAttr["isSuper"], killerGuid));
        if (ProcessingInfo.instance.SceneName == "pkScene")
        {
            NPCPKMgr.instance.AddSuperGas(killerID);
        }

        // Life steal is a percentage of the final damage, including the max-blood part. Only
        // Player and NPC attackers receive it.
        if (Vampire != 0)
        {
            if (killer.tag == "Player")
            {
                killer.GetComponent<PlayerSkillHit>().GetVampire(rawSkillAtkDamage * Vampire / 100, BattleAttr["AttackNumb"], BattleAttr["isSuper"]);
            }
            else if (killer.tag == "NPC")
            {
                killer.GetComponent<NPCSkillHit>().GetVampire(rawSkillAtkDamage * Vampire / 100, BattleAttr["AttackNumb"], BattleAttr["isSuper"]);
            }
        }
    }

    public void SkillOnHealHit(Dictionary<string, int> BattleAttr, GameObject killer)
    {
        float HealBonus = BattleAttr["HealBonus"] / 100f;
        int AddHeal = BattleAttr["AddHeal"];
        int PerHeal = BattleAttr["PerHeal"] * PlayerAvatarObj.instance.mMaxBloodValue / 100;
        // With Heal 200, HealBonus 150 and AddHeal 0, the base is 300. It is then multiplied by
        // the line's pet count and by this entity's Heal, and divided by the player's Heal: 300 *
        // 4 * 50 / 200 = 300.
        int DesHeal = (int)(BattleAttr["Heal"] * HealBonus) + AddHeal;

        DesHeal = DesHeal * PlayerAvatarObj.instance.lLinePet.Count * CommAttrObj.Heal / PlayerAvatarObj.instance.Heal + PerHeal;

        // Type 0 makes ChangeHP also report the amount to TreasureNPCMgr.
        base.StartCoroutine(this.ChangeHP(DesHeal, BattleAttr["AttackNumb"], 0, BattleAttr["isSuper"], -1));
    }

	private IEnumerator ChangeHP (int values,int numb,int Type, int isSuper = 0, int killerOrder = -1)
	{
        // The same amount is applied numb times, 0.2 seconds apart. A numb of 0 or less applies
        // nothing.
        for (int i = 0; i < numb;i++)
        {
            this.EntiyAvatarScrip.ChangeHP(values,Type, killerOrder);
            if (Type == 0)
            {
                TreasureNPCMgr.instance.SetPoint(Mathf.Abs(values),isSuper);
            }
            yield return new WaitForSeconds( 0.2f);

        }
	}

    public void GetVampire(int blood, int numb, int isSuper)
    {
        int Type = 0;
        // A negative amount uses type 1. Zero or a positive amount uses type 0, which also reports
        // to TreasureNPCMgr.
        if (blood < 0)
        {
            Type = 1;
        }

        base.StartCoroutine(this.ChangeHP(blood , numb, Type,isSuper, -1));
    }

	/// <summary>
	/// This is the target of the delayed call in SkillOnFireHit.
	/// </summary>
	private void CancelParticle()
	{
	}
}
