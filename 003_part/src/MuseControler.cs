/*
 * Passes a fresh LC value from the game service back to the game through Unity's Update loop.
 * Setting updateLCFlag makes the next Update request a new LC using the stored session key and
 * OTP. GetLCCompleted then stores the result and raises gotLCFlag, and a later Update hands LC to
 * sessionKeyCallback. Awake registers that handler and keeps the object alive across scene loads.
 */
using UnityEngine;

public class MuseControler : MonoBehaviour
{
	private static MuseControler mInstance;
	private bool updateLC;
	private bool gotLC;
	private string LC;
 
 	private muse.Muse.UpdateSessionKeyCallback msessionKeyCallback;
 
 	public muse.Muse.UpdateSessionKeyCallback sessionKeyCallback
	{
		get{ return this.msessionKeyCallback; }
		set{ this.msessionKeyCallback = value; }
	}
 
	public bool updateLCFlag
	{
		get{ return this.updateLC; }
		set{ this.updateLC = value; }
	}
 
	public bool gotLCFlag
	{
		get{ return this.gotLC; }
		set{ this.gotLC = value; }
	}
 
	public static MuseControler instance()
	{
		return mInstance;
	}
 
	void Awake()
	{
		updateLC = false;
		gotLC = false;
		mInstance = this;
		
		WebServices.Instance.mGameService.CBToGetNewLCCompletedEX += GetLCCompleted;
		
		GameObject.DontDestroyOnLoad(this);
	}
 
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(this.updateLCFlag == true)
		{
			Debug.Log("updateLC start");
			this.updateLCFlag = false;
			
			//取得連線後須立刻取得下次的LC
			WebServices.Instance.mGameService.CBToGetNewLCAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
		}
		if(this.gotLCFlag == true)
		{
			Debug.Log("updateLC finish");
			this.gotLCFlag = false;
			
			// sessionKeyCallback must be assigned before any result arrives, because invoking an
			// unassigned delegate throws.
			this.sessionKeyCallback(LC);
		}
	}
	
	public void GetLCCompleted(int errCode, object result, object userObject)
	{
		Debug.Log("GetLCCompleted");
		LC = (string)result;
		gotLCFlag = true;
	}
}
