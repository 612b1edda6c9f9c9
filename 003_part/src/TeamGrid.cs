/*
 * Makes this object's CenterChildIndex the active team for both the player and the team manager,
 * then recomposes and broadcasts the new team id.
 */
using UnityEngine;

public class	TeamGrid : MonoBehaviour 
{
	public void setProcessingTeamIndex()
	{
		//這使用於主畫面的戰隊進行切換
		Singleton<PlayerInfo>.instance ().TeamID =  PetTeamManager.instance.TempTeamID = GetComponent<CenterChildIndex> ().Index;
		PetTeamManager.instance.SetCompose (0, 0);
		Singleton<EventSystemMgr>.instance ().OnEvent (Const.Event_Update_UsingTeam, Singleton<PlayerInfo>.instance ().TeamID);
	}
}
