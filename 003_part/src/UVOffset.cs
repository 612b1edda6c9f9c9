/*
 * Scrolls the renderer's _MainTex offset along one axis every frame: horizontally unless vertical
 * is set, and negated when inverse is set.
 */
using UnityEngine;

[RequireComponent (typeof (Renderer))]
public class UVOffset: MonoBehaviour {		
	
	public float speed;
	public bool inverse;
	public bool vertical;
	
	private float offset = 0;	
	
	private int inverseFactor = 1;
	void Start () 
	{				
		if(inverse)
			inverseFactor = -1;
	}
	
	void Update () 
	{
			
		// Adds 0.01 × speed each frame, so the rate follows the frame rate, and wraps to 0 at 1.
		offset +=  0.01f * speed;
		if(offset >= 1)
			offset = 0;
		
		if(vertical)
			renderer.material.SetTextureOffset("_MainTex",new  Vector2(0, offset * inverseFactor));
		else 
			renderer.material.SetTextureOffset("_MainTex",new  Vector2(offset * inverseFactor, 0));		
	}
}
