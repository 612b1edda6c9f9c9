/*
 * Animates a pickup object and applies its effect, with Update running one of four modes chosen by
 * key and the flags. An object with a nonzero key first slides to height 1; after pickup it flies
 * in one or two legs toward a UI object. An object with key 0 bobs between heights 6 and 5 until
 * it is picked up, then shrinks and rises. A Player trigger or AutoPick's 2 second timer starts
 * the flight through GetChestOrMomey, and on arrival the object reports to TreasureNPCMgr and
 * destroys itself.
 */
using UnityEngine;
using System.Collections;

public class TreasureMove : MonoBehaviour 
{
	public GameObject UIObj;
	bool animation_Start;
	Vector3 firstPosition;
	Vector3 chestPosition;
	Vector3 blast_off_Position;
	Vector3 beforePosition;
	Vector3 flyUpPosition;
	Vector3 flyDownPosition;
	
	public ParticleSystem ParticleObj;
	public int key;
	bool blast_off = true;
	float speedGo = 2;
	public int getValues = 1;
	bool downOver;
	float speed = 1;
	float flySpeed = 1;
	bool addObject;
	
	void Start ()
	{
		beforePosition = new Vector3(transform.position.x,1,transform.position.z);
		flyUpPosition = new Vector3(transform.position.x,6,transform.position.z);
		flyDownPosition = new Vector3(transform.position.x,5,transform.position.z);
	}
	
	void Update ()
	{
		//動畫控制
		if(!animation_Start && !downOver && key != 0)
		{
			// 往前衝
			if((transform.position - beforePosition).magnitude>    0.1f)
			{
				// Lerp with Time.deltaTime*5 covers about 8% of the remaining gap per frame at 60
				// fps, so the motion eases in and stops within 0.1.
				transform.position = Vector3.Lerp(transform.position, beforePosition ,Time.deltaTime*5);
			}
			else
			{
				// With downOver set and animation_Start still false, no branch matches, and the
				// object waits for GetChestOrMomey.
				downOver = true;
			}
		}
		else if(animation_Start)
		{
			// 飛至範定UI位置
			if((transform.position - chestPosition).magnitude >    0.1f)
			{
				transform.position = Vector3.Lerp(transform.position, chestPosition,Time.deltaTime*speedGo);
			}
			else
			{
				// 類型轉換
				if(key == 4)
				{
					TreasureNPCMgr.instance.SetGetMoneyNumb(getValues);
				}
				else
				{
					//第一次跟第二次寶箱不同 UI
					if(speedGo != 2.5f)
					{
						// On first arrival, keys other than 4 retarget to a second point. Setting
						// speedGo to 2.5 makes this branch run once, and SetAnomationFlag pauses
						// 0.5 s before the second leg.
						chestPosition = new Vector3(UIObj.transform.position.x -0.21f,UIObj.transform.position.y+0.15f,UIObj.transform.position.z);
						speedGo = 2.5f;
						animation_Start = false;
						StartCoroutine("SetAnomationFlag");
						return;
					}
					
					TreasureNPCMgr.instance.SetGetChest();
					SuperManModule.instance.ShockCamer(0.5f,1);
					TreasureNPCMgr.instance.ShowGetParticle(new Vector3(UIObj.transform.position.x -0.2f,UIObj.transform.position.y+0.1f,UIObj.transform.position.z));
				}
				
				Destroy(gameObject);
			}
		}
		else if(!addObject && key == 0)
		{
			//隨機物件飄浮
			if(!downOver)
			{
				if((transform.position - flyUpPosition).magnitude >    0.1f)
				{
					transform.position = Vector3.Lerp(transform.position, flyUpPosition,Time.deltaTime*flySpeed);
					// flySpeed grows by 0.1 each frame and resets to 1 at each end, so each half
					// of the bob speeds up as it goes.
					flySpeed+=0.1f;
					
				}
				else
				{
					downOver = true;
					flySpeed = 1;
				}
			}
			else if(downOver)
			{
				if((transform.position - flyDownPosition).magnitude >    0.1f)
				{
					transform.position = Vector3.Lerp(transform.position, flyDownPosition,Time.deltaTime*flySpeed);
					flySpeed+=0.1f;
				}
				else
				{
					downOver = false;
					flySpeed = 1;
				}
			}

		}
		else if( addObject)
		{
			//在一邊物體被吃掉(從大到小的動畫)
			if(transform.localScale.x >0)
			{
				// X scale drops by 0.1 per frame, so a scale of 1 is gone in about 10 frames while
				// the rise speed grows by 0.2 per frame.
				transform.localScale = new Vector3(transform.localScale.x - 0.1f,transform.localScale.y,transform.localScale.z);
				transform.localPosition += new Vector3(0,1*Time.deltaTime * speed,0);
				speed+=0.2f;
			}
			else
			{
				Destroy(gameObject);
			}	
		}

	}
	
