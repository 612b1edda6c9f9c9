using UnityEngine;

/// <summary>
/// 播放自己的闲置动画，dist控制，适用于相同动画不同时间播放处理
/// </summary>
[RequireComponent(typeof(Animation))]
public class ApSelfIntervalPlay : MonoBehaviour
{
	public int minIntervalTime; // 最小动画播放间隔
	public int maxIntervalTime; // 最大动画播放间隔

	int intervalTime; // 播放器
	float gameTime; // 独立计数器

	// Use this for initialization
	void Start ()
	{
		// Adds the clip length rounded up so the gap exceeds the clip; int Range excludes the max,
		// so equal min and max always give min.
		minIntervalTime += (int)Mathf.Ceil(animation.clip.length);
		maxIntervalTime += (int)Mathf.Ceil(animation.clip.length);
		
		// 初始化间隔时间
		NewIntervalTime();
	}
	
	// Update is called once per frame
	void Update ()
	{	
		// 动画条件
		if (gameTime > intervalTime && !animation.isPlaying)
		{
			// 动画播放
			animation.Play();
			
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
