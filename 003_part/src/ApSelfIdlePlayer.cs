using UnityEngine;

/// <summary>
/// 播放自己的闲置动画，dist控制，适用于相同动画不同时间播放处理
/// </summary>
[RequireComponent(typeof(Animation))]
public class ApSelfIdlePlayer : MonoBehaviour
{
	public int minIntervalTime = 5; // 最小动画播放间隔
	public int maxIntervalTime = 10; // 最大动画播放间隔
	
	int intervalTime; // 播放器
	float gameTime; // 独立计数器

	AnimationState[] animationStates;
	int clipCount;

	// Use this for initialization
	void Start ()
	{
		// State 0 is the idle clip; every other state is a random variation.
		clipCount = animation.GetClipCount();
		animationStates = new AnimationState[clipCount];
		int i = 0;
		foreach (AnimationState state in animation)
		{
			animationStates[i] = state;
			i++;
		}
		
		// The idle length rounded up widens the interval: a 1.2 s idle turns 5–10 into 7–11 whole
		// seconds, since int Range excludes the max.
		var gapTime = (int)Mathf.Ceil(animationStates[0].length);

		minIntervalTime += gapTime;
		maxIntervalTime += gapTime;

		// 初始化间隔时间
		NewIntervalTime();
	}
	
	// Update is called once per frame
	void FixedUpdate ()
	{
		// 动画条件
		if (gameTime > intervalTime && clipCount > 1)
		{
			// 过渡播放 - 【1.混合动画】
			var randomIdx = Random.Range(1, clipCount);
			
			// Index 1..clipCount-1 skips idle; the idle clip is queued to follow the variation.
			animation.CrossFade(animationStates[randomIdx].name);
			
			animation.CrossFadeQueued(animationStates[0].name);
			
			// 【2.复原】
			// 下轮播放
			NewIntervalTime();
			
			// 播放计数器初始化
			gameTime = 0;
		}
		
		gameTime += Time.deltaTime;
	}
	
	void NewIntervalTime ()
	{
		intervalTime = UnityEngine.Random.Range(minIntervalTime, maxIntervalTime);
	}
}
