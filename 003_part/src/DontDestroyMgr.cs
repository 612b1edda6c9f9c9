/*
 * Creates, when none is found by name, one persistent PetTeamMgr object carrying the pet team,
 * processing, treasure, battle-info and resource-update components, and keeps it across scene
 * loads. Awake subscribes NewPlayer and raises the event at once when the new-player state is 0 to
 * 31 and team and pet book data are loaded.
 */
using UnityEngine;

public class DontDestroyMgr : MonoBehaviour {
	
	public Object TeachProcessOBJ;
	private int EventNewPlayerID = 0;
	
	void OnDestroy()
	{
		Singleton<EventSystemMgr>.instance().CancelEvent(EventNewPlayerID);
		TeachProcessOBJ = null;
	}
	
    void Awake()
    {     
        if( GameObject.Find("PetTeamMgr") == null )
		{
			GameObject go = new GameObject();
			go.AddComponent<PetTeamManager>();
			go.AddComponent<ProcessingInfo>();
			go.AddComponent<TreasureNPCMgr>();
			go.AddComponent<BattleInfoMgr>();
			go.AddComponent<ResourceUpdate>();
			
            DontDestroyOnLoad(go);
            go.name = "PetTeamMgr";
        }
		
		EventNewPlayerID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_NewPlayer,NewPlayer);
		
		if(Singleton<PlayerInfo>.instance().NewPlayerState > -1 && 
		   Singleton<PlayerInfo>.instance().NewPlayerState < 32 && 
			PetTeamManager.instance.TeamSetDone == true &&
			Singleton<PetBookMgr>.instance().LoadComplete == true)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_NewPlayer);
		}
	}
	
	void NewPlayer(string eventName, params object[] args)
	{
		GameObject go = MonoBehaviour.Instantiate(TeachProcessOBJ) as GameObject;
		
		if( GameObject.Find("TeachProcess(Clone)") == null)
		{
			go.SetActive(true);
			
			// Parents the overlay under Camera2D's Panel at z -530 with unit scale, then sends it
			// the current new-player step.
			go.transform.parent = GameObject.Find("Camera2D").transform.FindChild("Panel").transform;
			
			go.transform.localPosition = new Vector3(0,0,-530);
			go.transform.localScale = new Vector3(1, 1, 1);
			
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_To_Step, Singleton<PlayerInfo>.instance().NewPlayerState);
		}
	}
}
