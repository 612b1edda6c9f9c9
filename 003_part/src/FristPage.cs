/*
 * Runs the title screen: it keeps the tap-to-start prompt hidden until login has succeeded and the
 * create-role check has answered, then sets the scene to open on click (sc001 if a role exists,
 * otherwise CreateRole). Readiness can arrive on three paths: already known in Awake, via the two
 * registered events, or via the WaitLogin coroutine polling every 0.1 s. Any of these may be the
 * one that calls setActive(true). Awake also creates, just once, a persistent PetTeamMgr object
 * that carries the shared manager components.
 */
using UnityEngine;
using System.Collections;

public class FristPage : MonoBehaviour {
	
	int Stage;
	
	public GameObject TapToStart;
	
	GameObject Pig;
	GameObject Dragon;
	GameObject WaterMonster;
	GameObject Monkey;
	
	public GameObject DynamicWord;
	
	string ScName = string.Empty;
	
	bool bGet_Server_Info;
	bool bHasCheckedCreateRole;
	
	void OnDestroy()
	{
		TapToStart = null;
		Pig = null;
		Dragon = null;
		WaterMonster = null;	
		Monkey = null;
		
		DynamicWord = null;
	}
	
	// Use this for initialization
	void Awake () 
	{        
		LoadingMgr.instance();

		// The prompt stays hidden until both bGet_Server_Info and bHasCheckedCreateRole are true.
		setActive(false);
		
		Stage = 0;
		
		// The lookup by name stops returning to this scene from adding a second manager object;
		// DontDestroyOnLoad keeps it across scene loads.
		if(GameObject.Find("PetTeamMgr") == null)
		{
			GameObject PetTeamMgr = new GameObject();
			
			PetTeamMgr.name = "PetTeamMgr";
			
			PetTeamMgr.AddComponent<PetTeamManager>();
			PetTeamMgr.AddComponent<ProcessingInfo>();
			PetTeamMgr.AddComponent<TreasureNPCMgr>();
			PetTeamMgr.AddComponent<BattleInfoMgr>();
            PetTeamMgr.AddComponent<ResourceUpdate>(); 
			
			DontDestroyOnLoad(PetTeamMgr);
		}     

		if(LoginController.Instance.CheckLoginResult())
		{
			bGet_Server_Info = true;
		}
		else
		{
			EventSystemMgr.instance().RegisterEvent(Const.Event_Send_Server_Info, Get_Server_Info);
		}
	
		// The answer is read back later through NetworkConst's bHasCheckedCreateRole and
		// bIsCreatedRole flags.
		PataponNetwork.instance().Net_CheckCreateRole();
		
		if(NetworkConst.Instance.bHasCheckedCreateRole)
		{
			if(NetworkConst.Instance.bIsCreatedRole)
			{
				ScName = "sc001";
			}
			else
			{
				ScName = "CreateRole";
			}
			
			bHasCheckedCreateRole = true;
		}
		else
		{
            EventSystemMgr.instance().RegisterEvent(Const.Event_Checked_Create_Role, Checked_Create_Role);
		}
		
		// Both results were already known at this point, so the prompt can show at once.
		if(bGet_Server_Info && bHasCheckedCreateRole)
		{
			setActive(true);
		}
	}	
	
	/// <summary>
	/// The default parameters match the event callback signature. The flag is set only if login has
	/// really succeeded.
	/// </summary>
	void Get_Server_Info(string eventName = "", object[] args = null)
	{
		if(LoginController.Instance.CheckLoginResult())
		{
			bGet_Server_Info = true;
			if(bHasCheckedCreateRole)
			{
				setActive(true);
			}
		}
	}
	
	/// <summary>
	/// Runs the same decision as Awake once the check result arrives, and shows the prompt only if
	/// login is also done.
	/// </summary>
	void Checked_Create_Role(string eventName = "", object[] args = null)
	{
		if(NetworkConst.Instance.bHasCheckedCreateRole)
		{
			if(NetworkConst.Instance.bIsCreatedRole)
			{
				ScName = "sc001";
			}
			else
			{
				ScName = "CreateRole";
			}
			
			bHasCheckedCreateRole = true;
			if(bGet_Server_Info)
			{
				setActive(true);
			}
		}
	}
	
	void LogInNetWorkProcess(string eventName, params object[] args)
	{
		// args[0] is the network call name, and for "CheckCreateRole" args[1] holds the bool
		// result.
		string NetworkCode = (string)args[0];
		
		switch(NetworkCode)
		{
			case "CheckCreateRole":
			{
				if((bool)(args[1]))
				{
					SceneMgrEX.instance().LoadLevel("sc001", null);
				}
				else
				{
					SceneMgrEX.instance().LoadLevel("CreateRole", null);
				}
			}
			break;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// This is the polling fallback that runs alongside the event handlers.
		StartCoroutine(WaitLogin());

        MusicMgr.instance.DownLoadMusic("PW_Music_Startsong.mp3", DownLoadMusic);
	}

    void DownLoadMusic(object MusicObj, object UserData)
    {
        // A new AudioSource is added on every callback and set to loop the title song.
        AudioSource TitleMusic = this.gameObject.AddComponent<AudioSource>();
        AudioClip AC = MusicObj as AudioClip;
        Debug.Log("AC is " + AC);
        TitleMusic.clip = AC;
        TitleMusic.loop = true;
        TitleMusic.Play();
    }
	
	private IEnumerator WaitLogin()
	{
		while(!LoginController.Instance.CheckLoginResult())
		{
			yield return new WaitForSeconds(0.1f);	
		}
		
		// The role check is sent again once login is confirmed, then polled until its flag is set.
		PataponNetwork.instance().Net_CheckCreateRole();
		
		while(!NetworkConst.Instance.bHasCheckedCreateRole)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		
		if(NetworkConst.Instance.bIsCreatedRole)
		{
			ScName = "sc001";
		}
		else
		{
			ScName = "CreateRole";
		}
		
		setActive(true);  
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Shows a pending login error on the prompt label, then clears it so it is shown only
		// once.
		if(LoginController.Instance.GetErrorString() != string.Empty)
		{
			TapToStart.GetComponent<UILabel>().text = LoginController.Instance.GetErrorString();
            NGUITools.SetActive(TapToStart, true);
			LoginController.Instance.SetErrorString(string.Empty);
		}
	}
	
	void OnClick()
	{
		// ScName stays empty until a role-check result is known, so earlier clicks do nothing.
		if(ScName != string.Empty)
		{
			SceneMgrEX.instance().LoadLevel(ScName, null);
		}
	}
	
	void setActive(bool Active)
	{
		// Without a TapToStart object nothing is toggled, including DynamicWord.
		if(TapToStart == null)
			return;
		
		TapToStart.SetActive(Active);
		
		if(DynamicWord != null)
			DynamicWord.SetActive(Active);
	}
}
