/*
 * Every fixed step a timer runs; once it passes the current interval, one random source is drawn
 * and, if idle, is optionally moved onto a random anchor's local transform and played, after which
 * a new random interval starts. A busy draw leaves the timer running, so another draw happens on
 * the next step.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 兄弟动画，随机播放控制
/// </summary>
public class ApParentRndLocator : MonoBehaviour
{
	public float timeIntervalMin = 1f; // 随机播放时间间隔最小值
	public float timeIntervalMax = 5f; // 随机播放时间间隔最大值
	public bool limitTimeInterval = true; // 限制播放时间，来源源动画clip的长度
	
	public List<GameObject> sources = new List<GameObject> (); // 进行动画播放的兄弟
	
	public bool useAnchor = true;
	public List<Transform> anchors = new List<Transform>();
	
	private float gameTime;

	/// <summary>
	/// The first play waits 3 seconds before any random interval is drawn.
	/// </summary>
	private float intervalTime = 3;

	private Transform target;
	private int anchorIdx;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		if (limitTimeInterval)
		{
			// Both bounds grow by the first source's clip length rounded up: a 2.3-second clip
			// turns the 1 to 5 range into 4 to 8, so a play is not retried before a clip could
			// finish.
			timeIntervalMin += (int)Mathf.Ceil(sources[0].animation.clip.length);
			
			timeIntervalMax += (int)Mathf.Ceil(sources[0].animation.clip.length);
		}
	}
	
	void FixedUpdate ()
	{
		if (gameTime > intervalTime)
		{
			if (useAnchor)
			{
				anchorIdx = UnityEngine.Random.Range(0, anchors.Count);
			}
			
			// 获取随机播放物件
			target = sources[UnityEngine.Random.Range(0, sources.Count)].transform;
			
			// 若当前播放结束
			if (!target.animation.isPlaying)
			{
				// 设置位置等状态
				if (useAnchor)
				{
					target.localPosition = anchors[anchorIdx].localPosition;
					target.localRotation = anchors[anchorIdx].localRotation;
					target.localScale = anchors[anchorIdx].localScale;
				}
				
				// 开始播放
				target.animation.Play();
				
				// 初始化状态
				gameTime = 0;
				intervalTime = UnityEngine.Random.Range(timeIntervalMin, timeIntervalMax);
			}
		}
		
		gameTime += Time.deltaTime;
	}
}
