/*
 * Casts table-driven skills for an entity tagged "Player" or "NPC". CheckEvent starts the
 * CastSkillObject coroutine. That coroutine reads the Skill row, gets spawn records from
 * GetSkillPosition, plays the opening effect and asks SkillMgr to load each skill-object prefab.
 * It then applies its own buffs. DownloadCompleted hands each loaded record to CastAIObject, which
 * spawns copies and configures their Battle component from the AIObject table: layer, buffs,
 * damage or heal, tracking and chained skills through NextSkill. SkillCommandStart must run before
 * casting, because it creates the tables, caches components, fills hpMap and sets avatarAI or
 * npcAI by tag; skill type 7 also runs the LightningOver and Stop_lightning pair to freeze and
 * restore actions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class SkillCommend : MonoBehaviour {
	
	/// <summary>
	/// Per-spawn record that GetSkillPosition builds and CastSkillObject completes with isSuper. It
	/// travels through SkillMgr as userState so that DownloadCompleted and CastAIObject can read it
	/// back.
	/// </summary>
	public class AIObjectData
	{
		public AIObjectData() { }
		public int ID { get; set; }
		/// <summary>
		/// World spawn point; it stays at zero for test calls and for position types that could not
		/// be resolved.
		/// </summary>
		public Vector3 positon { get; set; }
		/// <summary>
		/// How many copies CastAIObject spawns from this record, 0.2 seconds apart.
		/// </summary>
		public int number { get; set; }
		public int isSuper { get; set; }
		public string name { get; set; }
		/// <summary>
		/// Pause CastSkillObject takes after requesting this record's prefab; 0.2 when the table
		/// entry has no ':' suffix.
		/// </summary>
		public float waitTime { get; set; }
	}

	[System.NonSerialized]
	public int SkillObjectNum = 1;
	private bool m_IsFirstContact = true;
	
	#region Cast Anim Time
	/// <summary>
	/// 施放技能動畫觸發的時間點
	/// </summary>
	private float CastSkillTime = 0.5f;
	#endregion
	
	#region Lightning Settings
	
	/// <summary>
	/// Cached in SkillCommandStart; the type 7 lightning path stops and restarts the caster's
	/// actions through it.
	/// </summary>
	private ActionMatcher ActionMatcherObj ;
	
	#endregion
	
	private GameObject lightningObj ;
	private Vector3 lightning_BeforePosition = new Vector3( 0f, 0f, 0f ) ;
	// 閃電是否該回收
	private bool lightning_Back_Flag ;
	
	/// <summary>
	/// Only one of npcAI and avatarAI is set, chosen by tag in SkillCommandStart. GetSkillEnemy and
	/// target fallback pick between them by tag, so a caster with another tag reaches a null
	/// reference there.
	/// </summary>
	private NPC_AI npcAI; 
	private Avatar_AI avatarAI;
	private StaticTable MobTable;
	private StaticTable skillTable ;
	private StaticTable AIObjectTable;
	private EntityCommAttr CommAttrObj;
	private StaticTable BuffTable;
	/// <summary>
	/// Stays 1 unless SkillCommandStart finds the "NPC" tag, which sets it to -1.
	/// </summary>
	private int PetOrNpc = 1;
	
	/// <summary>
	/// Mount points keyed by the four fixed names, null until SetHPMap finds a matching child.
	/// Table strings index it directly, so a name outside these four keys throws instead of
	/// returning null. Other casters read this caster's "HP_chest" when aiming at it.
	/// </summary>
	public Dictionary<string, Transform> hpMap = new Dictionary<string, Transform>() { {"HP_head", null}, {"HP_chest", null}, {"HP_skill01", null}, {"HP_skill02", null} } ;
	
	/// <summary>
	/// 技能分層
	/// </summary>
	Dictionary<int, int> layerMap = new Dictionary<int, int>(  ) ;
	
	// 碰撞範圍
	private SphereCollider sphereCollider ;
	
	/// <summary>
	/// Added to isSuper for the damage bonus, and only when isSuper is non-zero.
	/// </summary>
	private int mEquipSuperBonus;
	public int EquipSuperBonus { get { return(mEquipSuperBonus);} set {mEquipSuperBonus = value;} }

	/// <summary>
	/// Required setup before CheckEvent or CastAIObject run; Start only caches the collider. It
	/// loads the four tables, fills hpMap, then binds the AI component that matches the tag.
	/// </summary>
	public void SkillCommandStart()
	{
		ActionMatcherObj = GetComponent<ActionMatcher>() ;
		
		skillTable = new StaticTable("Skill") ;
		AIObjectTable = new StaticTable("AIObject");
		BuffTable = new StaticTable("Buff");
		MobTable = new StaticTable("Mob");
			
		CommAttrObj = GetComponent<EntityCommAttr>();
		
		// 登出技能的節點資訊
		SetHPMap() ;
		
		// A tag other than "Player" or "NPC" leaves both AI references null.
		if ( gameObject.tag == "Player" ) avatarAI = GetComponent<Avatar_AI>() ;
		else if ( gameObject.tag == "NPC" ) { npcAI = GetComponent<NPC_AI>() ; PetOrNpc = -1; }

	}
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		sphereCollider = gameObject.GetComponent<SphereCollider>() ;

	}
	
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update () {
		
	}
	
	
	/// <summary>
	/// 針對HP找節點
	/// </summary>
	void SetHPMap( )
	{
		// For each name it keeps the first transform with that name under this object, the object
		// itself included; names not found keep their null entry.
		string[] AllHP = new string[]{ "HP_head", "HP_chest", "HP_skill01", "HP_skill02" } ;
		
		foreach( var HPName in AllHP )
			foreach( var Child in gameObject.GetComponentsInChildren<Transform>() )
				if( Child.name == HPName )
				{
					hpMap[HPName] = Child ;
					// Stops at the first match so a duplicate-named deeper child cannot overwrite
					// it.
					break ;
				}
	}



	/// <summary> 啟動技能
	/// 檢查與計算 與 呼叫施放技能動畫
	/// </summary>
	public void CheckEvent(int SkillID,int isSuper = 0 )
	{
		// A dizzy caster aborts before the bubble, sound or cast coroutine, so nothing about the
		// skill happens.
		if( GetComponent<EntityCommAttr>().IsDizzily )
			return ;
		//取得當下頭上的說話泡泡
		AnimationMgr.PlayBubbleTalk(gameObject, skillTable.ReadField_AsString("Skill_Action_Words", SkillID), 0f) ;
		
		TempoControl.m_instance.PlayAudio(skillTable.ReadField_AsString("Skill_Ready_Sound", SkillID) );
		
		// Runs as a coroutine so the per-object waits in CastSkillObject do not block the frame.
		StartCoroutine(CastSkillObject(SkillID,isSuper ));
	}
	
	/// <summary>
	/// Casts the skill object.
	/// </summary>
	private IEnumerator CastSkillObject( int SkillID,int isSuper )
	{
		//計算攻擊特效開始角度與施放法術位置 AIObejctID 是法術物件ID
		List<AIObjectData> AIObjectDataList = new List<AIObjectData>();
		// Positions are computed once, here, from where caster and targets stand at cast time, not
		// when each later object spawns.
		AIObjectDataList = GetSkillPosition(SkillID);
		
		//施放技能起手式特效
		
		string[] Skill_Action_Effect = skillTable.ReadField_AsString("Skill_Action_Effect", SkillID).Split(new char[]{';'});
		// Skill_Action_Effect is "effect;mountPoint"; without a mount point the effect plays at
		// the caster's own position.
		GameObject aEffectObj = gameObject;
		// An unknown mount-point name throws on the hpMap lookup; a known but unfound one falls
		// back to the caster.
		if( Skill_Action_Effect.Length > 1 && hpMap[ Skill_Action_Effect[1] ] != null )
			aEffectObj = hpMap[ Skill_Action_Effect[1] ].gameObject ;
		
		if( aEffectObj == null )
		{
			Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "Error 技能施放特效 的 掛載點 : " + Skill_Action_Effect[1] + " 該模型沒有" ) ;
			yield break ;
		}
		
		// Skill_Energy_Get of 0 grants nothing; otherwise the energy is granted at one unit above
		// the caster.
		int superEnergyNumb = skillTable.ReadField_AsInt( "Skill_Energy_Get", SkillID) ;
		if(superEnergyNumb != 0) {
			TempoControl.m_instance.GetSuperEnergy(gameObject.transform.position + Vector3.up, superEnergyNumb );
		}
		
		//施放技能
		if(IsPKPlayer())	//NPC玩家
		{
			// A PK-style NPC's opening effect is turned 180 degrees around Y; every other caster
			// uses no rotation.
			Quaternion TmpQ ;
			TmpQ = new Quaternion();
			TmpQ.eulerAngles = new Vector3( 0f, 180f, 0f );

			ParticleEffectMgr.ShowParticle( Skill_Action_Effect[0], aEffectObj.transform.position, TmpQ, new Vector3( 0f, 0f, 0f ), 1.0f );
		}
		else
		{
			ParticleEffectMgr.ShowParticle( Skill_Action_Effect[0], aEffectObj.transform.position, Quaternion.identity, new Vector3( 0f, 0f, 0f ), 1.0f );
		}
			
		// Records are requested in table order, with each record's waitTime after its request. The
		// last record's wait therefore also delays the buff step below. A record with no start
		// effect ends the whole cast, buffs included.
		foreach(var AIObjectData in AIObjectDataList)
		{
			string AIObject_Strat_EffectValue = AIObjectTable.ReadField_AsString( "AIObject_Strat_Effect", AIObjectData.ID );
			if(AIObject_Strat_EffectValue == string.Empty) {
				Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "Error 沒有填飛行特效 我不知道怎麼幫你處理 : " + AIObjectData.ID + " 技能球ID" );
				yield break;
			}
			// Stored on the record because the load callback receives only userState.
			AIObjectData.isSuper = isSuper;
			string[] AIObject_Strat_Effect = AIObject_Strat_EffectValue.Split(new char[]{';'});
			string prefabName = AIObject_Strat_Effect[0];
			
			// DownloadCompleted casts userState back to AIObjectData, so this record is the object
			// it expects to receive.
			SkillMgr.instance.LoadSkillObject(prefabName, new SkillCallBack(DownloadCompleted), AIObjectData, true );
			
			yield return new WaitForSeconds(AIObjectData.waitTime);
		}
		
		//自身BUFF施放
		string castBuff = skillTable.ReadField_AsString("Skill_Buff", SkillID);
		// An empty Skill_Buff ends the cast with no self or team buffs.
		if(castBuff == string.Empty) {
			yield break;
		}
		string[] castBuffList = castBuff.Split(new char[]{';'});
		List<int> selfBuff = new List<int>();
		List<int> teamBuff = new List<int>();
		for(int i = 0; i < castBuffList.Length; i++)
		{
			// Each ';'-separated entry is "target|probability|buffId", where target "0" means team
			// and "1" means self.
			string[] castBuffData = castBuffList[i].Split(new char[]{'|'});
			int probability = Convert.ToInt16(castBuffData[1]);
			// Range(1, 100) on ints yields 1 to 99 and the test is strict. Probability 100 always
			// passes, 0 never does, and 50 passes on rolls 1 to 49, which is 49 of 99.
			int Rand = UnityEngine.Random.Range(1, 100);			
			if(Rand < probability) {
				int buffid = System.Convert.ToInt32(castBuffData[2]);
				// An unknown buff id is logged and skipped; the other entries still apply.
				if(!BuffTable.HasKey(buffid)) {
					Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "Error 沒有該BuffID : " + buffid + "  請檢查謝謝 , SkillID : " + SkillID );
				} else {
					// Team buffs are kept only for a Player caster, so an NPC's "0" entry is
					// dropped; any target value other than "0" or "1" is dropped too.
					if(this.gameObject.tag == "Player" && castBuffData[0] == "0")
						teamBuff.Add(buffid);
					else if(castBuffData[0] == "1")
						selfBuff.Add(buffid);
				}
			}
		}
		
		int _Heal = 0;
		// Heal comes from PlayerAvatarObj for a Player caster and from the caster's own attributes
		// otherwise.
		if(this.gameObject.tag == "Player") _Heal = PlayerAvatarObj.instance.Heal; else _Heal = CommAttrObj.Heal;
		for(int i = 0; i < selfBuff.Count; i++) {
			GetComponent<SkillBuff>().AddBuff(selfBuff[i], CommAttrObj.id, CommAttrObj.ATK, _Heal, 0);
		}
		for(int i = 0; i < teamBuff.Count; i++) {
			// Each team buff is applied once to every pet in lLinePet, with this caster as the
			// source.
			for(int j = 0; j < PlayerAvatarObj.instance.lLinePet.Count; j++) {
				PlayerAvatarObj.instance.lLinePet[j].GetComponent<SkillBuff>().AddBuff(teamBuff[i], CommAttrObj.id, CommAttrObj.ATK, _Heal, 0);
			}
		}
		
	}
	
	/// <summary>
	/// Load callback. On success it starts CastAIObject for the record; on failure it only logs, so
	/// that object never spawns while the rest of the cast continues.
	/// </summary>
	private void DownloadCompleted(bool result, object userState) {
		
		AIObjectData aData = (AIObjectData)userState;
		string AIObject_Strat_EffectValue = AIObjectTable.ReadField_AsString( "AIObject_Strat_Effect", aData.ID );
		string AIname = AIObject_Strat_EffectValue.Split(new char[]{';'})[0];
		if(result) {
			StartCoroutine(CastAIObject(aData)); 
		} else {
			Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "Error 載不到這個飛行特效 : " + aData.ID + " 技能球ID");
		}
		
	}
	
	/// <summary>
	/// True only for an "NPC" whose EntityNPC is PK or whose Mob row has Use_Pet_skill equal to 1.
	/// It flips the opening-effect rotation, promotes collision level 1 to 2, demotes attack type 2
	/// to 1 and picks the curve multiplier.
	/// </summary>
	bool IsPKPlayer( )
	{
		if( gameObject.tag == "NPC" )
		{
			if( gameObject.GetComponent<EntityNPC>().IsPK )
				return( true ) ;
			if( 1 == MobTable.ReadField_AsInt("Use_Pet_skill", gameObject.GetComponent<EntityNPC>().NPCid) )
				return( true ) ;
		}
			
		return( false ) ;
	}
	
	/// <summary>
	/// Casts the AIOBJ.
	/// </summary>
	private IEnumerator CastAIObject(AIObjectData AIData)
	{		
		
		//如果有施放成功
		string AIObject_Strat_EffectValue = AIObjectTable.ReadField_AsString( "AIObject_Strat_Effect", AIData.ID );
		string AIname = AIObject_Strat_EffectValue.Split(new char[]{';'})[0];
		// AIObject_Strat_Effect is "prefab;zoom", and the zoom must be present and integral; zoom
		// 2 gives a scale of (2,2,2).
		int zoom = Convert.ToInt16(AIObject_Strat_EffectValue.Split(new char[]{';'})[1]);
		Vector3 SkillObjFoward = gameObject.transform.forward;
		int _HPpercent = 0;
		int skill_Angle = AIObjectTable.ReadField_AsInt("AIObject_Angle", AIData.ID);
		if(gameObject.tag == "Player")
		{
			// The table angle rotates the caster's forward around -Z for a Player and +Z for
			// others, so the same angle tilts the two sides in opposite directions.
			SkillObjFoward = Quaternion.AngleAxis(skill_Angle, new Vector3(0, 0, -1)) * gameObject.transform.forward;
			// Current HP percent, compared by SpecialCondition for conditional buffs and bonuses.
			_HPpercent = PlayerAvatarObj.instance.GetNowBloodPercent();
		}else{
			SkillObjFoward = Quaternion.AngleAxis(skill_Angle, new Vector3(0, 0, 1)) * gameObject.transform.forward;
			_HPpercent = GetComponent<EntityNPC>().GetNowBloodPercent();
		}
		string AudioName = AIObjectTable.ReadField_AsString( "Skill_Born_Sound", AIData.ID );
		int collisionLv = AIObjectTable.ReadField_AsInt( "AIObject_Collision", AIData.ID );
		// A PK-style NPC's collision level 1 becomes 2, which gives layer 11 instead of 10.
		if( IsPKPlayer() && 1 == collisionLv )
			collisionLv = 2 ;
		int Layer = GetLayer(collisionLv);
		
		//解析BUFF與機率
		String BuffIDValue = AIObjectTable.ReadField_AsString("AIObject_Buffid", AIData.ID);
		List<int> _BuffList = new List<int>();
		// AIObject_Buffid holds '|'-separated entries, each "buffId" at probability 100 or
		// "probability;buffId". These separators are the reverse of Skill_Buff's. Empty or "0"
		// means no buffs, and one unknown id aborts the object before anything spawns.
		if(BuffIDValue != string.Empty && BuffIDValue != "0") {
			string[] _BuffData = BuffIDValue.Split(new char[]{'|'});
			foreach(var buffInfo in _BuffData) {
				
				string[] buffInfo_Data = buffInfo.Split(new char[]{';'});
				int buffid, probability;
				if(buffInfo_Data.Length < 2) {
					buffid = Convert.ToInt32(buffInfo_Data[0]);
					probability = 100;
				} else {
					probability = Convert.ToInt32(buffInfo_Data[0]);
					buffid = Convert.ToInt32(buffInfo_Data[1]);
				}
				
				if(!BuffTable.HasKey(buffid)) {
					Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "Error 沒有該BuffID : " + buffid + "  請檢查謝謝 , 特效球ID : " + AIData.ID );
					yield break;
				}
			
				// Same roll as the cast buffs: probability 100 always passes, and any lower value
				// passes on rolls below it.
				int Rand = UnityEngine.Random.Range(1, 100);			
				if(Rand < probability) {
					_BuffList.Add(Convert.ToInt32(buffid));
				}
			}
		}

		//解析特殊條件的BUFF與機率
		String SpecialBuffID = AIObjectTable.ReadField_AsString("AIObject_Special_Buffid", AIData.ID);
		// Entries are "case;value;type;buffId" or "case;value;type;probability;buffId". For
		// example, "1;30;2;50;2001" checks HP below 30 and, when it holds, rolls 50 for buff 2001.
		if(SpecialBuffID != string.Empty && SpecialBuffID != "0") {
			string[] aSpecialBuffID = SpecialBuffID.Split(new char[]{'|'});;
			for(int i = 0; i < aSpecialBuffID.Length; i++) {
				string[] _BuffData = aSpecialBuffID[i].Split(new char[]{';'});
				if(SpecialCondition(_BuffData[0], Convert.ToInt32(_BuffData[1]), _BuffData[2], _HPpercent))
				{
					int buffid, probability;
					if(_BuffData.Length < 5) {
						buffid = Convert.ToInt32(_BuffData[3]);
						probability = 100;
					} else {
						probability = Convert.ToInt32(_BuffData[3]);
						buffid = Convert.ToInt32(_BuffData[4]);
					}
					if(!BuffTable.HasKey(buffid)) {
						Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "Error 沒有該BuffID : " + buffid + "  請檢查謝謝 , 特效球ID : " + AIData.ID );
						yield break;
					}
			
					int Rand = UnityEngine.Random.Range(1, 100);			
					if(Rand < probability) {
						_BuffList.Add(Convert.ToInt32(buffid));
					}
				}
			}
		}
		
		
		//attribute
		float LiftTime = AIObjectTable.ReadField_AsFloat( "AIObject_Life_Time", AIData.ID );

		//處理追中物件的部分
		string AIObject_Track = AIObjectTable.ReadField_AsString( "AIObject_Track", AIData.ID );
		bool isTrack = true;
		GameObject track_Obj = null;
		// "0" disables tracking. Any other value is a GetSkillEnemy choice type, with the AI's
		// afterEnemy as fallback when that finds nothing.
		if(AIObject_Track == "0") {		//不追蹤
			 isTrack = false;
			
		} else {							//追蹤
			 track_Obj = GetSkillEnemy(AIObject_Track);
			//找不到敵對物件
			if(track_Obj == null)
			{
				if(gameObject.tag == "Player") {
					track_Obj =  avatarAI.afterEnemy ;
				}else{
					track_Obj =  npcAI.afterEnemy ;
				}
			}

			// With no target, or a dead target that is not an AIObject, tracking is dropped and
			// the object's life shrinks to 0.5 seconds.
			if(track_Obj == null || (track_Obj.tag != "AIObject" && track_Obj.GetComponent<EntityCommAttr>().HP <= 0)) {
				isTrack = false;
				LiftTime = 0.5f;
			}
		}
		
		// Read as an int, so a fractional delay in the table cannot be expressed here.
		int startTime = AIObjectTable.ReadField_AsInt( "AIObject_StartTime", AIData.ID );
		
		//施法物件的開始
		
		int skillType = AIObjectTable.ReadField_AsInt("AIObject_Type", AIData.ID);
		
		//震動
		int isShock = AIObjectTable.ReadField_AsInt("AIObject_Shock", AIData.ID);
		// Camera shake lasts the object's (possibly shortened) life time.
		if(isShock == 1) SuperManModule.instance.ShockCamer(LiftTime, 1);
		
		//解除負面BUFF
		int clearDeBuff= AIObjectTable.ReadField_AsInt("AIObject_Clear_Debuff", AIData.ID);
		
		// Career multipliers come from GetCareerBonus; 0 in the table means a multiplier of 1.
		int Career_ATKBonus = GetCareerBonus(AIObjectTable.ReadField_AsInt("AIObject_Damage_Add01", AIData.ID));
		int Career_HealBonus = GetCareerBonus(AIObjectTable.ReadField_AsInt("AIObject_Heal_Add01", AIData.ID));
		
		
		// Spawns `number` copies 0.2 seconds apart, all sharing the buff list, direction and
		// bonuses computed above.
		for(int i = 0; i < AIData.number; i++)
		{
			//施放技能法術物件_聲音以及效果
			TempoControl.m_instance.PlayAudio(AudioName);
			// 加入技能球 Prefab
			GameObject AIObject = SkillMgr.instance.GetParticle(AIname, true);
			// A missing prefab instance aborts this copy and every copy after it.
			if(AIObject == null) {
				Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "該特效下載失敗 技能球ID: " +AIData.ID);
				yield break;
			}
			
			AIObject.transform.localScale = zoom * new Vector3(1,1,1);
			AIObject.transform.position = AIData.positon;
			AIObject.layer = Layer;
			
			// Every prefab must carry a Battle component; the caster becomes its master.
			Battle BattleScript = ((Battle)(AIObject.GetComponent(typeof(Battle)))); 	//取得法術物件Script			
			BattleScript.SetMaster(gameObject);
			if(IsPKPlayer())
				BattleScript.SetCurveBonusMultifierAniX();
			else
				BattleScript.SetCurveBonusMultifierOri();
			
			BattleScript.SetForward(SkillObjFoward);
			BattleScript.MasterID = CommAttrObj.id;		//取得 魔寵或是NPC的 id
			BattleScript.BuffCanResist = AIObjectTable.ReadField_AsInt("AIObject_Buff_Def", AIData.ID);
			BattleScript.SetClearDebuff(clearDeBuff);
			
			//AI類型的判斷			
			int AI_Atk = AIObjectTable.ReadField_AsInt("AIObject_Atk", AIData.ID);
			// A PK-style NPC's attack type 2 is demoted to 1; every other value passes through
			// unchanged.
			if( IsPKPlayer() && 2 == AI_Atk )
				BattleScript.AtkType = 1 ;
			else
				BattleScript.AtkType = AI_Atk ;
			BattleScript.AIObjectHP = AIObjectTable.ReadField_AsInt("AIObject_HP", AIData.ID);
			BattleScript.AIObjectDEF = AIObjectTable.ReadField_AsInt("AIObject_Def", AIData.ID);

			//碰撞類別
			if(collisionLv == 0 || collisionLv == 4) {
				// Collision levels 0 and 4 (layer 0) make a hitting trigger; other levels get a
				// solid collider and skip this setup. AIObject_Hit_Number is "count;seconds".
				string AIObject_Hit_Number = AIObjectTable.ReadField_AsString( "AIObject_Hit_Number", AIData.ID );
				if(AIObject_Hit_Number != string.Empty) {
					string[] Hit_Number = AIObject_Hit_Number.Split(new char[]{';'});
					BattleScript.SetTargetHitNumb(Convert.ToInt16(Hit_Number[0]));
					BattleScript.SetTargetHitSecond(Convert.ToSingle(Hit_Number[1]));
				}
				BattleScript.SetEnemyType(collisionLv);

				// Adds a WindWall if the prefab lacks one and always pushes along (-300,0,0).
				if(AIObjectTable.ReadField_AsInt("AIObject_Wind", AIData.ID) == 1) {
					if(AIObject.GetComponent<WindWall>() == null) {
						AIObject.AddComponent<WindWall>();
					}
					AIObject.GetComponent<WindWall>().forceDirection = new Vector3(-300, 0,0);
				}
					

				// Trigger mode needs a collider; without one the copy is destroyed and the
				// remaining copies are abandoned.
				if(AIObject.collider != null)
					AIObject.collider.isTrigger = true;
				else
				{
					Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "SkillID = " + AIData.ID + ", 該技能碰撞體錯誤 如果你要空包彈 請不要填0或4類別 Error~!!") ;
					Object.Destroy(AIObject);
					yield break;
				}
				
				//延遲爆炸
				if(startTime != 0) {
					// A delayed effect must start before the object dies. With life 3 and start 3
					// the copy is destroyed and the rest abandoned.
					if(startTime >= LiftTime) {
						Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "為什麼我只活"+ LiftTime +"秒,但是我卻在"+startTime+"秒之後才發生效果 你說ㄚ 技能球ID: " +AIData.ID);
						Object.Destroy(AIObject);
						yield break;
					}
					// A delayed object goes through TimeBomb; otherwise TriggerBattle runs with
					// the table's run time and run count.
					StartCoroutine(BattleScript.TimeBomb(startTime));
				} else {
					//表演時間和次數
					float RunTime = AIObjectTable.ReadField_AsFloat( "AIObject_Run_Time", AIData.ID );
					BattleScript.SetCastNumber(AIObjectTable.ReadField_AsInt( "AIObject_Run_Number", AIData.ID));
					// Run time must also be below life time, or the copy is destroyed and the
					// remaining copies abandoned.
					if(RunTime >= LiftTime) {
						Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "為什麼我只活"+ LiftTime +"秒,但是我卻在"+RunTime+"秒之後才發生效果 你說ㄚ 技能球ID: " +AIData.ID);
						Object.Destroy(AIObject);
						yield break;
					}
					StartCoroutine(BattleScript.TriggerBattle(RunTime));
				}
			} else {
				if(AIObject.collider != null)
					AIObject.collider.isTrigger = false;
			}
			
			//回擊聲音與回擊特效
			BattleScript.hitSound = AIObjectTable.ReadField_AsString("AIObject_Hit_Sound", AIData.ID);
			BattleScript.hitEffect = AIObjectTable.ReadField_AsString("AIObject_Hit_Effect", AIData.ID);
			
			//生存時間
			BattleScript.SetLifeTime(LiftTime);
					
			//將所有BUFF歸類
			BattleScript.SetBuffList(_BuffList);
			BattleScript.SetIsSuper(AIData.isSuper);
			BattleScript.SetAttackNumb( AIObjectTable.ReadField_AsInt("AIObject_Continuous_Atk", AIData.ID) );
			BattleScript.SkillType = skillType;
		
			//判斷傷害型的物件
			if(skillType == 0 || skillType == 7)
			{
				// Damage setup for types 0 and 7. AIObject_Damage04 is "case;value;type;amount";
				// an amount with '%' joins the percent bonus, otherwise it is added flat to ATK.
				string specialBouns = AIObjectTable.ReadField_AsString("AIObject_Damage04", AIData.ID);
				int specialATK = 0;
				int specialATK_Percent = 0;
				if(specialBouns != string.Empty && specialBouns != "0") {
					string[] _specialSkillData = specialBouns.Split(new char[]{';'});
					if(SpecialCondition(_specialSkillData[0], Convert.ToInt32(_specialSkillData[1]), _specialSkillData[2], _HPpercent)) {
						 if(_specialSkillData[3].IndexOf("%") != -1) {
							specialATK_Percent = Convert.ToInt16(_specialSkillData[3].Split(new char[]{'%'})[0]);;
						} else {
							specialATK = Convert.ToInt32(_specialSkillData[3]);
						}
					}
				}
				BattleScript.SetAttack(CommAttrObj.ATK + specialATK);	//怪跟魔寵的攻擊直
				BattleScript.SetCrit(CommAttrObj.Crit);		//爆擊率
				
				// AIObject_Damage01 is "reduceDEF;bonus", and both fields must parse as Int16.
				string[] skill_bonus1 = AIObjectTable.ReadField_AsString("AIObject_Damage01", AIData.ID).Split(new char[]{';'});
				
				int reduceDEF = Convert.ToInt16(skill_bonus1[0]);
				float EnergyBonus = 0;
				//技能球需讀取Energy加成
				int energyBonus = AIObjectTable.ReadField_AsInt("AIObject_Energy_Damage", AIData.ID);
				// The energy bonus applies only to a non-super Player cast: energy × field / 90.
				// Energy 45 with a field of 20 gives 10.
				if(energyBonus != 0 && AIData.isSuper == 0 && gameObject.tag == "Player" ) {
					EnergyBonus = SuperManModule.instance.GetSuperEnergy() * energyBonus / 90f;
				}
				
				int SuperBonus = 0;
				// Super bonus is isSuper plus EquipSuperBonus, and 0 when the cast is not super.
				if(AIData.isSuper != 0) SuperBonus = AIData.isSuper + EquipSuperBonus;
				
				// Example: bonus field 10, career count 3, energy bonus 10 and no percent or super
				// gives 10×3+10 = 40.
				int bonusATK = Convert.ToInt16(skill_bonus1[1]) * Career_ATKBonus + (int)EnergyBonus + specialATK_Percent + SuperBonus;
				int addATK = AIObjectTable.ReadField_AsInt("AIObject_Damage02", AIData.ID);
				int percentageATK = AIObjectTable.ReadField_AsInt("AIObject_Damage03", AIData.ID);
				
				BattleScript.SetVampire(AIObjectTable.ReadField_AsInt("AIObject_Damage_Heal", AIData.ID));
				BattleScript.SetATKBonus(bonusATK);
				BattleScript.SetReduceDEF(reduceDEF);
				BattleScript.SetAddATK(addATK);
				BattleScript.SetPercentageATK(percentageATK);
				
				float weaken = AIObjectTable.ReadField_AsFloat("AIObject_Damage_Weaken", AIData.ID);
				// A weaken of 0 in the table means no weakening, stored as 1.
				if(weaken == 0) weaken = 1;
				BattleScript.SetAttackWeaken(weaken);
				
			}
			//以下為回復型的物件
			else if(skillType == 2 || skillType == 3)
			{
				// Heal setup for types 2 and 3, with the same conditional format as Damage04, read
				// from AIObject_Heal03.
				string specialHealBouns = AIObjectTable.ReadField_AsString("AIObject_Heal03", AIData.ID);
				int specialHeal = 0;
				int specialHeal_Percent = 0;
				if(specialHealBouns != string.Empty && specialHealBouns != "0") {
					string[] _specialSkillData_H = specialHealBouns.Split(new char[]{';'});
					
					if(SpecialCondition(_specialSkillData_H[0], Convert.ToInt32(_specialSkillData_H[1]), _specialSkillData_H[2], _HPpercent)) {
						 if(_specialSkillData_H[3].IndexOf("%") != -1) {
							specialHeal_Percent = Convert.ToInt16(_specialSkillData_H[3].Split(new char[]{'%'})[0]);;
						} else {
							specialHeal = Convert.ToInt32(_specialSkillData_H[3]);
						}
						
					}
				}
				
				// Heal base comes from PlayerAvatarObj for a Player caster, or from the caster's
				// own attributes, plus any flat special heal.
				if(gameObject.tag == "Player") {
					BattleScript.SetHeal(PlayerAvatarObj.instance.Heal + specialHeal);		//魔寵的回復力
				}else{
					BattleScript.SetHeal(CommAttrObj.Heal + specialHeal);	//怪的攻擊直
				}
				float EnergyBonus = 0;
				//技能球需讀取Energy加成
				int energyBonus = AIObjectTable.ReadField_AsInt("AIObject_Energy_Heal", AIData.ID);
				if(energyBonus != 0 && AIData.isSuper == 0 && gameObject.tag == "Player" ) {
					EnergyBonus = SuperManModule.instance.GetSuperEnergy() * energyBonus / 90f;
				}
				
				// isSuper/20 is integer division, so isSuper 50 adds 2 and anything below 20 adds
				// 0.
				int healBonus = AIObjectTable.ReadField_AsInt("AIObject_Heal01", AIData.ID) * Career_HealBonus +(int)EnergyBonus + AIData.isSuper/20 + specialHeal_Percent;
				int addHeal = AIObjectTable.ReadField_AsInt("AIObject_Heal02", AIData.ID);
				int PerHeal = AIObjectTable.ReadField_AsInt("AIObject_Heal04", AIData.ID );
				
				BattleScript.SetHealBonus(healBonus);
				BattleScript.SetAddHeal(addHeal);
				BattleScript.SetPerHeal(PerHeal);		//百分比回破
			}
			
			//電擊使自己不可動
			if(skillType == 7) {
				// Life time is re-read as an int for the lightning timer, so 2.5 seconds freezes
				// the caster for 2. The caster's actions stop now, and the object never tracks.
				StartLightning(AIObjectTable.ReadField_AsInt( "AIObject_Life_Time", AIData.ID ));
				//奇檔 先停動作 這也不
				ActionMatcherObj.stopAction();
				isTrack = false;
			}
			
			// A tracking copy gets a TracingObject, added if missing, then aimed at track_Obj and
			// started with its target set. A non-tracking copy loses any existing TracingObject,
			// has its rigidbody made non-kinematic and is pushed by AIObject_Move.
			TracingObject Tranobj = AIObject.GetComponent<TracingObject>();
			if(isTrack) {
				if(Tranobj == null)
					AIObject.AddComponent("TracingObject");
				
				TracingObject Tracing = AIObject.GetComponent<TracingObject>();
				Tracing.target = track_Obj.transform;
				Tracing.startVelocity = 10f;
				Tracing.acceleration = 5f;
				Tracing.Start();
				
			} else {
				if(Tranobj != null) {
					Object.Destroy(Tranobj);
					// Assumes any prefab that carries a TracingObject also has a rigidbody.
					AIObject.rigidbody.isKinematic = false;
				}
				//施點推力
				BattleScript.SetAddForce(AIObjectTable.ReadField_AsString("AIObject_Move", AIData.ID));
				
			}
			

			//特殊技能球創建技能球
			string NextSkillID_Data = AIObjectTable.ReadField_AsString("AIObject_Build_AIObject", AIData.ID) ;
			// AIObject_Build_AIObject must be exactly "skillId;count;wait" to chain. Every spawned
			// copy starts its own NextSkill, so number 3 with count 2 recasts the skill six times.
			string[] NextSkillID_Data1 = NextSkillID_Data.Split(new char[]{';'});
			if(NextSkillID_Data1.Length == 3) {
				int NextSkillID = int.Parse(NextSkillID_Data1[0]);		//施放技能ID
				int NextSkillID_Numb = int.Parse(NextSkillID_Data1[1]);	//施放技能數量
				float NextSkillID_Wait = float.Parse(NextSkillID_Data1[2]);	//施放技能等待時間
				StartCoroutine(NextSkill(NextSkillID, NextSkillID_Numb, NextSkillID_Wait, AIData.isSuper));
			}

			//等兩手以上
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	/// <summary>
	/// Recasts a whole skill Numb times, WaitTime apart, through CastSkillObject. This skips
	/// CheckEvent's dizzy check, bubble and ready sound, and casts overlap because each one runs as
	/// its own coroutine.
	/// </summary>
	IEnumerator NextSkill(int NextSkillID, int Numb, float WaitTime, int isSuper)
	{
		for(int i = 0; i < Numb; i++)
		{			
			StartCoroutine(CastSkillObject( NextSkillID, isSuper )); 
			yield return new WaitForSeconds( WaitTime );
		}
	}
	
	/// <summary>
	/// 施展閃電
	/// </summary>
	void StartLightning( int time )
	{
		// Started by name with the time in whole seconds.
		StartCoroutine( "LightningOver", time ) ;
	}
	
	
	/// <summary>
	/// 閃電該結束
	/// </summary>
	/// <returns>
	/// The over.
	/// </returns>
	/// <param name='time'>
	/// Time.
	/// </param>
	IEnumerator LightningOver( int time )
	{
		// Holds the caster frozen for the full time, then raises the return flag and restarts
		// actions unless the caster is dizzy.
		yield return new WaitForSeconds( (float)time ) ;
		
		lightning_Back_Flag = true ;
		
		//吃BUFF後不給我恢復動作?!?!?!
		if(!GetComponent<EntityCommAttr>().IsDizzily) ActionMatcherObj.startAction() ;
		
		// Clears every listed action-state flag so the caster does not resume in a cast or battle
		// pose.
		ActionMatcherObj.SetActionMatcherState( "IsBattle", false ) ;
		ActionMatcherObj.SetActionMatcherState( "IsCast", false ) ;
		ActionMatcherObj.SetActionMatcherState( "IsRange", false ) ;
		ActionMatcherObj.SetActionMatcherState( "IsSpecial", false ) ;
		ActionMatcherObj.SetActionMatcherState( "FailedTempo", false ) ;
		ActionMatcherObj.SetActionMatcherState( "GoodTempo", false ) ;
		ActionMatcherObj.SetActionMatcherState( "FinishTempo", false ) ;
		ActionMatcherObj.SetActionMatcherState( "IsDefense", false ) ;
		ActionMatcherObj.SetActionMatcherState( "IsJump", false ) ;
		
		// Started by name with no argument.
		StartCoroutine( "Stop_lightning" ) ;
	}
	
	/// <summary>
	/// After 0.1 seconds it lowers the return flag, drops the lightning reference and restarts
	/// actions again unless the caster is dizzy.
	/// </summary>
	IEnumerator Stop_lightning( float time = 0.5f )
	{
		yield return new WaitForSeconds( 0.1f ) ;
		
		lightning_Back_Flag = false ;
		
		lightningObj = null ;
		//吃BUFF後不給我恢復動作?!?!?!
		if(!GetComponent<EntityCommAttr>().IsDizzily) ActionMatcherObj.startAction() ;
	}
	
	void CastCloseAttack()
    {
    }
	
	void CastRangeFire( GameObject obj )
	{
	}
	
	/// <summary>
	/// Datas the AIOBject position.
	/// </summary>
	/// <param name='SkillID'>
	/// 技能編號
	/// </param>
	public List<AIObjectData> GetSkillPosition(int SkillID, bool isTest = false )
	{
		// Builds one record per '|' entry of Skill_AIObject, shaped "id;count;posType;…" with an
		// optional ":wait". It creates the Skill table itself if needed, so it works before
		// SkillCommandStart. With isTest every position stays zero.
		List<AIObjectData> skillDataList = new List<AIObjectData>();               //List
		if(skillTable == null) skillTable = new StaticTable("Skill");
		string Skill_AIObject = skillTable.ReadField_AsString( "Skill_AIObject", SkillID);
		
		string[] aSkill_AIObject = Skill_AIObject.Split(new char[]{'|'});
		foreach(string iSkill_AIObject in aSkill_AIObject) {
		
			AIObjectData aSkillData = new AIObjectData();
			
			//時間
			string[] aWaitTime = iSkill_AIObject.Split(new char[]{':'});
			if(aWaitTime.Length > 1) aSkillData.waitTime = Convert.ToSingle(aWaitTime[1]);
			else aSkillData.waitTime = 0.2f;
			
			
			string[] aSkillPos = aWaitTime[0].Split(new char[]{';'});
			
			//資料
			int AIObjectID = System.Convert.ToInt32( aSkillPos[0] );
			// Id and count must parse as integers, whatever the position type.
			int AIObjectNum = System.Convert.ToInt32( aSkillPos[1] );
			string AIObjectPosType = aSkillPos[2];
			
			Vector3 position = new Vector3(0,0,0);
			
			//不是測試
			if(isTest == false)
			{
				switch(AIObjectPosType)
				{
					// Type 1: caster position plus forward × f plus up. A caster at (2,0,0) facing
					// +X with "…;1;3;1" gives (5,1,0).
					case "1" : //自己
						float AIObject_ForwordValue = Convert.ToSingle(aSkillPos[3]);
						float AIObject_UpworkValue = Convert.ToSingle(aSkillPos[4]);
						position = gameObject.transform.position + (gameObject.transform.forward * AIObject_ForwordValue) + new Vector3(0,AIObject_UpworkValue,0);
					break;
					// Type 2 names a mount point; an unfound point logs and leaves the record at
					// zero, but it is still added.
					case "2" : //HP
						string AIObject_HP_Value  = (aSkillPos[3]);
						if(hpMap[AIObject_HP_Value] == null) {
							Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "Error 取得技能放置HP點: " + AIObject_HP_Value + " 該角色沒有這個點 角色名子:" + gameObject.name + " 技能ID: " + SkillID );
						} else {
							position = hpMap[AIObject_HP_Value].position;
						}
					break;
					case "3" : //目標	
						// Type 3 needs six fields; a short entry is skipped entirely and produces
						// no record.
						if(aSkillPos.Length < 6) {
							Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "技能ID:" + SkillID +"取得技能位置填錯了 快改 拜託!");
							continue;
						}
						
						//目標的類別
						String AIObject_Track = aSkillPos[3]; 
						
						float AIObject_ForwordValue1 = Convert.ToSingle(aSkillPos[4]);
						float AIObject_UpworkValue1 = Convert.ToSingle(aSkillPos[5]);
						
						GameObject pTransObj = GetSkillEnemy(AIObject_Track);

						if(pTransObj != null) 
						{
							Vector3 TargetPos = pTransObj.transform.position ;
							if( pTransObj.tag != "AIObject" )
							{
								// A non-AIObject target is aimed at its own HP_chest when present,
								// which reads that target's SkillCommend.
								Transform NextHP_Chest = pTransObj.GetComponent<SkillCommend>().hpMap["HP_chest"] ;
								if( null != NextHP_Chest )
									TargetPos = NextHP_Chest.position ;
							}

							// Only the target's x is kept. A chest at x=10, caster forward +X, f=2
							// and up=1 gives (8,1,0), stepping back toward the caster.
							position = new Vector3(TargetPos.x, 0f, 0f) - (gameObject.transform.forward * AIObject_ForwordValue1) + new Vector3(0,AIObject_UpworkValue1,0);
						} else {
							// With no target the point sits at the caster's x, with y and z
							// zeroed, plus forward × (f+1) plus up.
							position = new Vector3(gameObject.transform.position.x, 0f, 0f) + (gameObject.transform.forward* (AIObject_ForwordValue1+1)) + new Vector3(0,AIObject_UpworkValue1,0);
						}
					break;
					// Type 4 is an absolute stage point (x, y, 0).
					case "4" : //表演舞台上某一個位置
						float AIObject_X = Convert.ToSingle(aSkillPos[3]);
						float AIObject_Y = Convert.ToSingle(aSkillPos[4]);
						
						position = new Vector3(AIObject_X, AIObject_Y, 0);
					
					break;
					// An unknown position type logs but still adds the record at zero.
					default:
						Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "Get Skill Position Null AIObjectID = " + AIObjectID );
					break;
				}
			}
			
			aSkillData.ID = AIObjectID;
			aSkillData.number = AIObjectNum;
			aSkillData.positon = position;
			skillDataList.Add(aSkillData);
		}

		return skillDataList;
	}

	/// <summary>
	/// Gets the type of the skill enemy. 技能追蹤TargetChoiceList:
	/// </summary>
	/// <returns>
	/// The skill enemy.
	/// </returns>
	public GameObject GetSkillEnemy(string choiceType)
	{
		// The tag picks which AI's enemy list to search; an empty list returns null for every
		// choice type.
		GameObject SkillEnemy = null;
		List<GameObject> TargetList;

		if(gameObject.tag == "Player")
		{
			TargetList = avatarAI.GetEnemyList();
		}else{
			TargetList = npcAI.GetEnemyList();
		}
		
		if(TargetList.Count == 0)
			return SkillEnemy;

		int Distance = 0;
		int HP_value = 0;
		switch(choiceType)
		{
			case "Near":
				GameObject NearEnemy = null;
				int MinDistance = 0;
				foreach( var p in TargetList )
				{
					if(p.tag != "AIObject" && p.GetComponent<EntityCommAttr>().HP <= 0)
						continue;
					
					// Only x distance counts, truncated to an int before the absolute value, so
					// -3.7 becomes 3. On ties the earlier enemy wins, and dead non-AIObject
					// targets are skipped.
					Distance = Math.Abs((int)(gameObject.transform.position.x - p.transform.position.x));
					if(NearEnemy == null || Distance < MinDistance){
						NearEnemy = p;
						MinDistance = Distance;
					}
				}
				SkillEnemy = NearEnemy;
			break;
			case "Far":
				GameObject FarEnemy = null;
				int MaxDistance = 0;
				foreach( var p in TargetList )
				{
					if(p.tag != "AIObject" && p.GetComponent<EntityCommAttr>().HP <= 0)
						continue;
					
					Distance = Math.Abs((int)(gameObject.transform.position.x - p.transform.position.x));
					if(FarEnemy == null || Distance > MaxDistance){
						FarEnemy = p;
						MaxDistance = Distance;
					}
				}
				SkillEnemy = FarEnemy;
			break;
			// AIObjects are ranked by their Battle AIObjectHP and others by attribute HP; HP of 0
			// or less is skipped. A list of only dead targets yields null.
			case "HpLeast":
				GameObject LeastEnemy = null;
				int LeastHP = 0;
				foreach( var p in TargetList )
				{
					if(p.tag == "AIObject") HP_value = p.GetComponent<Battle>().AIObjectHP;
					else HP_value = p.GetComponent<EntityCommAttr>().HP;
					
					if(HP_value <= 0) continue;
					if(LeastEnemy == null || HP_value < LeastHP){
						LeastEnemy = p;
						LeastHP = HP_value;
					}
				}
				SkillEnemy = LeastEnemy;
			break;
			case "HpMost":
				GameObject MostEnemy = null;
				int MostHP = 0;
				foreach( var p in TargetList )
				{
					if(p.tag == "AIObject") HP_value = p.GetComponent<Battle>().AIObjectHP;
					else HP_value = p.GetComponent<EntityCommAttr>().HP;
					if(HP_value <= 0) continue;
					if(MostEnemy == null || HP_value > MostHP){
						MostEnemy = p;
						MostHP = HP_value;
					}
				}
				SkillEnemy = MostEnemy;
			break;
			// Picks uniformly from the whole list with no HP check, so a dead target can be
			// chosen.
			case "Random":
				int TargetSize = TargetList.Count;
				if(TargetSize != 0) {
				int num = UnityEngine.Random.Range(0, TargetSize);
					SkillEnemy = TargetList[num];
				}
				
			break;
			// An unknown choice type logs and returns null.
			default:
				Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "GetSkillEnemy FindKey is Error Key:" + choiceType ) ;
			break;		
		}
		return SkillEnemy;
	}
	
	/// <summary>
	/// Maps collision levels 0 and 4 to layer 0, 1 to 10, 2 to 11 and 3 to 12; any other level logs
	/// and keeps the caster's own layer.
	/// </summary>
	private int GetLayer(int lv)
	{
		int layer = gameObject.layer;//default Self
		switch(lv)
		{
			case 0:
				layer = 0;
			break;
			case 1:
				layer = 10;
			break;
			case 2:
				layer = 11;
			break;
			case 3:
				layer = 12;
			break;
			case 4:
				layer = 0;
			break;
			default:
				Singleton<DebugLogger>.instance().WriteLog("Skill", LogPriority.CRITICAL, "GetLayer is Error Layer lv" + lv ) ;
			break;
		}
		return layer;
	}
	
	/// <summary> 特殊技能球條件 功能啟用
	/// 啟動條件, X, 生命1、2、3(大於、小於、等於)
	/// </summary>
	/// <returns>
	/// The condition.
	/// </returns>
	/// <param name='Case'>
	/// Case.
	/// </param>
	/// <param name='ConditionValue'>
	/// Condition value.
	/// </param>
	/// <param name='Type'>
	/// Type.
	/// </param>
	/// <param name='BloodValue'>
	/// Blood value.
	/// </param>
	private bool SpecialCondition(string Case, int ConditionValue, string Type, int BloodValue)
	{
		// Only case "1", an HP-percent test, is recognised; every other case returns false.
		bool isBuild = false;
		switch(Case)
		{
			case "1":
				isBuild = BloodCondition(ConditionValue, Type, BloodValue);
			break;
		}
			
		return isBuild;
	}
	
	/// <summary>
	/// 生命值的啟動條件
	/// </summary>
	/// <returns>
	/// The condition.
	/// </returns>
	/// <param name='ConditionValue'>
	/// Condition value.
	/// </param>
	/// <param name='Type'>
	/// Type.
	/// </param>
	/// <param name='BloodValue'>
	/// Blood value.
	/// </param>
	private bool BloodCondition(int ConditionValue, string Type, int BloodValue)
	{
		
		bool isBuild = false;
		// Type "1" means greater than, "2" less than and "3" equal, all strict. HP 30 against 30
		// with type "2" fails, and an unknown type fails.
		switch(Type)
		{
			case "1":
				if(BloodValue > ConditionValue) {
					isBuild = true;
				}
			break;
			
			case "2":
				if(BloodValue < ConditionValue) {
					isBuild = true;
				}
			break;
			
			case "3":
				if(BloodValue == ConditionValue) {
					isBuild = true;
				}
			break;
		}
		return isBuild;
	}
		
	/// <summary>
	/// 因為攻擊力不一樣 職業相同
	/// </summary>
	/// <returns>
	/// The career bonus.
	/// </returns>
	/// <param name='Type'>
	/// Type.
	/// </param>
	private int GetCareerBonus(int Type)
	{
		// Type 0 or an unknown type gives 1. Types 1 to 4 count careers and 5 to 8 count races on
		// PlayerAvatarObj, even for an NPC caster. A count of 0 makes the multiplier 0 and wipes
		// the table bonus it scales.
		int Bonus = 1;
		switch(Type)
		{
			case 0: Bonus = 1; break;
			case 1: Bonus = PlayerAvatarObj.instance.getCareerCount(EntityCareer.Warrior); break;
			case 2: Bonus = PlayerAvatarObj.instance.getCareerCount(EntityCareer.Magic); break;
			case 3: Bonus = PlayerAvatarObj.instance.getCareerCount(EntityCareer.Arrow); break;
			case 4: Bonus = PlayerAvatarObj.instance.getCareerCount(EntityCareer.Minister); break;
			case 5: Bonus = PlayerAvatarObj.instance.getRaceCount(EntityRace.Monster); break;
			case 6: Bonus = PlayerAvatarObj.instance.getRaceCount(EntityRace.Ghost); break;
			case 7: Bonus = PlayerAvatarObj.instance.getRaceCount(EntityRace.Goblin); break;
			case 8: Bonus = PlayerAvatarObj.instance.getRaceCount(EntityRace.God); break;
		}
		return Bonus;
	}
}
