/*
 * Gives each target's default clip a second name, "Copy", and after a random whole-second delay
 * per target cross-fades to it, so the same looping clip runs out of step across targets.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 同时播放 目标兄弟动画
/// </summary>
public class ApParentBreakSync : MonoBehaviour
{
	public List<GameObject> targets = new List<GameObject>(); // 被修改兄弟

	public int timeRange = 10;
	public bool autoPlay = true;

	// Use this for initialization
	void Start ()
	{
		foreach (var target in targets)
		{
			target.animation.playAutomatically = autoPlay;
			target.animation.wrapMode = WrapMode.Loop;
			
			// 复制动画
			target.animation.AddClip(target.animation.clip, "Copy");
			
			// Integer Random.Range excludes its upper bound, so timeRange 10 gives delays of 1 to
			// 9 seconds.
			StartCoroutine(PlayAnim(target.animation, UnityEngine.Random.Range(1, timeRange)));
		}
	}
	
	private IEnumerator PlayAnim (Animation anim, int time)
	{
		yield return new WaitForSeconds(time);
		
		anim.CrossFade("Copy");
	}
}
