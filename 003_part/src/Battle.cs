/*
 * Configures a spawned skill object with its caster's combat stats and applies hits, buffs and
 * heals to the targets it reaches. A caller runs Init, then SetMaster, SetForward and the setters
 * that fill BattleAttr. Trigger events keep enemyList current, and TriggerBattle, TimeBomb or
 * EquipSkill strike targets through FireToObj, which routes each hit by the target's tag. When
 * AtkType is nonzero the object is also a target itself: it gets HP, and OnHit computes the damage
 * it takes. RecoverParticle hands the object to SkillMgr.SetParticle, at most once per Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Battle : MonoBehaviour
{
	/// <summary>
	/// Caster of the skill; its tag picks the enemy side, and it is passed to hit handlers as the
	/// attacker, so SetMaster must run before any hit or SetEnemyType.
	/// </summary>
	private GameObject _Master;
	private Vector3 master_InitPosition;

	[NonSerialized]
	public int SkillType;
	/// <summary>
	/// Hits landed so far; OnCollisionEnter uses it as a one-shot guard, and TriggerBattle compares
	/// it with castNumber.
	/// </summary>
	private int castConst;
	/// <summary>
	/// Hit cap for TriggerBattle; 0 means no cap.
	/// </summary>
	private int castNumber;
	private int attractConst;
	private int attractNumber = 1;
	private GameObject attracter;

	/// <summary>
	/// Attack stats keyed by name, passed by reference to hit handlers and OnHit.
	/// </summary>
	private Dictionary<string, int> BattleAttr = new Dictionary<string, int>();

	/// <summary>
	/// Buff ids applied to each Player or NPC hit; SetBuffList stores the caller's list itself, so
	/// Init's Clear empties that list.
	/// </summary>
	private List<int> buffList = new List<int>();
	/// <summary>
	/// Kept apart from BattleAttr because AddBuff takes ATK and Heal as plain values.
	/// </summary>
	private int ATK = 1;
	private int Heal = 1;
	/// <summary>
	/// Force magnitude added every frame in Update; 0 disables it.
	/// </summary>
	private int power;
	/// <summary>
	/// Divisor for the final damage in OnHit.
	/// </summary>
	private float attackWeaken = 1f;
	/// <summary>
	/// Tag that OnTriggerEnter treats as a target; SetEnemyType may change it.
	/// </summary>
	private string enemyTag = "NPC";
	private StaticTable BuffTable;
    private AIObjectBloodUI BloodUI;

	[NonSerialized]
	public int id; //entity id
	[NonSerialized]
	public string AIName;

	/// <summary>
	/// Cleared in OnDestroy, which makes Update stop acting.
	/// </summary>
	private Transform self;

	private Transform MasterTransform;
	private Vector3 vForward;
	private bool isSetForward = false;
	/// <summary>
	/// Set by RecoverParticle so the object is handed back only once until Init clears it.
	/// </summary>
	private bool isRecycle = false;
	private int clearDebuff = 0;
	/// <summary>
	/// Maximum hits per target in TriggerBattle; 0 disables the per-target limit and the cooldown
	/// in targetHitSecond.
	/// </summary>
	private int targetHitNumb = 0;
	private float targetHitSecond = 0f;
	/// <summary>
	/// Keyed by entity id, so separate objects sharing an id share one record.
	/// </summary>
	private Dictionary<int, List<float>> dTargetInfo = new Dictionary<int, List<float>>(); //0: times; 1: time;

	[NonSerialized]
	public int BuffTime;
	[NonSerialized]
	public int BuffCanResist;
	[NonSerialized]
	public int mAtkType;
	[NonSerialized]
	public int mBloodValue;
	[NonSerialized]
	public int mMaxBloodValue;
	/// <summary>
	/// Defense subtracted in OnHit after DEFReduce lowers it.
	/// </summary>
	[NonSerialized]
	public int AIObjectDEF;
	[NonSerialized]
	public int CollisionConst = 1;

	/// <summary>
	/// Targets currently inside the trigger; the same object can appear more than once if it enters
	/// again before leaving.
	/// </summary>
	private List<GameObject> enemyList = new List<GameObject>();

	private void Start()
	{
	}

	private void Awake()
	{
		BuffTable = new StaticTable("Buff");
		// Every Battle object carries this tag, so other Battle objects route it through their
		// AIObject branches.
		gameObject.tag = "AIObject";
		self = gameObject.transform;
	}

    private void Update()
    {
        if (self != null)
        {
            if (isSetForward == true)
            {
                // Force is added each frame, so the object keeps accelerating along vForward;
                // SkillType 7 is skipped because its position is set directly.
                if (power != 0 && SkillType != 7)
                {
                    rigidbody.AddForce(vForward * (float)power);
                }
                if (SkillType == 7)
                {
                    SkillCommend skillCommend = _Master.GetComponent<SkillCommend>();
                    if (skillCommend != null)
                    {
                        // Follows the master's HP_skill01 point plus three units along the
                        // master's facing.
                        self.position = skillCommend.hpMap["HP_skill01"].position + MasterTransform.forward*3;
                    }
                }
            }
        }
    }

	private void OnDestroy()
	{
		_Master = null;
		master_InitPosition = new Vector3(0f, 0f, 0f);
		attracter = null;
		self = null;
		MasterTransform = null;
		enemyList = null;
		BuffTable = null;
        BloodUI = null;
    }

	/// <summary>
	/// Returns every field to its default so a reused instance keeps nothing from its last use; the
	/// name-based StopCoroutine calls work because KillSelf and TriggerBattle are started by name.
	/// </summary>
	public void Init()
	{
		base.StopCoroutine("KillSelf");
		base.StopCoroutine("TriggerBattle");
		enemyList.Clear();
		_Master = null;
		master_InitPosition = new Vector3(0f, 0f, 0f);
		CollisionConst = 1;
		SkillType = 0;
		castConst = 0;
		castNumber = 0;
		attractConst = 0;
		attractNumber = 1;
		attracter = null;
		BattleAttr.Clear();
		buffList.Clear();
		ATK = 1;
		Heal = 1;
		power = 0;
		attackWeaken = 1f;
		enemyTag = "NPC";
		id = 0;
		MasterTransform = null;
		targetHitNumb = 0;
		clearDebuff = 0;
		targetHitSecond = 0f;
		BuffTime = 0;
		BuffCanResist = 0;
		dTargetInfo.Clear();
		// Velocity is zeroed only on non-kinematic bodies.
		if (self.rigidbody != null && !self.rigidbody.isKinematic)
		{
			gameObject.rigidbody.velocity = Vector3.zero;
		}
		CurveForce component = GetComponent<CurveForce>();
		if (component != null)
		{
			component.Init();
		}
		isSetForward = false;
		isRecycle = false;
		// MasterID and EquipCount together form the buff source key in FireToObj.
		MasterID = 0;
		EquipCount = 0;
	}

	/// <summary>
	/// Unfreezes rotation so the new facing can be set, then freezes all rotation so physics can't
	/// turn the object; vForward feeds Update and SetAddForce, so call this first.
	/// </summary>
	public void SetForward(Vector3 SkillObjFoward)
	{
		if (self.rigidbody != null)
		{
			gameObject.rigidbody.constraints = RigidbodyConstraints.None;
		}
		self.localRotation = Quaternion.identity;
		self.forward = SkillObjFoward;
		if (self.rigidbody != null)
		{
			gameObject.rigidbody.constraints = (RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX);
		}
		vForward = SkillObjFoward;
		isSetForward = true;
	}

	public void SetMaster(GameObject Master)
	{
		_Master = Master;
		MasterTransform = Master.transform;
		// A master at the origin facing +z gives (0, 0, 1).
		master_InitPosition = MasterTransform.position + MasterTransform.forward * 1f;
	}

	public void SetCurveBonusMultifier(Vector3 newValue)
	{
		CurveForce component = GetComponent<CurveForce>();
		if (component != null)
		{
			component.bonusMultifier = newValue;
		}
	}

	public void SetCurveBonusMultifierAniX()
	{
		CurveForce component = GetComponent<CurveForce>();
		if (component != null)
		{
			// Mirrors x of the initial multiplier, so (2, 1, 1) becomes (-2, 1, 1);
			// SetCurveBonusMultifierOri restores it.
			component.bonusMultifier = new Vector3(-component.InitBonusMultifier.x, component.InitBonusMultifier.y, component.InitBonusMultifier.z);
		}
	}

	public void SetCurveBonusMultifierOri()
	{
		CurveForce component = GetComponent<CurveForce>();
		if (component != null)
		{
			component.bonusMultifier = new Vector3(component.InitBonusMultifier.x, component.InitBonusMultifier.y, component.InitBonusMultifier.z);
		}
	}

	public void SetEnemyType(int collisionLv)
	{
		// Level 0 makes NPC-cast skills target players, while player casts keep the "NPC" default;
		// level 4 targets the master's own tag; other levels leave enemyTag unchanged.
		if (collisionLv == 0)
		{
			if (_Master.tag == "NPC")
			{
				enemyTag = "Player";
			}
			return;
		}
		if (collisionLv == 4)
		{
			enemyTag = _Master.tag;
		}
	}

	public GameObject getMaster()
	{
		return _Master;
	}

	public void SetAttack(int ATKValue)
	{
		// Both the field and the dictionary are written because AddBuff and OnHit read different
		// copies.
		ATK = ATKValue;
		if (BattleAttr.ContainsKey("ATK"))
		{
			BattleAttr["ATK"] = ATKValue;
		}
		else
		{
			BattleAttr.Add("ATK", ATKValue);
		}
	}
	public void SetCrit(int ATKValue)
	{
		// The value is stored as the crit stat despite the parameter name.
		if (BattleAttr.ContainsKey("Crit"))
		{
			BattleAttr["Crit"] = ATKValue;
		}
		else
		{
			BattleAttr.Add("Crit", ATKValue);
		}
	}

	public void SetHeal(int HealValue)
	{
		Heal = HealValue;
		if (BattleAttr.ContainsKey("Heal"))
		{
			BattleAttr["Heal"] = HealValue;
		}
		else
		{
			BattleAttr.Add("Heal", HealValue);
		}
	}

	public void SetReduceDEF(int reduce)
	{
		if (BattleAttr.ContainsKey("DEFReduce"))
		{
			BattleAttr["DEFReduce"] = reduce;
		}
		else
		{
			BattleAttr.Add("DEFReduce", reduce);
		}
	}

	public void SetATKBonus(int bonus)
	{
		if (BattleAttr.ContainsKey("ATKBonus"))
		{
			BattleAttr["ATKBonus"] = bonus;
		}
		else
		{
			BattleAttr.Add("ATKBonus", bonus);
		}
	}

	public void SetAddATK(int addValus)
	{
		if (BattleAttr.ContainsKey("AddATK"))
		{
			BattleAttr["AddATK"] = addValus;
		}
		else
		{
			BattleAttr.Add("AddATK", addValus);
		}
	}

	public void SetPercentageATK(int percentage)
	{
		if (BattleAttr.ContainsKey("PercentageATK"))
		{
			BattleAttr["PercentageATK"] = percentage;
		}
		else
		{
			BattleAttr.Add("PercentageATK", percentage);
		}
	}

	public void SetHealBonus(int bonus)
	{
		if (BattleAttr.ContainsKey("HealBonus"))
		{
			BattleAttr["HealBonus"] = bonus;
		}
		else
		{
			BattleAttr.Add("HealBonus", bonus);
		}
	}
	public void SetAddHeal(int addValus)
	{
		if (BattleAttr.ContainsKey("AddHeal"))
		{
			BattleAttr["AddHeal"] = addValus;
		}
		else
		{
			BattleAttr.Add("AddHeal", addValus);
		}
	}

	public void SetPerHeal(int addValus)
	{
		if (BattleAttr.ContainsKey("PerHeal"))
		{
			BattleAttr["PerHeal"] = addValus;
		}
		else
		{
			BattleAttr.Add("PerHeal", addValus);
		}
	}

	public void SetVampire(int addValus)
	{
		if (BattleAttr.ContainsKey("Vampire"))
		{
			BattleAttr["Vampire"] = addValus;
		}
		else
		{
			BattleAttr.Add("Vampire", addValus);
		}
	}

	/// <summary>
	/// Returns 0 for missing keys, whereas OnHit's direct indexing throws KeyNotFoundException.
	/// </summary>
	public int GetBattleAttr(string attr)
	{
		if (BattleAttr.ContainsKey(attr))
		{
			return BattleAttr[attr];
		}
		return 0;
	}

	public void SetClearDebuff(int numb)
	{
		clearDebuff = numb;
	}

	public void SetTargetHitNumb(int numb)
	{
		targetHitNumb = numb;
	}

	public void SetTargetHitSecond(float sec)
	{
		targetHitSecond = sec;
	}

	public string hitSound { get; set;}

	public string hitEffect { get; set;}

	public void SetIsSuper(int addValus)
	{
		if (BattleAttr.ContainsKey("isSuper"))
		{
			BattleAttr["isSuper"] = addValus;
		}
		else
		{
			BattleAttr.Add("isSuper", addValus);
		}
	}

	public void SetLifeTime(float time)
	{
		// Started by name so Init can stop it.
		base.StartCoroutine("KillSelf", time);
	}

	public void SetAttackNumb(int numb)
	{
		if (BattleAttr.ContainsKey("AttackNumb"))
		{
			BattleAttr["AttackNumb"] = numb;
		}
		else
		{
			BattleAttr.Add("AttackNumb", numb);
		}
	}

	public void SetAttackWeaken(float weaken)
	{
		attackWeaken = weaken;
	}

	public void SetBuffList(List<int> listData)
	{
		buffList = listData;
	}

	public int MasterID { get; set; }

	public int EquipCount { get; set; }

	/// <summary>
	/// "Power" turns on the per-frame force; a string containing "KM" applies a single push now,
	/// e.g. "KM;300" adds vForward*300, and its second field must parse as Int16 or Convert throws;
	/// any other string does nothing.
	/// </summary>
	public void SetAddForce(string Type)
	{
		if (Type == "Power")
		{
			power = 50;
		}
		else if (Type.IndexOf("KM") != -1)
		{
			int force = Convert.ToInt16(Type.Split(';')[1]);
			gameObject.rigidbody.AddForce(vForward * (float)force);
		}
	}

	public void SetCastNumber(int numb)
	{
		castNumber = numb;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Only the first collision counts, and the counter rises even when AtkType then skips the
		// hit.
		if (castConst != 0) return;

        this.castConst++;
		if (this.AtkType != 0) return;
		if (collision.gameObject != null)
		{
			// FireToObj is called with Iscollision true, so the object is recovered right after
			// this hit.
			FireToObj(collision.gameObject, true, collision.contacts[0].point);
			TempoControl.m_instance.PlayAudio(hitSound);
			ParticleEffectMgr.ShowParticle(hitEffect, collision.contacts[0].point, Quaternion.identity, new Vector3(0f, 0f, 0f), 0.5f);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		GameObject gameObject = other.gameObject;
		// Targets are added only while alive, and NPCs only when IsToKill is nonzero.
		if (gameObject.tag == enemyTag)
		{
			if (gameObject.GetComponent<EntityCommAttr>().HP <= 0)
			{
				return;
			}
			if (enemyTag == "NPC" && gameObject.GetComponent<EntityNPC>().IsToKill == 0)
			{
				return;
			}
		    enemyList.Add(gameObject);
		}
		if (gameObject.tag == "AIObject")
		{
			// Other Battle objects count only if they are targets with HP; type 1 can't be hit by
			// NPC-cast skills and type 2 can't be hit by player-cast skills.
			if (gameObject.GetComponent<Battle>().AtkType == 0 || gameObject.GetComponent<Battle>().AIObjectHP <= 0)
			{
				return;
			}
			if (gameObject.GetComponent<Battle>().AtkType == 1 && _Master.tag == "NPC")
			{
				return;
			}
			if (gameObject.GetComponent<Battle>().AtkType == 2 && _Master.tag == "Player")
			{
				return;
			}
			enemyList.Add(gameObject);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		GameObject gameObject = other.gameObject;
		if (gameObject.tag == enemyTag || gameObject.tag == "AIObject")
		{
			if (enemyList.Contains(gameObject))
			{
				// Remove drops one entry, matching one Add per entry.
				enemyList.Remove(gameObject);
			}
		}
	}

	/// <summary>
	/// Waits, hits each living target in the list, then restarts itself by name with the same
	/// delay, so it repeats until Init stops it or the cast cap is reached.
	/// </summary>
	public IEnumerator TriggerBattle(float time)
	{
		yield return new WaitForSeconds(time);
		foreach (GameObject enemy in enemyList)
		{
			if (enemy != null)
			{
				if (enemy.tag != "AIObject" && enemy.GetComponent<EntityCommAttr>().HP <= 0)
				{
				}
				else if (enemy.tag == "AIObject" && enemy.GetComponent<Battle>().AIObjectHP <= 0)
				{
				}
				else
				{
					// Example with a cap of 2 hits and a 1 s cooldown: the first hit stores [1,
					// t]; a hit at t+0.5 is skipped; one at t+1.2 makes the count 2; later hits
					// are skipped. The first hit never checks the cooldown.
					if (targetHitNumb != 0)
					{
						int key;
						if (enemy.tag != "AIObject")
						{
							key = enemy.GetComponent<EntityCommAttr>().id;
						}
						else
						{
							key = enemy.GetComponent<Battle>().id;
						}
						if (!dTargetInfo.ContainsKey(key))
						{
							List<float> list = new List<float>();
							list.Add(1f);
							list.Add(Time.time);
							List<float> info = list;
							dTargetInfo.Add(key, info);
						}
						else
						{
							if (dTargetInfo[key][0] >= (float)targetHitNumb)
							{
								continue;
							}
							if (targetHitSecond != 0f && Time.time - dTargetInfo[key][1] < targetHitSecond)
							{
								continue;
							}
							dTargetInfo[key][0] += 1f;
							dTargetInfo[key][1] = Time.time;
						}
					}
					FireToObj(enemy);
					TempoControl.m_instance.PlayAudio(hitSound);

					Vector3 vector = enemy.transform.position;
					if (enemy.tag != "AIObject")
					{
						if (enemy.GetComponent<SkillCommend>().hpMap["HP_chest"] != null)
						{
							vector = enemy.GetComponent<SkillCommend>().hpMap["HP_chest"].position;
						}
					}
					ParticleEffectMgr.ShowParticle(hitEffect, vector, Quaternion.identity, new Vector3(0f, 0f, 0f), 0.5f);

					// Warrior targets count twice toward castNumber, so with a cap of 3, one
					// warrior and one other target end the skill in one pass.
					if (enemy.tag != "AIObject")
					{
						if (enemy.GetComponent<EntityCommAttr>().Career == EntityCareer.Warrior)
						{
							castConst++;
						}
					}
					castConst++;
					if (castNumber != 0 && castConst >= castNumber)
					{
						RecoverParticle();
						yield break;
					}
				}
			}
		}
		base.StartCoroutine("TriggerBattle", time);
	}

	/// <summary>
	/// Shows the remaining count each second (3, 2, 1 over three seconds for time 3), then explodes
	/// at its own position. It hits each living listed target once, ignoring hit caps, and recovers
	/// itself.
	/// </summary>
	public IEnumerator TimeBomb(int time)
	{
		int count = time;
		while (count > 0)
		{
			AnimationMgr.playBombAni(gameObject, count);
			yield return new WaitForSeconds(1f);
			count--;
		}
		ParticleEffectMgr.ShowParticle(hitEffect, self.position, Quaternion.identity, new Vector3(0f, 0f, 0f), 0.5f);
		foreach (GameObject enemy in enemyList)
		{
			if (enemy == null)
			{
				continue;
			}
			if ((enemy.tag != "AIObject" && enemy.GetComponent<EntityCommAttr>().HP <= 0)
				|| (enemy.tag == "AIObject" && enemy.GetComponent<Battle>().AIObjectHP <= 0))
			{
				continue;
			}
			FireToObj(enemy);
			TempoControl.m_instance.PlayAudio(hitSound);

			Transform hp = enemy.transform;
			if (enemy.tag != "AIObject")
			{
				if (enemy.GetComponent<SkillCommend>().hpMap["HP_chest"] != null)
				{
					hp = enemy.GetComponent<SkillCommend>().hpMap["HP_chest"];
				}
			}
			ParticleEffectMgr.ShowParticle(hitEffect, hp.position, Quaternion.identity, new Vector3(0f, 0f, 0f), 0.5f);
		}
		RecoverParticle();
		yield break;
	}

	/// <summary>
	/// The reach comes from the collider: sphere radius times scale.x, half of box size.x times
	/// scale.x, otherwise 10; a sphere of radius 0.5 at scale 4 reaches 2. The position is captured
	/// before the countdown.
	/// </summary>
	public IEnumerator EquipSkill(int time, int Type)
	{
		Vector3 skillPosition = gameObject.transform.position;
		float range = 10f;
		if (GetComponent<SphereCollider>() != null)
		{
			range = GetComponent<SphereCollider>().radius * gameObject.transform.localScale.x;
		}
		else if (GetComponent<BoxCollider>() != null)
		{
			range = GetComponent<BoxCollider>().size.x * gameObject.transform.localScale.x / 2f;
		}
		if (time != 0)
		{
			int count = time;
			while (count > 0)
			{
				AnimationMgr.playBombAni(gameObject, count);
				yield return new WaitForSeconds(1f);
				count--;
			}
		}
		// Type 5 hits killable NPCs in range; 6 hits every avatar whatever the distance; 7 does
		// both; other types do nothing after the countdown. No branch recovers the object.
		if (Type == 5)
		{
			foreach (KeyValuePair<int, GameObject> entity in EntityManager.Instance.npcEntityContainer)
			{
				if (!(entity.Value != null) || entity.Value.GetComponent<EntityNPC>().IsToKill == 0)
				{
					continue;
				}
				if ((skillPosition - entity.Value.transform.position).magnitude > range)
				{
					continue;
				}

				FireToObj(entity.Value);

				TempoControl.m_instance.PlayAudio(hitSound);

				Transform hp = entity.Value.GetComponent<SkillCommend>().hpMap["HP_chest"];
				if (hp == null)
				{
					hp = entity.Value.transform;
				}
				ParticleEffectMgr.ShowParticle(hitEffect, hp.position, Quaternion.identity, new Vector3(0f, 0f, 0f), 0.5f);
			}
		}
		else if (Type == 6)
		{
			foreach (KeyValuePair<int, GameObject> entity in EntityManager.Instance.avatarEntityContainer)
			{
				if (!(entity.Value != null))
				{
					continue;
				}

				FireToObj(entity.Value);

				TempoControl.m_instance.PlayAudio(hitSound);

				Transform hp = entity.Value.GetComponent<SkillCommend>().hpMap["HP_chest"];
				if (hp == null)
				{
					hp = entity.Value.transform;
				}
				ParticleEffectMgr.ShowParticle(hitEffect, hp.position, Quaternion.identity, new Vector3(0f, 0f, 0f), 0.5f);
			}
		}
		else if (Type == 7)
		{
			foreach (KeyValuePair<int, GameObject> entity in EntityManager.Instance.npcEntityContainer)
			{
				if (!(entity.Value != null) || entity.Value.GetComponent<EntityNPC>().IsToKill == 0)
				{
					continue;
				}
				if ((skillPosition - entity.Value.transform.position).magnitude > range)
				{
					continue;
				}
				FireToObj(entity.Value);
				TempoControl.m_instance.PlayAudio(hitSound);
				Transform hp2 = entity.Value.GetComponent<SkillCommend>().hpMap["HP_chest"];
				if (hp2 == null)
				{
					hp2 = entity.Value.transform;
				}
				ParticleEffectMgr.ShowParticle(hitEffect, hp2.position, Quaternion.identity, new Vector3(0f, 0f, 0f), 0.5f);
			}
			foreach (KeyValuePair<int, GameObject> entity in EntityManager.Instance.avatarEntityContainer)
			{
				if (!(entity.Value != null))
				{
					continue;
				}

				FireToObj(entity.Value);

				TempoControl.m_instance.PlayAudio(hitSound);
				Transform hp2 = entity.Value.GetComponent<SkillCommend>().hpMap["HP_chest"];
				if (hp2 == null)
				{
					hp2 = entity.Value.transform;
				}
				ParticleEffectMgr.ShowParticle(hitEffect, hp2.position, Quaternion.identity, new Vector3(0f, 0f, 0f), 0.5f);
			}
		}
	}

	/// <summary>
	/// Player and NPC targets take damage for SkillType 0 or 7 and healing for 2; NPC and AIObject
	/// targets also get the hit point. Buffs and debuff clearing apply to Player and NPC hits of
	/// any SkillType.
	/// </summary>
	private void FireToObj(GameObject obj, bool Iscollision = false, Vector3 HitPos = new Vector3())
	{
		if (obj == null) return;
		if (obj.tag == "Player")
		{
			PlayerSkillHit playerSkillHit = obj.GetComponent<PlayerSkillHit>();
			if (SkillType == 0 || SkillType == 7)
			{
				playerSkillHit.SkillOnFireBallHit(BattleAttr, attackWeaken, _Master);
			}
			else if (SkillType == 2)
			{
				playerSkillHit.SkillOnHealHit(BattleAttr, _Master);
			}
		}
		else if (obj.tag == "NPC")
		{
			NPCSkillHit nPCSkillHit = obj.GetComponent<NPCSkillHit>();
			if (SkillType == 0 || SkillType == 7)
			{
				nPCSkillHit.SkillOnFireBallHit(BattleAttr, attackWeaken, _Master, HitPos);
			}
			else if (SkillType == 2)
			{
				nPCSkillHit.SkillOnHealHit(BattleAttr, _Master);
			}
		}
		else if (obj.tag == "AIObject")
		{
			if (SkillType == 0 || SkillType == 7)
			{
				if (obj.GetComponent<Battle>().mBloodValue > 0)
				{
					obj.GetComponent<Battle>().OnHit(BattleAttr, attackWeaken, _Master, HitPos);
				}
			}
		}
		if (obj.tag == "Player" || obj.tag == "NPC")
		{
			bool isAddMass = false;
			SkillBuff component = obj.GetComponent<SkillBuff>();
			isAddMass = obj.GetComponent<EntityCommAttr>().IsAddMass;
			foreach (int buffId in buffList)
			{
				int buffType = BuffTable.ReadField_AsInt("Buff_Type", buffId);
				// Resistant targets skip only buffs of Buff_Type 1.
				if (isAddMass && BuffCanResist == 1 && buffType == 1)
				{
					continue;
				}
				// The source key is MasterID + EquipCount*100, e.g. 5 + 2*100 = 205.
				component.AddBuff(buffId, MasterID + EquipCount * 100, ATK, Heal, BuffTime);
			}
			component.ClearDebuff(clearDebuff);
		}
		if (Iscollision)
		{
			RecoverParticle();
		}
	}

	/// <summary>
	/// Target objects report their death to EntityManager before being handed back.
	/// </summary>
	private IEnumerator KillSelf(float time)
	{
		yield return new WaitForSeconds(time);
		if (AtkType != 0)
		{
			EntityManager.SendAIObjectDead(gameObject);
		}
		RecoverParticle();
	}

	public int AtkType
	{
		get
		{
			return mAtkType;
		}
		set
		{
			// Type 3 sets layer 0, 2 sets 10 and 1 sets 11; type 0 leaves the layer, constraints
			// and id unchanged.
			if (value == 3)
			{
				gameObject.layer = 0;
			}
			else if (value == 2)
			{
				gameObject.layer = 10;
			}
			else if (value == 1)
			{
				gameObject.layer = 11;
			}
			if (value != 0)
			{
				gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
				if (gameObject.GetComponent<AIObjectBloodUI>() == null)
				{
					gameObject.AddComponent<AIObjectBloodUI>();
					BloodUI = gameObject.GetComponent<AIObjectBloodUI>();
					BloodUI.UIInit();
				}
				// Each nonzero assignment draws a fresh entity id.
				id = EntityIDCounter.GetAvailableEntityID();
			}
			mAtkType = value;
		}
	}

	public int AIObjectHP
	{
		get
		{
			return mBloodValue;
		}
		// Sets current and max HP together, so it starts a target off; OnHit lowers mBloodValue
		// directly.
		set
		{
			mBloodValue = value;
			mMaxBloodValue = value;
			if (BloodUI != null)
			{
				BloodUI.changeHPUI();
			}
        }
	}

	/// <summary>
	/// Example: ATK 100 with ATKBonus 150 gives 150; DEF 40 with DEFReduce 25 gives 30;
	/// (150-30)*1*1.0+10 AddATK = 130, divided by weaken 1; PercentageATK 5 of max 1000 adds 50,
	/// for 180. The 1-damage floor applies before the percentage part.
	/// </summary>
	public void OnHit(Dictionary<string, int> BattleAttr, float attackWeaken, GameObject killer, Vector3 HitPos = new Vector3())
	{
		if (AtkType == 0)
		{
			return;
		}
		int addATK = BattleAttr["AddATK"];
		float atkBonus = (float)BattleAttr["ATKBonus"] / 100f;
		int defReduce = BattleAttr["DEFReduce"];
		int damage = (int)((float)BattleAttr["ATK"] * atkBonus);
		int percentDamage = BattleAttr["PercentageATK"] * mMaxBloodValue / 100;
		int crit = BattleAttr["Crit"];
		int defense = AIObjectDEF - AIObjectDEF * defReduce / 100;
		float weaken = attackWeaken;
		// Unity's integer Range excludes its maximum, so the crit roll is 1 to 99, the bonus roll
		// 0 to 1999 and the random factor 0.95 to 1.04. Crit 500 with a bonus roll of 1000 gives a
		// 15 chance, so a crit lands when the roll is under 15.
		int critRoll = UnityEngine.Random.Range(1, 100);
		int critBonusRoll = UnityEngine.Random.Range(0, 2000);
		float randomFactor = (float)(100 + UnityEngine.Random.Range(-5, 5)) / 100f;
		int critChance = (crit + critBonusRoll) / 100;
		float critMultiplier = 1f;
		if (critRoll < critChance)
		{
			critMultiplier = 1.5f;
		}
		else
		{
			critMultiplier = 1f;
		}
		damage = (int)((((float)damage - (float)defense) * critMultiplier * randomFactor + (float)addATK) / weaken);
		if (damage <= 0)
		{
			damage = 1;
		}
		if (percentDamage > 0)
		{
			damage += percentDamage;
		}
		mBloodValue -= damage;
		if (mBloodValue < 0)
		{
			mBloodValue = 0;
		}

		if (killer != null && killer.tag == "Player")
		{
			AnimationMgr.playBloodAni(gameObject, damage, 1, HitPos, killer.GetComponent<Avatar_AI>().orderIndex);
		}
		else
		{
			AnimationMgr.playBloodAni(gameObject, damage, 1, HitPos);
		}

		BloodUI.changeHPUI();
		if (mBloodValue == 0)
		{
			// Reaching zero HP schedules removal one second later.
			StartCoroutine("KillSelf", 1.0f);
		}
	}

	/// <summary>
	/// The isRecycle guard stops collision, cast-cap and lifetime paths from handing the object
	/// back twice.
	/// </summary>
	private void RecoverParticle()
	{
		if (isRecycle) return;
		isRecycle = true;
		SkillMgr.instance.SetParticle(AIName, gameObject);
	}
}
