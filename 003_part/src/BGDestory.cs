using UnityEngine;

/// <summary>
/// 銷毀追隨背景上背景材質
/// </summary>
public class BGDestory : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnDestroy()
   {
	   // The UITexture's material is destroyed with this object; this expects the component and
	   // its material to be present.
	   DestroyImmediate(gameObject.GetComponent<UITexture>().material);
   }
}
