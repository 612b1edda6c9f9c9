/*
 * Plays animation clips on game objects and spawns short-lived floating text labels, such as
 * numbers over targets and speech bubbles. The static methods forward to one lazily created
 * MonoBehaviour instance, which also runs the coroutines that later destroy the labels. Clips come
 * from Resources through a static name-keyed cache and are instantiated per target, so the cached
 * clip is never the one added to an Animation component. Damage labels are projected from the
 * scene camera onto the 2D UI camera and parented to the battle panel, while combo and bubble
 * labels stay in world space as children of their target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class AnimationMgr : MonoBehaviour 
{
	/// <summary>
	/// Filled on the first Instance access and filled again if the component is destroyed, since a
	/// destroyed Unity object compares equal to null.
	/// </summary>
	private static AnimationMgr _instance;
	
	/// <summary>
	/// 动画Cache
	/// </summary>
	static Dictionary<string, AnimationClip> animationCache = new Dictionary<string, AnimationClip>();
	
	/// <summary>
	/// 动画目录
	/// </summary>
	static string animationPathPrefix = string.Empty;
		
	/// <summary>
	/// Resolves the instance in three steps: the cached field, then any AnimationMgr already in the
	/// scene, then a new component on the host named "__ManagedGameObject__". The host is created
	/// and marked DontDestroyOnLoad only when no object with that name exists, so a host found by
	/// name keeps whatever lifetime it already had.
	/// </summary>
	static AnimationMgr Instance
	{
		get
		{
		    if (_instance == null) 
			{
		      _instance = FindObjectOfType(typeof(AnimationMgr)) as AnimationMgr;
		      if (_instance != null)
		        return _instance;
			  
			  GameObject go = GameObject.Find("__ManagedGameObject__");
			  if (go == null)
			  {
				go = new GameObject("__ManagedGameObject__"); 
				DontDestroyOnLoad(go);
			  }
				
		      _instance = go.AddComponent<AnimationMgr>();
		    }
		    return _instance;
		}
	}
	
	public static void PlayAnimationOnTarget(GameObject target,string AnimationName)
	{
		 Instance.LoadAndPlayAnimationOnTarget(target,AnimationName);
	}
	
	private void LoadAndPlayAnimationOnTarget(GameObject target,string AnimationName)
	{
        // A target without an Animation component gets one plus the clip and plays it at once; a
        // target that has one reuses a clip already registered under AnimationName, or loads and
        // registers it, and then blends.
        if (target.animation == null)
		{
		    AnimationClip choosenClip = LoadCachedAnimation(AnimationName);
			// Unity objects convert to false when null, so a missing clip returns before any
			// Animation component is added and the target is left unchanged.
			if(!choosenClip)
			{
				//load failure!!save resource!!
				return;
			}
		     // Each target gets its own copy, so the clip held in animationCache is never attached
		     // to a component.
		     AnimationClip instanceClip = Instantiate(choosenClip) as AnimationClip;
		     Animation animation = target.AddComponent<Animation>() as Animation;
		     animation.AddClip(instanceClip,AnimationName);
		     animation.Play(AnimationName);
		}
		else
		{
			
			AnimationClip choosenClip = target.animation.GetClip(AnimationName);
			
			if(choosenClip != null)
			{
				// Stop rewinds the clip, so the following Blend replays it from the start instead
				// of continuing; Blend fades it in without stopping other clips on the same
				// component.
				target.animation.Stop(AnimationName);
				target.animation.Blend(AnimationName);
			}
			else
			{
				AnimationClip orginClip = LoadCachedAnimation(AnimationName);
				if(!orginClip)
				{
					return;
				}
				AnimationClip instanceClip = Instantiate(orginClip) as AnimationClip;
				target.animation.AddClip(instanceClip,AnimationName);
				target.animation.Blend(AnimationName);
			}
	
		}
	}
	
	/// <summary>
	/// 加载并缓存动画
	/// </summary>
	/// <param name="path">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="AnimationClip"/>
	/// </returns>
	private AnimationClip LoadCachedAnimation (string path)
	{
        
		// The cache key is the name as passed, and the load path is animationPathPrefix followed
		// by that name. A clip that fails to load is stored as null too, so later calls with the
		// same name return null without asking Resources again.
		AnimationClip c;

		if (animationCache.ContainsKey(path)) 
		{
			c = animationCache[path];
		} 
		else 
		{
			c = (Resources.Load (animationPathPrefix +path, typeof(AnimationClip)) as AnimationClip);
			animationCache.Add(path, c);
		}
		return c;
	}
	
    /// <summary>
    /// Combos drop
    /// </summary>
    /// <param name="PlayBloodTargetObj"></param>
    /// <param name="TimeValue"></param>
	public static void playBombAni(GameObject PlayBloodTargetObj,
									 int TimeValue)
	{
		Instance._playBombAni(PlayBloodTargetObj,TimeValue);
	}
	/// <summary>
	/// Shows TimeValue as a white label parented to the target so it follows it, and destroys the
	/// label after one second.
	/// </summary>
	private void _playBombAni(GameObject PlayBloodTargetObj,int TimeValue)
	{
        GameObject BloodObj = __process2DUIByObj("BombLabel",
                                                  PlayBloodTargetObj,
                                                  TimeValue.ToString(),
                                                  0,
                                                  Color.white);
		
		StartCoroutine(DelBloodObj(BloodObj, 1f));
	}
	
	
	
	
	
	
	
	
    /// <summary>
    /// 技能掉落血条动画
    /// </summary>
    /// <param name="PlayBloodTargetObj">被播动画的目标</param>
    /// <param name="SubBloodValue">伤害值</param>
    /// <param name="HitPos">如果伤害值不在目标中心点，传入高度具体位置</param>
    /// <param name="Type">0:回血 1:掉Label 2:技能Label 3:暴击伤害， 4：开大招Label</param>
    /// <param name="PetOrder">宠物站位，-1为英雄，0..2为宠物站位</param>
    /// <param name="strColor">颜色名称</param>
	public static void playBloodAni(GameObject PlayBloodTargetObj,
									 int SubBloodValue,
                                     int Type,
                                     Vector3 HitPos = new Vector3(),
									 int PetOrder = -1,
                                     string strColor = "White")
	{
		// Only "Red", "White", "Blue", "Yellow" and "Green" change the colour; any other name,
		// including lower-case spellings, leaves it black.
		Color cColor = Color.black;
		if(strColor == "Red")
		{
			cColor = Color.red;
		}
		else if(strColor == "White")
		{
			cColor = Color.white;
		}
		else if(strColor == "White")
		{
			cColor = Color.black;
		}
		else if(strColor == "Blue")
		{
			cColor = Color.blue;
		}
		else if(strColor == "Yellow")
		{
			cColor = Color.yellow;
		}
		else if(strColor == "Green")
		{
			cColor = Color.green;
		}
		Instance._playBloodAni(PlayBloodTargetObj,SubBloodValue,Type,cColor,HitPos,PetOrder);
	}
	private void _playBloodAni(GameObject PlayBloodTargetObj,int SubBloodValue,int Type,Color cColor,Vector3 HitPos = new Vector3(), int PetOrder = -1)
	{
		string strBloodLabel = string.Empty;
		
		if(Type == 0)
		{
			//回血
			strBloodLabel = "BloodAddLabel";
		}
		else if(Type == 1)
		{
			//自伤
            if(PetOrder == -1)
			{
				strBloodLabel = "BloodSubLabel";
			}
			else
			{
				// Slots above 2 are clamped, so slots 3 and 5 both use "BloodSubLabel2", while -1
				// uses the hero's "BloodSubLabel" with no suffix.
				if(PetOrder > 2)
					PetOrder = 2;
				strBloodLabel = string.Format("BloodSubLabel{0}", PetOrder);
			}
		}
		else if(Type == 2 ||
                Type == 4)
		{
			//技能
			strBloodLabel = "BloodSPLabel";
		}
		else if(Type == 3)
		{
			//技能暴击
			strBloodLabel = "BloodCriLabel";
		}
		
		
		GameObject BloodObj = __process2DUI(strBloodLabel,
											 PlayBloodTargetObj,
											 SubBloodValue.ToString(),
											  0.5f,cColor,HitPos);
        // The enlargement multiplies the prefab's own scale after placement: a prefab scale of 1
        // becomes 2 for Type 4 and 1.5 for Type 1.
        if (Type == 4)
        {
            //开大高亮放大
            BloodObj.transform.localScale = 2f * BloodObj.transform.localScale;

        }
        else if (Type == 1)
        {
            //敌方掉技能血量
            BloodObj.transform.localScale = 1.5f * BloodObj.transform.localScale;
        }
		
		StartCoroutine(DelBloodObj(BloodObj,0.9f));
	}
	
	/// <summary>
	/// The wait runs on this manager rather than on the label, so it depends on the manager staying
	/// alive, not on the target.
	/// </summary>
	IEnumerator DelBloodObj(GameObject Obj, float delSecond)
    {
        yield return new WaitForSeconds(delSecond);
		
        Destroy(Obj);				
    }
	
    /// <summary>
    /// 出血动画
    /// </summary>
    /// <param BloodAniTargetObj="被播动画的目标"></param>
    /// <param SubBloodValue="伤害值"></param>
    private GameObject __process2DUI(string PrefabName,GameObject TargetObj,string UIStr,float ScaleY,Color setColor,Vector3 HitPos)
	{
		 GameObject instanceObj = Instantiate(Resources.Load(PrefabName)) as GameObject;
		 Vector3 DropUIMapPos = new Vector3(0,0,0);
		
		
		float nRndPosX = 0;
	
		nRndPosX = Random.Range(-1f,1f);
		// A zero HitPos, which is the parameter default, means no hit point was given, so the
		// label goes above the collider top. For example, position y 0, collider height 2, ScaleY
		// 0.5 and jitter 0.3 give y 2.8. A hit exactly at the world origin also takes this path.
		if(HitPos != new Vector3())
		{
			DropUIMapPos = new Vector3(HitPos.x,HitPos.y + nRndPosX,HitPos.z);
		}
		else
		{
			DropUIMapPos = new Vector3(TargetObj.transform.position.x, TargetObj.transform.position.y + TargetObj.collider.bounds.size.y + ScaleY + nRndPosX, TargetObj.transform.position.z);
		}
		
		// The point goes to screen space with the scene camera and back to world space with the 2D
		// camera, putting the label where the target appears on screen; z is dropped at both steps
		// so the label lies on the UI plane.
		Vector3 TargetScreenPos = CameraControl.WorldToScreenPoint(DropUIMapPos);
		
		Vector3 OriScreenPos = new Vector3(TargetScreenPos.x,TargetScreenPos.y,0);
						
		Vector3 UIMapPos = CameraControl.ScreenToWorldPointBy2DCamera(OriScreenPos);
		
		Vector3 NGUIMapPos = new Vector3(UIMapPos.x, UIMapPos.y, 0);
  		
		instanceObj.transform.position = NGUIMapPos;
		
		// Setting transform.parent keeps world scale by changing localScale, so the prefab's local
		// scale is saved here and restored after reparenting under the battle panel.
		Vector3 OriScale = instanceObj.transform.localScale;

        UILabel currentUILabel = instanceObj.GetComponentInChildren(typeof(UILabel)) as UILabel;
		
		currentUILabel.color = setColor;
		currentUILabel.text = UIStr;
		
		instanceObj.transform.parent = BattleUIObj.mInstance.MainPanel.transform;
		instanceObj.transform.localScale = new Vector3(OriScale.x, OriScale.y, OriScale.z);
		instanceObj.transform.localPosition = new Vector3(instanceObj.transform.localPosition.x, instanceObj.transform.localPosition.y, 0);
		
		return instanceObj;
	}
	
	/// <summary>
	/// Returns null when the prefab is missing. Otherwise the label is placed ScaleY above the top
	/// of the target's collider and 3 units lower in z, then parented to the target so it moves
	/// with it.
	/// </summary>
	private GameObject __process2DUIByObj(string PrefabName,GameObject TargetObj,string UIStr,float ScaleY,Color setColor)
	{
        Object objPrefab = Resources.Load(PrefabName);
        if (objPrefab == null)
        {
            return null;
        }
        GameObject instanceObj = Instantiate(objPrefab) as GameObject;
		
		Vector3 DropUIMapPos = new Vector3(TargetObj.transform.position.x, TargetObj.transform.position.y + TargetObj.collider.bounds.size.y + ScaleY, TargetObj.transform.position.z - 3);
		
		instanceObj.transform.position = DropUIMapPos;
  		instanceObj.transform.parent = TargetObj.transform;
  		
		
		UILabel currentUILabel = instanceObj.GetComponentInChildren(typeof(UILabel)) as UILabel;
		
		currentUILabel.color = setColor;
		currentUILabel.text = UIStr;	
		
		return instanceObj;
	}
	
	public static void PlayBubbleTalk(GameObject TargetObj, string BubbleContent, float DelSecond)
	{
		Instance._PlayBubbleTalk(TargetObj, BubbleContent, Color.white, DelSecond);
	}
	
	private void _PlayBubbleTalk(GameObject TargetObj, string BubbleContent, Color setColor, float DelSecond = 0)
	{
		if(BubbleContent == string.Empty)return;
		
		// content use text id 
		// change text id to text 
		BubbleContent = TxtColorMgr.TxTColorMap(BubbleContent);
		
		GameObject obj = __process2DUIByObj("BubbleTalk",TargetObj,BubbleContent,1,setColor);
		
        // Counts line breaks in the text after TxTColorMap: "a\nb\nc" splits into three parts, so
        // nRow is 2 and the BubbleImg y scale grows by 114.
        int nRow = StringUtility.instance().Split(BubbleContent, "\n").Length - 1;
		
		if(obj == null)
		{
			return;	
		}
		
		obj.transform.FindChild("BubbleImg").transform.localScale += new Vector3(0, 57 * nRow, 0);
		
		// Zero, which is also the internal default, selects a lifetime of 2.5 seconds.
		if(DelSecond == 0)
		{
			DelSecond = 2.5f;
		}
		
        StartCoroutine(DelBubbleTalkObj(obj, DelSecond));
	}
	
	IEnumerator DelBubbleTalkObj(GameObject Obj, float DelSecond)
    {
        yield return new WaitForSeconds(DelSecond);
		
        Destroy(Obj);				
    }
	
	// Use this for initialization
	void Start () 
	{
	    
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
