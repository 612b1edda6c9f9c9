using UnityEngine;

public class AnimatorCtrl : MonoBehaviour 
{
    public Animator controlAnimator;
    // Use this for initialization
    void Start () 
    {
    
    }
    
    // Update is called once per frame
    void Update () 
    {
    
    }
    
    /// <summary>
    /// The Animator only runs while some camera renders this object, which saves work on characters
    /// off screen.
    /// </summary>
    void OnBecameVisible() {
        controlAnimator.enabled = true;
    }
    
    void OnBecameInvisible() {
        controlAnimator.enabled = false;
    }
    
}
