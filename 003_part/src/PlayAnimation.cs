/*
 * At start, plays the named clip on this object's Animation. With no name, it loops the default
 * clip instead. If the object has no Animation component, nothing happens.
 */
using UnityEngine;

public class PlayAnimation : MonoBehaviour {
    public string AnimationName;
	// Use this for initialization
	void Start () {

        Animation ani = gameObject.GetComponent<Animation>();
        if (ani != null)
        {
            if (AnimationName == string.Empty)
            {
                ani.wrapMode = WrapMode.Loop;
                ani.Play();
            }
            else
            {
                ani.Play(AnimationName);
                
            }
        }
	
	}
	
}
