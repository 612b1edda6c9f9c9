/*
 * Lazily finds or creates one controller and uses it to pause the game by setting Time.timeScale
 * to 0, or to resume at a speed chosen by robot mode and the current scene name.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStateController : MonoBehaviour 
{
	private static GameStateController _instance = null;
	/// <summary>
	/// Looks first for any loaded instance, then reuses or creates the persistent
	/// "__ManagedGameObject__" host and adds the component to it.
	/// </summary>
	private static GameStateController Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = FindObjectOfType( typeof( GameStateController ) ) as GameStateController;
				
				if( _instance != null )
					return _instance;
				
				// Game obj
				GameObject obj = GameObject.Find( "__ManagedGameObject__" );
				if( obj == null )
				{
					obj = new GameObject( "__ManagedGameObject__" );
					DontDestroyOnLoad( obj );
				}
				
				_instance = obj.AddComponent( typeof ( GameStateController ) ) as GameStateController;
			}
			return _instance;
		}
	}
	
	
	//for change game speed
	private GameState gameState;
	private List<GameStateChangeCallback> callbackList;
	public static bool isRobot = false;
	/// <summary>
	/// The state starts as NORMAL, so CheckGameIsPause returns false until a pause is requested.
	/// </summary>
	private GameStateController()
	{
		gameState = GameState.NORMAL;
		callbackList = new List<GameStateChangeCallback>();
	}
	
	private void RegistGameStateChangeCallback( GameStateChangeCallback callback )
	{
		callbackList.Add( callback );
	}
	
	private void OnGameStatePaused()
	{
		gameState = GameState.PAUSED;
		Time.timeScale = 0;
	}
	
	/// <summary>
	/// Resume speed: 4 when isRobot is set, 1 in the scenes "NS01_00" and "NewPlayer", and 1.3
	/// everywhere else.
	/// </summary>
	private void OnGameStateBackToNormal()
	{
		gameState = GameState.NORMAL;
		if(isRobot)
		{
			Time.timeScale = 4;
		}
		else if ((SceneParticleMgr.instance.GetSceneName() == "NS01_00") ||(SceneParticleMgr.instance.GetSceneName() == "NewPlayer"))
		{
			Time.timeScale = 1;
		}
		else
		{
			Time.timeScale = 1.3f;
		}
	}
	
	public static void ControlGameStatePause( bool ToPaused )
	{
		if(ToPaused == true)
		{
			Instance.OnGameStatePaused();
		}
		else
		{
			Instance.OnGameStateBackToNormal();
		}
	}
	
	public static bool CheckGameIsPause()
	{
		return Instance.gameState == GameState.PAUSED;
	}
	
	
}
