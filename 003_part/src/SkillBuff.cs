/*
 * Tracks the timed buffs and debuffs on one entity and keeps the entity's attribute totals, stun,
 * invincibility, mass, resistance and model-scale state in step with them. AddBuff checks who may
 * receive the buff and which resistances block it. It then refreshes a matching entry or adds a
 * new one, raises the related counters, rebuilds the attribute totals through SkillBuff_Apply and
 * queues a timer entry. A single Buff_Tick coroutine serves the earliest entry of the sorted
 * BuffTimeList, applies periodic HP changes, then removes or reschedules that entry. RemoveBuffUID
 * undoes each counter AddBuff raised and rebuilds the totals, and the SP/KB/DA start and end
 * events pair a special particle with the UID of the buff behind it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SkillBuff : MonoBehaviour
{
     /// <summary>
     /// One active buff instance; RemainTime is an absolute expiry moment in Time.time seconds, not
     /// a remaining duration. IsTemple is not assigned in this class, so it keeps false and every
     /// new buff gets a timer entry.
     /// </summary>
     private class BuffData
	{
		public int BuffID;
		public bool IsTemple;
		public float RemainTime;
		public float IntervalTime;
		public int BuffUID;
		public int EntityID;
		public int ATK;
		public int Heal;
		public ParticleSystem ParticleObj;
	}
	
	/// <summary>
	/// Schedule entry for one buff; TickTime is the absolute time of its next tick, and BuffTimerID
	/// is the stamp Buff_Tick compares with _BuffTimerID before acting.
	/// </summary>
	private class BuffTimeData
	{
		public int BuffID;
		public float TickTime;
		public int BuffTimerID;
		public int BuffUID;
	}
	
    private EntityCommAttr CommAttrObj;
	private StaticTable BuffTable;
	
	private List< BuffData > BuffList = new List< BuffData >();
	private List< BuffTimeData > BuffTimeList = new List< BuffTimeData >();
	private List< ParticleSystem > StopParticleList = new List< ParticleSystem >();
	
	/// <summary>
	/// UIDs of the buffs behind the SP, KB and DA effects, captured by the start events and passed
	/// to RemoveBuffUID by the Remove*Buff methods.
	/// </summary>
	private int spBuffUID;
	private int kbBuffUID;
	private int daBuffUID;
	
	private int spBuffID;
	private int kbBuffID;
	private int daBuffID;
	
	/// <summary>
	/// True from a start event until the matching Remove*Buff call; while set, repeated start
	/// events are ignored and particle callbacks may fill the effect slot.
	/// </summary>
	private bool isSPing;
	private bool isKBing;
	private bool isDAing;
	
	/// <summary>
	/// Number of stacked stun buffs; IsDizzily is cleared only when this drops to zero.
	/// </summary>
	private int DizzyNum = 0;
	
	/// <summary>
	/// Resistance counters raised and lowered by CalcAntiAttrCount; while above zero they block
	/// stun types 1 to 3, skip positive HP over-time entries (Poison) or skip negative attribute
	/// values (Weaken).
	/// </summary>
	private int Def_Freeze=0;
	private int Def_Dizzy=0;
	private int Def_Rock=0;
	private int Def_Poison=0;
	private int Def_Weaken=0;
	
	/// <summary>
	/// Mirrors BuffList.Count after each add and remove.
	/// </summary>
	[NonSerialized]
	public int BuffCount = 0;
	
	private ParticleSystem SPParticleObj = null;
	private ParticleSystem KBParticleObj = null;
	private ParticleSystem DAParticleObj = null;
	
	/// <summary>
	/// Target scale that Update eases the transform toward.
	/// </summary>
	private Vector3 ModelScale = new Vector3(1.0f, 1.0f, 1.0f);
	
	/// <summary>
	/// InitScaleValue is the x scale read in Start and restored when the last scaling buff ends;
	/// ModelScaleValue stays non-zero only while an ease is in progress.
	/// </summary>
	private float InitScaleValue;
	private float ModelScaleValue;
	
	/// <summary>
	/// Starts at -1 so the first popup waits 0 s; each overlapping popup waits one second longer,
	/// and BuffTxtDestroy gives the slot back.
	/// </summary>
	private int showBuffConst = -1;
	
	private int _BuffTimerID;
	
	GameObject mapHp;
	
	/// <summary>
	/// Yields 0 to 1000 and wraps: 1000 becomes 1001, which exceeds 1000 and resets to 0.
	/// </summary>
	private int getBuffTimerID()
	{
		_BuffTimerID++;
		if( _BuffTimerID > 1000 )
		{
			_BuffTimerID = 0;
		}
		
		return _BuffTimerID;
	}
	
	private int _BuffUID;
	
	/// <summary>
	/// Increments without wrapping, so the first buff gets UID 1.
	/// </summary>
	private int getBuffUID()
	{
		_BuffUID++;
		return _BuffUID;
	}
	
	/// <summary>
	/// Number of active buffs whose Buff_Bigsmall is non-zero.
	/// </summary>
	private int BuffScaleRef = 0;
	
	bool isBoss = false;
	
	/// <summary>
	/// Accumulator that processTimeBuff fills during a single tick.
	/// </summary>
	private int TimeBuffValu;
	
	void Awake()
	{
		BuffTable = new StaticTable( "Buff" );
    }
	
	void Start ()
	{
		CommAttrObj = GetComponent<EntityCommAttr>();
		
		// Only an NPC whose type is Boss is marked; AddBuff uses the flag to drop stun buffs.
		if( gameObject.tag == "NPC" )
		{
			EntityNPC tNPC = gameObject.GetComponent<EntityNPC>();
			if( tNPC.Type == EntityNPC.NPCType.Boss ) isBoss = true;
		}
		InitScaleValue = gameObject.transform.localScale.x;
	}
    
	void Update ()
	{
		// Slerp with Time.deltaTime as the fraction closes part of the gap each frame and never
		// lands exactly, so easing stops once the remaining distance is under 0.02.
		if( ModelScaleValue != 0 )
		{
		
			gameObject.transform.localScale = Vector3.Slerp( gameObject.transform.localScale, ModelScale, Time.deltaTime );
		
			if( Vector3.Distance( gameObject.transform.localScale, ModelScale ) < 0.02f )
			{
				ModelScaleValue = 0;
			}
		}
	}

	/// <summary>
	/// A non-zero BuffTime overrides the table duration. An entry is identified by the pair BuffID
	/// and EntityID, so the same buff from two sources stacks as two entries.
	/// </summary>
	public void AddBuff( int BuffID, int EntityID, int ATK, int Heal, int BuffTime = 0 )
	{
		
		if( !EffectiveTarget( BuffID ) )
        {
			return;
		}
        
        BuffInfo buffinfo = EntityManager.getBuffInfo( BuffID );
        
		// Stun types 1, 2 and 3 are rejected while the Freeze, Dizzy or Rock counter is positive;
		// other non-zero values pass.
		if( buffinfo.Dizzily != 0 )
		{
			switch( buffinfo.Dizzily )
			{
			case 1:
				if( Def_Freeze > 0 ) return;
			break;
			
			case 2:
				if( Def_Dizzy > 0 ) return;
			break;
			
			case 3:
				if( Def_Rock > 0 ) return;
			break;
			
			default:
				break;
			}
		}
        
		// 相同的Buff進來的話，只更新時間
		int BuffTimeRef = buffinfo.ConinueTime;
		// Example: ConinueTime 5 with BuffTime 0 lasts 5 s; with BuffTime 8 it lasts 8 s.
		if( BuffTime != 0 ) BuffTimeRef = BuffTime;
		// A refresh moves only the expiry. ATK, Heal and the queued tick stay as they were, and
		// the next tick reads the new RemainTime when it reschedules.
		foreach( BuffData data in BuffList )
		{
			if( data.BuffID == BuffID && data.EntityID == EntityID )
			{
				data.RemainTime = Time.time + BuffTimeRef;
                
                if (buffinfo.Dizzily != 0 && gameObject.tag == "Player")
                    TreasureNPCMgr.instance.LoseComb();
				
				return;
			}
		}
		
		BuffData adddata = new BuffData();
		adddata.BuffID = BuffID;
		adddata.RemainTime = Time.time + BuffTimeRef;
		adddata.IntervalTime = buffinfo.IntervalTime;
		adddata.BuffUID = getBuffUID();
		adddata.EntityID = EntityID;
		adddata.ATK = ATK;
		adddata.Heal = Heal;
        
		//麻痺暈眩狀態
		if( buffinfo.Dizzily != 0 )
		{
			//nonono~~Boss你就不要給他眩暈了，乖~乖~
			if( isBoss ) return;
			
			// A boss returns just above before anything is stored, so its stun buff is dropped
			// entirely. The counter lets stacked stuns keep IsDizzily set until the last one ends.
			DizzyNum++;
			CommAttrObj.IsDizzily = true;
			
			if( gameObject.tag == "Player" )
				TreasureNPCMgr.instance.LoseComb();
		}
		
		// Lowered again in RemoveBuffUID with the same Protection value.
		CalcAntiAttrCount( buffinfo.Protection, true );
		
		//天賦被動改變模型比例尺
		float Buff_Bigsmall = 0;
		// BuffID 0 skips the table read, so it never scales the model.
		if( BuffID != 0 )
			Buff_Bigsmall = BuffTable.ReadField_AsFloat( "Buff_Bigsmall", BuffID );
		if( Buff_Bigsmall != 0 )
		{
			// The latest scaling buff sets the target; the original size returns only when the
			// reference count reaches zero.
			ModelScaleValue = Buff_Bigsmall;
			ModelScale = new Vector3( ModelScaleValue, ModelScaleValue, ModelScaleValue );
			
			BuffScaleRef++;
		}
		
		// Added before SkillBuff_Apply so the rebuilt totals include it.
		BuffList.Add( adddata );
		
		// Particles attach to the HP_chest entry from SkillCommend when present, otherwise to the
		// entity root; the result is cached for later buffs.
		if( mapHp == null )
		{
			if( GetComponent< SkillCommend >().hpMap[ "HP_chest" ] != null )
				mapHp = GetComponent< SkillCommend >().hpMap[ "HP_chest" ].gameObject;
			else
				mapHp = gameObject;
		}
		
		// A shared counter, so overlapping invincibility buffs keep the player invincible until
		// all are removed.
		if(buffinfo.Invincible == 1 && gameObject.tag == "Player")
        {
			PlayerAvatarObj.instance.Invincible++;
		}
        
        if(buffinfo.IsAddMass)
        {
            CommAttrObj.AddMassNumb++;
            CommAttrObj.IsAddMass = true;
        }

        StartCoroutine(ShowBuffTxt(BuffID));
        
		BuffCount = BuffList.Count;
		
		// Rebuilds every attribute total from the whole list instead of adding just this buff.
		SkillBuff_Apply( BuffID );
		
		gameObject.GetComponent< BuffIcon >().AddBuffIcon( adddata.BuffUID, BuffID );

        // The first tick comes after IntervalTime, or at expiry when the interval is 0. Example:
        // interval 2 with duration 10 ticks at +2 s; interval 0 gives one tick at +10 s.
        if (adddata.IsTemple == false)
        {
			BuffTimeData data = new BuffTimeData();
			data.BuffID = BuffID;
			data.BuffUID = adddata.BuffUID;
			
			int IntervalTime = buffinfo.IntervalTime;
			if( IntervalTime == 0 ) IntervalTime = BuffTimeRef;
			
			data.TickTime = IntervalTime + Time.time;
			
			BuffTimeList.Add( data );
			
			// The new entry is last and index 0 holds the earliest one from the previous sort.
			// Rescheduling is needed only if the new entry is due no later; a lone entry compares
			// with itself and always reschedules.
			if( data.TickTime <= BuffTimeList[ 0 ].TickTime )
			{
				registerTimer();
			}
        }
		
		// BuffID 0 has no effect particle.
		if( BuffID == 0 ) return;
		
		string Buff_Effect = BuffTable.ReadField_AsString( "Buff_Effect", BuffID );
        
		if( Buff_Effect != string.Empty )
		{
            // The first ';'-separated field names the particle, and the UID travels to
            // ParticleCallBack.
            ParticleEffectMgr.ShowAttachedParticle( Singleton< StringUtility >.instance().Split( Buff_Effect, ";" )[ 0 ], mapHp, 0, ParticleCallBack, new BuffCallBackData( BuffID, adddata.BuffUID ) );	
		}
	}
	
	/// <summary>
	/// Sorts by due time, stops the running Buff_Tick and starts one for the head with a fresh
	/// stamp. The coroutine is started by name so StopCoroutine by name can stop it. The wait never
	/// drops below 0.2 s: a head due in 0.05 s waits 0.2 s.
	/// </summary>
	void registerTimer()
	{
		BuffTimeList.Sort( (x, y) => x.TickTime.CompareTo(y.TickTime) );
		
		StopCoroutine( "Buff_Tick" );
		if( BuffTimeList.Count > 0 )
		{
			BuffTimeList[ 0 ].BuffTimerID = getBuffTimerID();
			float RegisterTime = BuffTimeList[ 0 ].TickTime - Time.time;
			
			if( RegisterTime < 0.2f ) RegisterTime = 0.2f;
				
			StartCoroutine( "Buff_Tick", RegisterTime );
			
		}
	}
	
	/// <summary>
	/// Acts only if the head still carries the latest stamp; otherwise the wait ends with no
	/// effect.
	/// </summary>
	IEnumerator Buff_Tick( float RegisterTime )
	{
		yield return new WaitForSeconds( RegisterTime );
		
		if( BuffTimeList.Count <= 0 )
		{
			Singleton<DebugLogger>.instance().WriteLog( "Buff", LogPriority.CRITICAL, string.Format( "Buff_Tick__Call Zero BuffList BuffID " ));

			yield break;
		}
		
		if( _BuffTimerID == BuffTimeList[ 0 ].BuffTimerID )
		{
			// Looks up the live buff for the head entry by UID.
			BuffData _BuffData = BuffList.Find( 
			delegate( BuffData data )
			{
				return data.BuffUID == BuffTimeList[ 0 ].BuffUID;
			} );
			
			// Flat then percentage values are summed into TimeBuffValu and passed negated to
			// ChangeHP, with type 1 for a non-negative sum and 0 for a negative one. Example: flat
			// HP +30 plus 10% of ATK 200 sums to 50, giving ChangeHP(-50, 1).
			if( _BuffData.IntervalTime != 0 )	// 毒藥
			{
				BuffInfo BuffInfoData = EntityManager.getBuffInfo( BuffTimeList[ 0 ].BuffID );
				TimeBuffValu = 0;
				processTimeBuff( BuffInfoData.ChangeOverTime, false, _BuffData.ATK, _BuffData.Heal );
				processTimeBuff( BuffInfoData.ChangeOverTimePer, true, _BuffData.ATK, _BuffData.Heal );
			
				int _type = 1;
				if( TimeBuffValu < 0 ) _type = 0;
				if( gameObject.tag == "Player" )
				{
					EntityAvatar EntiyAvatarScrip = GetComponent< EntityAvatar >();
					EntiyAvatarScrip.ChangeHP( -TimeBuffValu, _type, -1 );
				}
				else
				{
					EntityNPC NPCObj = GetComponent< EntityNPC >();
					NPCObj.ChangeHP( -TimeBuffValu, _type, new Vector3(0,0,0), -1, "White" );
				}
			}
			
			// RemoveBuffUID drops the entry and reschedules on its own; the call below reschedules
			// once more.
			if( _BuffData.RemainTime <= Time.time )
			{
				RemoveBuffUID( BuffTimeList[ 0 ].BuffUID );
			}
			else
			{
				// Example: duration 5 with interval 2 ticks at 2, 4 and 6 s; at 6 the HP change is
				// applied, then RemainTime 5 is past and the buff is removed.
				if( _BuffData.IntervalTime == 0 )
				{
					BuffTimeList[ 0 ].TickTime = _BuffData.RemainTime;	
				}
				else
				{
					BuffTimeList[ 0 ].TickTime = _BuffData.IntervalTime + Time.time;
				}
			}
			
			registerTimer();
		}
	}
	
	/// <summary>
	/// Only HP and Heal keys count. For HP, a negative value takes Heal as the percentage base and
	/// a positive one takes ATK; positive values are skipped under Poison resistance. Example: 20%
	/// of ATK 150 adds 30. A Heal key is a percentage of maximum HP whatever IsPer says: 10 on a
	/// 500 maximum adds 50.
	/// </summary>
	private void processTimeBuff( Dictionary<string, int> Map, bool IsPer, int ATK, int Heal )
	{
		foreach( var Attr in Map )
		{
			if( Attr.Key == Singleton< BaseAttrData >.instance().HP )
			{
				int BaseNuber = ATK;
				if( Attr.Value < 0 )						//扣血
				{
					BaseNuber = Heal;
				}
				else if( Def_Poison > 0 )//剧毒扣血效果
				{
					continue;
				}
				
				if( !IsPer )
				{
					TimeBuffValu += Attr.Value;
				}
				else
				{
					TimeBuffValu += (int)( Attr.Value / 100f * BaseNuber );
				}
			}
			else if( Attr.Key == Singleton< BaseAttrData >.instance().Heal )
			{
				if( gameObject.tag == "Player" )
				{
					int HealValue = (int)( Attr.Value * PlayerAvatarObj.instance.mMaxBloodValue / 100f );
					TimeBuffValu += HealValue;
				}
				else
				{
					EntityNPC NPCObj = GetComponent< EntityNPC >();
					int HealValue = (int)( Attr.Value * NPCObj.InitHP / 100f );
					TimeBuffValu += HealValue;
				}
			}
		}
	}
	
	/// <summary>
	/// Removes only the first entry with this ID, whichever source added it.
	/// </summary>
	public void RemoveBufID( int BuffID )
	{
		BuffData _BuffData = BuffList.Find( data => data.BuffID == BuffID );
		
		if( _BuffData == null ) return;
		
		RemoveBuffUID( _BuffData.BuffUID );
	}
	
	/// <summary>
	/// An unknown UID skips all cleanup but still reschedules and refreshes BuffCount.
	/// </summary>
	public void RemoveBuffUID( int BuffUID )
	{
		EntityCommAttr Remove_CommAttrObj = GetComponent< EntityCommAttr >();
        
        BuffData _BuffData = BuffList.Find( data => data.BuffUID == BuffUID );
		
		BuffTimeData _BuffTimeData = BuffTimeList.Find( data => data.BuffUID == BuffUID );
		
		if( _BuffData != null )
		{
			// Releases the particle ParticleCallBack stored on this buff.
			if( _BuffData.ParticleObj != null )	// 類似萌火的東西
			{
				_BuffData.ParticleObj.gameObject.GetComponent< SelfDestroy >().SetParticel();
				_BuffData.ParticleObj = null;
			}

			if( _BuffTimeData != null )
			{
				BuffTimeList.Remove( _BuffTimeData );
			}
			
			BuffInfo BuffInfoData = EntityManager.getBuffInfo( _BuffData.BuffID );
			
			if( _BuffData.BuffID != 0 )
				gameObject.GetComponent< BuffIcon >().DelBuffIcon( BuffUID, _BuffData.BuffID );
			
			// 天賦被動改變模型比例尺
			float Buff_Bigsmall = 0;
			if( _BuffData.BuffID != 0 )
				Buff_Bigsmall = BuffTable.ReadField_AsFloat( "Buff_Bigsmall", _BuffData.BuffID );
			if( Buff_Bigsmall != 0 )
			{
				BuffScaleRef--;
				// The original scale returns only when no scaling buff remains.
				if( BuffScaleRef <= 0 )
				{
					BuffScaleRef = 0;
					ModelScaleValue = InitScaleValue;
					ModelScale = new Vector3( ModelScaleValue, ModelScaleValue, ModelScaleValue );
				}
			}

			if( BuffInfoData.Dizzily != 0 )
			{
				DizzyNum--;
				
				if( DizzyNum <= 0 )
				{
					CommAttrObj.IsDizzily = false;
					DizzyNum = 0;
				}
			}
			
			CalcAntiAttrCount( BuffInfoData.Protection, false );
			
			if( BuffInfoData.Invincible == 1 && gameObject.tag == "Player" )
			{
				PlayerAvatarObj.instance.Invincible--;
			}
			
			// The clamp runs whatever the entity's tag.
			if( PlayerAvatarObj.instance.Invincible < 0 )
			{
				PlayerAvatarObj.instance.Invincible = 0;
			}
            
            if(BuffInfoData.IsAddMass)
            {
                CommAttrObj.AddMassNumb--;
                if(CommAttrObj.AddMassNumb <= 0)
                {
                    CommAttrObj.AddMassNumb = 0;
                    CommAttrObj.IsAddMass = false;
                }
            }
                
			// Passing zero with this UID clears any shield, kill-count or absorb value the buff
			// set.
			if( BuffInfoData.Attr != null )
			{
				foreach(var each in BuffInfoData.Attr)
				{
					if( each.Key == Singleton< BaseAttrData >.instance().ProtectPower )
					{
						Remove_CommAttrObj.setSPBuff( 0, _BuffData.BuffUID );
					}
					if( each.Key == Singleton< BaseAttrData >.instance().KillBrokenCount )
					{
						Remove_CommAttrObj.setKBBuff( 0, _BuffData.BuffUID );
					}
					if( each.Key == Singleton< BaseAttrData >.instance().DamageAbsorb )
					{
						Remove_CommAttrObj.setDABuff( 0, _BuffData.BuffUID );
					}
				}
			}
			
			// Removed before SkillBuff_Apply so the rebuilt totals exclude it.
			BuffList.Remove( _BuffData );
            
			SkillBuff_Apply( -1 );
		}
        
        registerTimer();
        
		BuffCount = BuffList.Count;
        
    }

	/// <summary>
	/// Adds one attribute map of one buff into BuffAttr and skips keys BuffAttr lacks. Negative
	/// values are skipped under Weaken resistance. Percentages use BaseAttr: 10% of 300 adds 30.
	/// </summary>
	void SkillBuffCount( int BuffID, int NewBuffID, int BuffUID, EntityCommAttr ApplyScrip, Dictionary<string, int> BuffInfoAttr, bool IsPer, int Heal )
	{
		if( BuffInfoAttr == null ) return;
			
		foreach(var each in BuffInfoAttr)
		{
            if (ApplyScrip.BuffAttr.ContainsKey(each.Key))
            {
				if( each.Value < 0 && Def_Weaken > 0 )
				{
                    continue;
				}
				
				if( !IsPer )
				{
					ApplyScrip.BuffAttr[ each.Key ] += each.Value;
				}
				else
				{
					ApplyScrip.BuffAttr[ each.Key ] += (int)( each.Value / 100f * ApplyScrip.BaseAttr[ each.Key ] );
				}

				if( each.Key == Singleton< BaseAttrData >.instance().ProtectPower )
				{
					int value = each.Value;
					// A zero ProtectPower value takes the shield from fields 1 and 2 of
					// Buff_Damage_Protection: "x;100;50" with Heal 400 gives 100 + 200 = 300.
					if( each.Value == 0 )
                    {
                        string Buff_Damage_Protection = BuffTable.ReadField_AsString( "Buff_Damage_Protection", BuffID );
						string[] Buff_Damage_ProtectionST = Singleton< StringUtility >.instance().Split( Buff_Damage_Protection, ";" );
						int ProtectionValue = int.Parse( Buff_Damage_ProtectionST[1] );
						int ProtectionValuePer = int.Parse( Buff_Damage_ProtectionST[2] );
						value = ProtectionValue + (int)( ( Heal * ProtectionValuePer ) / 100f );
					}
					
					ApplyScrip.setSPBuff( value, BuffUID );
				}
				if( each.Key == Singleton< BaseAttrData >.instance().KillBrokenCount )
				{
					ApplyScrip.setKBBuff( each.Value, BuffUID );
				}
				if( each.Key == Singleton< BaseAttrData >.instance().DamageAbsorb )
				{
                    ApplyScrip.setDABuff( each.Value, BuffUID );
				}
            }
		}
	}
	
	/// <summary>
	/// Zeroes every total, then sums the flat and percentage maps of each listed buff and publishes
	/// with UpBuffAttr, so the result does not depend on the order of adds and removes. The keys
	/// are copied first so values can be reset without writing to the dictionary while enumerating
	/// it.
	/// </summary>
	void SkillBuff_Apply( int NewBuffID )		// NewBuffID = -1 = 刪除Buff
	{
		EntityCommAttr Apply_CommAttrObj = GetComponent< EntityCommAttr >();
		
		var Buff_Attr = Apply_CommAttrObj.BuffAttr;
		var originalBuffList = new List< string >( Buff_Attr.Keys );
		foreach( string key in originalBuffList )
		{
			Buff_Attr[ key ] = 0;
		}
		
		foreach( BuffData _BuffData in BuffList )
		{
            int BuffID = _BuffData.BuffID;
			
			BuffInfo _BuffInfo = EntityManager.getBuffInfo( BuffID );
			
			SkillBuffCount( BuffID, NewBuffID, _BuffData.BuffUID, Apply_CommAttrObj, _BuffInfo.Attr, false, _BuffData.Heal );
			SkillBuffCount( BuffID, NewBuffID, _BuffData.BuffUID, Apply_CommAttrObj, _BuffInfo.AttrPer, true, _BuffData.Heal );
		}
		Apply_CommAttrObj.UpBuffAttr();
	}
	
	/// <summary>
	/// Buff_Target 0 fits everyone, 1 to 4 require a career, 5 to 8 require a race, and any other
	/// value rejects the buff.
	/// </summary>
	bool EffectiveTarget( int BuffID )
	{
		bool status = false;
		
		int BuffTarget = BuffTable.ReadField_AsInt( "Buff_Target", BuffID );
			
		if( BuffTarget == 0 )
		{
			return true;
		}
		
		switch( BuffTarget  )
		{
			case 1:
				if( CommAttrObj.Career == EntityCareer.Warrior )
				{
					status = true;
				}
				break;
			
			case 2:
				if( CommAttrObj.Career == EntityCareer.Magic )
				{
					status = true;
				}
				break;
			
			case 3:
				if( CommAttrObj.Career == EntityCareer.Arrow )
				{
					status = true;
				}
				break;
			
			case 4:
				if( CommAttrObj.Career == EntityCareer.Minister )
				{
					status = true;
				}
				break;
				
			case 5:
				if( CommAttrObj.Race == EntityRace.Monster )
				{
					status = true;
				}
				break;
			
			case 6:
				if( CommAttrObj.Race == EntityRace.Ghost )
				{
					status = true;
				}
				break;
				
			case 7:
				if( CommAttrObj.Race == EntityRace.Goblin )
				{
					status = true;
				}
				break;
			
			case 8:
				if( CommAttrObj.Race == EntityRace.God )
				{
					status = true;
				}
				break;
				
			default:
				break;
		}
		return status;
	}
	
	/// <summary>
	/// Removes the tied buff, then releases the special particle.
	/// </summary>
	public void SPEndEvent( string eventName, object[] args)
	{
		RemoveSPBuff();
		
		if( SPParticleObj != null )
		{
			SPParticleObj.gameObject.GetComponent< SelfDestroy >().SetParticel();
			
			SPParticleObj = null;
		}
	}
	
	public void KBEndEvent( string eventName, object[] args)
	{
		RemoveKBBuff();
		
		if( KBParticleObj != null )
		{
			KBParticleObj.gameObject.GetComponent< SelfDestroy >().SetParticel();
			
			KBParticleObj = null;
		}
	}
	
	public void DAEndEvent( string eventName, object[] args)
	{
		RemoveDABuff();
		
		if( DAParticleObj != null )
		{
			DAParticleObj.gameObject.GetComponent< SelfDestroy >().SetParticel();
			
			DAParticleObj = null;
		}
	}

	/// <summary>
	/// spBuffUID keeps its last value; if that buff is already gone, RemoveBuffUID finds nothing
	/// and only reschedules.
	/// </summary>
	public void RemoveSPBuff()
	{
		RemoveBuffUID( spBuffUID );
		isSPing = false;
	}
	public void RemoveKBBuff()
	{
		RemoveBuffUID( kbBuffUID );
		isKBing = false;
	}
	public void RemoveDABuff()
	{
		RemoveBuffUID( daBuffUID );
		isDAing = false;
	}
	/// <summary>
	/// args[0] must hold a boxed int BuffID. Only the first call while not active does anything: it
	/// ties the effect to the first listed buff with that ID, keeping the previous UID if none is
	/// found, and swaps in the special particle.
	/// </summary>
	public void SPStartEvent( string eventName, object[] args )
	{
		int BuffID = (int)args[0];
		
		if( !isSPing )
		{
			string Buff_Effect = BuffTable.ReadField_AsString( "Buff_Effect", BuffID );
			
			isSPing = true;
			spBuffID = BuffID;
			BuffData spData = BuffList.Find( data => data.BuffID == BuffID );
			if( spData != null ) spBuffUID = spData.BuffUID;
			
			if( Buff_Effect != string.Empty )
			{						
				if( mapHp == null )
				{
					mapHp = GetComponent< SkillCommend >().hpMap[ "HP_chest" ].gameObject;
					if( mapHp == null ) mapHp = gameObject;
				}
					
				if( SPParticleObj != null )//停掉正在執行的buff特效，改成執行特別的buff效果
				{
					SPParticleObj.gameObject.GetComponent< SelfDestroy >().SetParticel();
					
					SPParticleObj = null;
				}
					
				ParticleEffectMgr.ShowAttachedParticle( Singleton< StringUtility >.instance().Split( Buff_Effect, ";" )[ 0 ], mapHp, 0, SPParticleCallBack, new BuffCallBackData( BuffID, 0 ) );	
			}
		}
	}
	/// <summary>
	/// Same flow as SPStartEvent for the KB slot.
	/// </summary>
	public void KBStartEvent( string eventName, object[] args)
	{
		int BuffID = (int)args[0];
		
		if( !isKBing )
		{
			string Buff_Effect = BuffTable.ReadField_AsString( "Buff_Effect", BuffID );
			
			isKBing = true;
			kbBuffID = BuffID;
			BuffData kbData = BuffList.Find( data => data.BuffID == BuffID );
			if( kbData != null ) kbBuffUID = kbData.BuffUID;
			
			if( Buff_Effect != string.Empty )
			{						
				if( mapHp == null )
				{
					mapHp = GetComponent< SkillCommend >().hpMap[ "HP_chest" ].gameObject;
					if( mapHp == null ) mapHp = gameObject;
				}
					
				if( KBParticleObj != null )//停掉正在執行的buff特效，改成執行特別的buff效果
				{
					KBParticleObj.gameObject.GetComponent< SelfDestroy >().SetParticel();
					
					KBParticleObj = null;
				}
					
				ParticleEffectMgr.ShowAttachedParticle( Singleton< StringUtility >.instance().Split( Buff_Effect, ";" )[ 0 ], mapHp, 0, KBParticleCallBack, new BuffCallBackData( BuffID, 0 ) );	
			}
		}
	}
	/// <summary>
	/// Same flow as SPStartEvent for the DA slot.
	/// </summary>
	public void DAStartEvent( string eventName, object[] args)
	{
		string Buff_Effect;
		int BuffID = (int)args[0];
		
		if( !isDAing )
		{
			Buff_Effect = BuffTable.ReadField_AsString( "Buff_Effect", BuffID );
			
			isDAing = true;
			daBuffID = BuffID;
			BuffData daData = BuffList.Find( data => data.BuffID == BuffID );
			if( daData != null ) daBuffUID = daData.BuffUID;
			
			if( Buff_Effect != string.Empty )
			{						
				if( mapHp == null )
				{
					mapHp = GetComponent< SkillCommend >().hpMap[ "HP_chest" ].gameObject;
					if( mapHp == null ) mapHp = gameObject;
				}
					
				if( DAParticleObj != null )//停掉正在執行的buff特效，改成執行特別的buff效果
				{
					DAParticleObj.gameObject.GetComponent< SelfDestroy >().SetParticel();
					
					DAParticleObj = null;
				}
					
				ParticleEffectMgr.ShowAttachedParticle( Singleton< StringUtility >.instance().Split( Buff_Effect, ";" )[ 0 ], mapHp, 0, DAParticleCallBack, new BuffCallBackData( BuffID, 0 ) );	
			}
		}
	}
	
	/// <summary>
	/// The particle is stored on its buff if that UID is still listed; otherwise it is released at
	/// once.
	/// </summary>
	private void ParticleCallBack( object ParticleObj, object UserType )
	{
		ParticleSystem objRef = (ParticleSystem)ParticleObj;
		BuffCallBackData _BuffData = (BuffCallBackData)UserType;
		
		BuffData CurrentBuffData = BuffList.Find(data => data.BuffUID == _BuffData.BuffUID);
		
		if( CurrentBuffData != null ) CurrentBuffData.ParticleObj = objRef;
		else objRef.gameObject.GetComponent< SelfDestroy >().SetParticel();
	}
	
	/// <summary>
	/// Kept only while the SP effect is active and its slot is empty; any other particle is
	/// released.
	/// </summary>
	private void SPParticleCallBack( object ParticleObj, object UserType )
	{
		ParticleSystem objRef = (ParticleSystem)ParticleObj;
		if( isSPing && SPParticleObj == null ) SPParticleObj = objRef;
		else objRef.gameObject.GetComponent< SelfDestroy >().SetParticel();
	}
	
	private void KBParticleCallBack( object ParticleObj, object UserType )
	{
		ParticleSystem objRef = (ParticleSystem)ParticleObj;
		if( isKBing && KBParticleObj == null ) KBParticleObj = objRef;
		else objRef.gameObject.GetComponent< SelfDestroy >().SetParticel();
	}
	
	private void DAParticleCallBack( object ParticleObj, object UserType )
	{
		ParticleSystem objRef = (ParticleSystem)ParticleObj;
		if( isDAing && DAParticleObj == null ) DAParticleObj = objRef;
		else objRef.gameObject.GetComponent< SelfDestroy >().SetParticel();
	}
	
	/// <summary>
	/// numb limits how many entries are examined, not how many are removed. Example: numb 2 over
	/// [buff, debuff, debuff] removes only the first debuff. UIDs are gathered first because
	/// RemoveBuffUID changes BuffList.
	/// </summary>
	public void ClearDebuff( int numb )
	{
		int ClearBuffNumb = 0;
		List< int > ClearBuffList = new List< int >();
		
		foreach( BuffData data in BuffList )
		{
			if( ClearBuffNumb == numb )
				break;

			int BuffType = BuffTable.ReadField_AsInt( "Buff_Type", data.BuffID );
			if( BuffType == 1 ) // Debuff
			{
				ClearBuffList.Add( data.BuffUID );
			}
			
			ClearBuffNumb++;
		}
		
		foreach( int data in ClearBuffList )
		{
			RemoveBuffUID( data );
		}
	}
	
	/// <summary>
	/// Buff_Type 1 marks a debuff; UIDs are collected before removal for the same reason as in
	/// ClearDebuff.
	/// </summary>
	public void ClearAllDebuff()
	{
		List< int > ClearBuffList = new List< int >();
		
		foreach( BuffData data in BuffList )
		{
			int BuffType = BuffTable.ReadField_AsInt( "Buff_Type", data.BuffID );
			if( BuffType == 1 ) // Debuff
			{
				ClearBuffList.Add( data.BuffUID );
			}
		}
		
		foreach( int data in ClearBuffList )
		{
			RemoveBuffUID( data );
		}
	}
	
	/// <summary>
	/// Staggered by showBuffConst, then placed above the collider at radius * 2 * scale.y + 2 and
	/// parented to the entity. Example: radius 1 and scale 1.5 give a height of 5.
	/// </summary>
	private IEnumerator ShowBuffTxt( int BuffID )
	{
		showBuffConst++;
		yield return new WaitForSeconds( showBuffConst );

		GameObject BuffTxt = (GameObject)GameObject.Instantiate(Resources.Load("BuffTxt"));
		UILabel BuffLabel = BuffTxt.GetComponentInChildren<UILabel>();
		string showTxt = string.Empty;
		if (BuffID != 0)
		{
			string BuffIcon = BuffTable.ReadField_AsString( "Buff_Pic", BuffID );
			showTxt = TxtColorMgr.BuffTxtMap( BuffIcon );
		}
        
		BuffLabel.text = showTxt;
		BuffTxt.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.GetComponent<SphereCollider>().radius * 2f * gameObject.transform.localScale.y + 2, -1);
		BuffTxt.transform.parent = gameObject.transform;
		StartCoroutine(BuffTxtDestroy(BuffTxt));
	}

	/// <summary>
	/// Frees the stagger slot as the popup is destroyed.
	/// </summary>
	private IEnumerator BuffTxtDestroy(GameObject BuffTxt)
	{
		yield return new WaitForSeconds(1f);
		showBuffConst--;
		Destroy(BuffTxt);
	}
	
	//計算抗性BUFF數量
	private void CalcAntiAttrCount( int ProtectType, bool IsAddBuff )
	{
		// Protection types 1 to 5 map to Freeze, Dizzy, Rock, Poison and Weaken; counters never go
		// below zero, and other types are ignored.
		int AddValue = 1;
		if( !IsAddBuff )	AddValue = -1;
		
		switch( ProtectType )
		{
		case 1:
			Def_Freeze = Def_Freeze + AddValue;
			Def_Freeze = Math.Max(0, Def_Freeze);
		break;
		
		case 2:
			Def_Dizzy = Def_Dizzy + AddValue;
			Def_Dizzy = Math.Max(0, Def_Dizzy);
		break;
		
		case 3:
			Def_Rock = Def_Rock + AddValue;
			Def_Rock = Math.Max(0, Def_Rock);
		break;
		
		case 4:
			Def_Poison = Def_Poison + AddValue;
			Def_Poison = Math.Max(0, Def_Poison);
		break;
		
		case 5:
			Def_Weaken = Def_Weaken + AddValue;
			Def_Weaken = Math.Max(0, Def_Weaken);
		break;
		
		default:
			break;
		}
	}
}
