/*
 * Fades the alpha of the "_Color" on the child skinned mesh's material between 0 and 1, starting
 * at full or zero alpha per visibleOnStart, and toggles it again after each random wait.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 用来解决需要，物体的消亡与出现伪效果。
/// 简单迎合法，为health floating
/// </summary>
public class ShaderTransparentAnimator : MonoBehaviour
{
	public bool visibleOnStart; // 初始状态
	public int minIntervalTime = 5; // 最小动画播放间隔
	public int maxIntervalTime = 15; // 最大动画播放间隔
	public float fadeSpeed = 1f; // shader 消亡速度因子
	
	float goalValue = 1f;
	
	float intervalTime; // 播放器
	float gameTime; // 独立计数器
	
	bool isFading; // 是否正在FADE
	bool isVisible; // 是否可见
	
	SkinnedMeshRenderer renderer;
	
	Material material;

	Color origColor;
	
	// Use this for initialization
	void Start ()
	{
		renderer = GetComponentInChildren<SkinnedMeshRenderer>();
		// Reading renderer.material gives this renderer its own material instance, so the fade
		// does not touch other objects using the shared material.
		material = renderer.material;
		
		// 记录原始值状态
		origColor = GetMaterialColor();
		
		if (visibleOnStart)
		{
			setTransparent(1);
		}
		else
		{
			setTransparent(0);
		}
		
		// 初始化间隔时间
		NewIntervalTime();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// 动画条件
		if (gameTime > intervalTime && !isFading)
		{
			// 动画播放
			isFading = true;
			
			if (isVisible)
			{
				goalValue = 0;
			}
			else
			{ 
				goalValue = 1;
			}
			
			// isFading is set before the coroutine starts so later frames do not launch a second
			// fade.
			StartCoroutine(fadeProcess());
		}
		
		gameTime += Time.deltaTime;
	}
	
	private IEnumerator fadeProcess ()
	{
		var _time = 0f;
		// SmoothStep clamps its third argument, so once _time reaches 1 it returns exactly
		// goalValue and the loop ends; with fadeSpeed 1 a fade takes about one second.
		while (GetMaterialColor().a != goalValue)
		{
			_time += Time.deltaTime * fadeSpeed;
			// Abs(goalValue - 1) is the start alpha: goal 0 fades from 1, goal 1 from 0.
			setTransparent(Mathf.SmoothStep(Mathf.Abs(goalValue - 1), goalValue, _time));
			
			yield return null;
		}
		
		// 下轮播放
		isFading = false;
		isVisible = !isVisible;
		NewIntervalTime();
		
		// 播放计数器初始化
		gameTime = 0;
	}
	
	void NewIntervalTime ()
	{
		// Integer Random.Range excludes the maximum, so the defaults give 5 to 14 seconds.
		intervalTime = UnityEngine.Random.Range(minIntervalTime, maxIntervalTime);
	}
	
	void setTransparent (float _value)
	{
		material.SetColor("_Color", new Color(origColor.r, origColor.g, origColor.b, _value));
	}
	
	Color GetMaterialColor ()
	{
		return material.GetColor("_Color");
	}
}