	// 設定特效
	public void SetParticle()
	{
		ParticleEffectMgr.ShowAttachedParticle("P_stg_treasure_02_01",gameObject,0,ParticleCallBack,null);
	}
	
	void			ParticleCallBack( object particleObj, object userType )
	{
		if ( particleObj == null || gameObject == null )
		{
			return;
		}
		
		ParticleObj = (ParticleSystem)particleObj;
	}
	
	// 寶箱、金錢被吸收判斷
	public void PickUp(GameObject obj)
	{
		// 類型轉換判斷
		if(key != 0)
		{
			GetChestOrMomey();
			// Stops a pending AutoPick timer so the flight is not started twice; stopping by name
			// works because AutoPick also starts it by name.
			StopCoroutine("CountdownPick");
		}
		else
		{
			GetAIObject(obj);
		}
	}
	
	// 自動物件吸收
	public void AutoPick()
	{
		StartCoroutine("CountdownPick");
	}
	
	// 物件自動吸收轉向玩家
	IEnumerator CountdownPick()
	{
		yield return new WaitForSeconds(2.0f);
		GetChestOrMomey();
	}
	
	int Count;
	void OnTriggerEnter(Collider other)
	{
		// Count lets only the first Player contact through.
		if(other.tag =="Player" && Count == 0)
		{
			Count++;
			PickUp(other.gameObject);
		}
	}
	
	// 寶箱、金錢進入動畫
	void GetChestOrMomey()
	{
		if(ParticleObj != null)
			ParticleObj.gameObject.GetComponent<SelfDestroy>().SetParticel();
		UIObj = TreasureNPCMgr.instance.GetTreasureUI();
		
		// Projects the position to the screen and back through the 2D camera at depth 0, so the
		// flight starts where the object appears on screen.
		Vector3 NPCpos = CameraControl.WorldToScreenPoint(transform.position);
		Vector3 NPCs = new Vector3(NPCpos.x, NPCpos.y, 0);
		firstPosition = CameraControl.ScreenToWorldPointBy2DCamera(NPCs);
		blast_off_Position = new Vector3(firstPosition.x,firstPosition.y+0.25f,firstPosition.z);
		transform.position = new Vector3(firstPosition.x,firstPosition.y,firstPosition.z);

		transform.localScale = transform.localScale*0.095f;
		
		if(key == 4)
		{
			chestPosition = new Vector3(UIObj.transform.position.x +0.21f,UIObj.transform.position.y+0.1f,UIObj.transform.position.z);
		}
		else
		{
			chestPosition = new Vector3(UIObj.transform.position.x -0.21f,UIObj.transform.position.y-0.15f,UIObj.transform.position.z);
		}
		
		animation_Start = true;
	}	
	
	// 獲得隨機獎勵
	void GetAIObject(GameObject obj)
	{
		// 轉換兩位數，回復血量
		int up = getValues/10;
		// getValues is read as two digits, with the tens in up and the units times 10 in down.
		// Only an up of 0 heals: 3 with max HP 500 gives 500*30/100 = 150, while 25 does nothing.
		int down = (getValues%10)*10;
		
		if(up == 0)
		{
			down = PlayerAvatarObj.instance.mMaxBloodValue * down/100;
			PlayerAvatarObj.instance.ChangeHP(down, obj, 0, -1);
			TempoControl.m_instance.PlayAudio("PW_Skill_Special_01");
			addObject = true;
		}
	}
	
	// 設定動畫等待時間
	IEnumerator SetAnomationFlag()
	{
		yield return new WaitForSeconds(0.5f);
		
		animation_Start = true;
	}
}
