/*
 * Toggles the debug console on click and registers a "DeletePlayer" console command, which calls
 * GM_DeletePlayer and returns a confirmation text.
 */
#define DEBUG_CONSOLE
using UnityEngine;

public class Button_Debug : MonoBehaviour {
	private int iIdx_ ;

	void Awake () {
		DebugConsole.RegisterCommand("DeletePlayer", GM_DeletePlayer);
	}
	
	void OnClick () {
		DebugConsole.IsOpen = !DebugConsole.IsOpen;
	}

	public object GM_DeletePlayer(params string[] args)
	{	
		NetworkCompleteFunction.Instance.GM_DeletePlayer();
		return "ReStart Game, Delete Player";
	}
}
