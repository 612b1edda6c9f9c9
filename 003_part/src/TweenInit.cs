/*
 * Each time the object is enabled, every TweenPosition and TweenScale on it is reset to its start
 * and played forward.
 */
using UnityEngine;

public class TweenInit : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable()
	{
		TweenPosition[] mytweenpositions = this.gameObject.GetComponents<TweenPosition>() as TweenPosition[];
		foreach(TweenPosition iTemp in mytweenpositions)
		{
			iTemp.Reset();
			iTemp.Play(true);
		}

		TweenScale[] mytweenscale = this.gameObject.GetComponents<TweenScale>() as TweenScale[];
		foreach(TweenScale iTemp in mytweenscale)
		{
			iTemp.Reset();
			iTemp.Play(true);
		}
	}
}
