/*
 * Parks the object at a hidden position, then after a random sleep places it just off one side of
 * the screen through the camera named "BattleMainCamera" and moves and spins it every frame. When
 * it goes invisible after crossing more than a screen width, it returns to the parked position and
 * the sleep timer restarts.
 */
using UnityEngine;

/// <summary>
/// 自移动飘浮物 汽球，肥皂，百合花等
/// Ap = asset parent
/// </summary>
public class ApSelfFloating : MonoBehaviour
{
	public float birthPosYMinPercent;
	public float birthPosYMaxPercent;
	public float birthPosZMin;
	public float birthPosZMax;
	
	public Vector3 directionVectorMin = new Vector3(0.5f, 0, 0); // 方向随机最小值
	public Vector3 directionVectorMax = new Vector3(1, 0, 0); // 方向随机最大值

	public float movementSpeed = 1.0f; // 移动速度
	public Vector3 rotationSpeed = new Vector3(1, 0, 0); // 自转朝向，速度参数
	
	public float sleepTimeMin = 1f; // 休息时间属性，最小值
	public float sleepTimeMax = 5f; // 休息时间属性，最大值

	int safeMargin = 100;
	Vector3 sleepingPos = new Vector3 (0, -200, -100);

	// 状态机控制变量
	bool isSleeping = true; // 控制位置刷新
	
	/// <summary>
	/// Drawn once in Start and reused for every later sleep.
	/// </summary>
	float sleepTime; // 睡眠器
	
	Vector3 directionVector;
	
	float gameTime; // 独立计数器

	float recordBirthPosX;

	// 镜头
	Camera camera;

	// Use this for initialization
	void Start ()
	{
		camera = GameObject.Find("BattleMainCamera").GetComponent<Camera>();
		
		// 初始化位置(专用room)
		transform.position = sleepingPos;
		
		// 初始化休息时间
		newSleepTime();
		
		// 随机朝向
		directionVector = newDirectionVector();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isSleeping)
		{
			// The spawn side comes from the direction held before this step; the direction drawn
			// right after it is the one used for movement.
			if (gameTime > sleepTime)
			{
				// 结束睡眠
				isSleeping = false;
				
				// 开始飘浮
				transform.position = NewBirthPos(directionVector);
				
				// 计算朝向
				directionVector = newDirectionVector();
			}
		}
		else
		{
			// Moves a fixed distance per frame, not per second, so travel speed follows the frame
			// rate.
			transform.position += directionVector * movementSpeed;

			transform.Rotate(rotationSpeed);
		}

		gameTime += Time.deltaTime;
	}

	// 休息时间
	void newSleepTime ()
	{
		sleepTime = UnityEngine.Random.Range(sleepTimeMin, sleepTimeMax);
	}

	// 脱屏即进入休眠状态
	void OnBecameInvisible ()
	{
		// Measured in screen pixels from the spawn X. With Screen.width 1280 and a spawn at -100,
		// the object only sleeps once its screen X passes 1180, so going invisible while still off
		// the spawn edge is ignored.
		var deltaX = Mathf.Abs(recordBirthPosX - camera.WorldToScreenPoint(transform.position).x);
		if (deltaX > Screen.width)
		{
			// 睡眠
			transform.position = sleepingPos;

			isSleeping = true;

			gameTime = 0;
		}
	}

	Vector3 NewBirthPos (Vector3 direction)
	{
		float origX = 0;

		// A rightward direction spawns 100 pixels left of the screen, otherwise 100 pixels past
		// its right edge; with the default x range 0.5 to 1 it is always the left.
		if (direction.x > 0)
		{
			origX = safeMargin * -1;
		}
		else
		{
			origX = Screen.width + safeMargin;
		}

		recordBirthPosX = origX;

		// Height is a fraction of screen height, e.g. 0.5 on a 720-pixel screen gives 360; the Z
		// value is the distance from the camera used by ScreenToWorldPoint.
		var posY = UnityEngine.Random.Range(birthPosYMinPercent, birthPosYMaxPercent) * Screen.height;
		var posZ = UnityEngine.Random.Range(birthPosZMin, birthPosZMax);

		return camera.ScreenToWorldPoint(new Vector3(origX, posY, posZ));
	}
	
	float getScreenPosX(float v)
	{
		return camera.ScreenToWorldPoint(new Vector3(v, 0, 0)).x;
	}
	
	Vector3 newDirectionVector ()
	{
		var result = new Vector3(UnityEngine.Random.Range(directionVectorMin.x, directionVectorMax.x)
		                         , UnityEngine.Random.Range(directionVectorMin.y, directionVectorMax.y)
		                         , UnityEngine.Random.Range(directionVectorMin.z, directionVectorMax.z));
		
		
		return result;
	}
}
