/*
 * Queues load requests that arrive by direct call or through the two events registered with
 * EventSystemMgr, and serves all queued requests on the next Update with Resources.Load. Each
 * request is a dictionary whose keys are resource names, paired with the callback that receives
 * the loaded objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceMgr : Singleton<ResourceMgr> {
	
	public List< KeyValuePair< Dictionary<string, object >, OnResourceLoadFinishCallback > > ResourceQueue;
	private bool IsUpdated;
	
	private ResourceMgr ()
	{
		ResourceQueue = new List<KeyValuePair<Dictionary<string, object>, OnResourceLoadFinishCallback>>();
		RegisterEvent ();
	}
	
	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance ().RegisterEvent (Const.Event_Load_Single_File, this.LoadSingleFile);
		Singleton<EventSystemMgr>.instance ().RegisterEvent (Const.Event_Load_File_List, this.LoadFileList);		
	}
	
	public void LoadSingleFile( string eventName, object[] args )
	{
		// Event arguments must carry the name, or the name dictionary, at index 0 and the callback
		// at index 1.
		string ResourceName = ( string ) args[0];
		OnResourceLoadFinishCallback callback = ( OnResourceLoadFinishCallback ) args[1];
		LoadResource ( ResourceName, callback );
	}

	public void LoadFileList(string eventName, object[] args)
	{
		Dictionary< string, object> ResourceNameList = ( Dictionary< string, object> ) args[0];
		OnResourceLoadFinishCallback callback = ( OnResourceLoadFinishCallback ) args[1];
		LoadResource ( ResourceNameList, callback );
	}
	
	public void LoadResource( string ResourceName, OnResourceLoadFinishCallback callback )
	{
		Dictionary< string, object> newNameList = new Dictionary< string, object> ();
		// Update reads only the keys of a request.
		newNameList[ResourceName] = null;
		LoadResource ( newNameList, callback );
	}
	
	public void LoadResource( Dictionary< string, object > ResourceNameList, OnResourceLoadFinishCallback callback )
	{
		ResourceQueue.Add ( new KeyValuePair< Dictionary<string, object>, OnResourceLoadFinishCallback > ( ResourceNameList, callback ) );
	}
	
	public void Update ()
	{
		if ( ResourceQueue.Count == 0 )
		{
			return ;	
		}
		
		// Set while the loop runs, so a callback that calls Update again returns at once instead
		// of serving the same entries twice.
		if ( IsUpdated )
		{
			return ;	
		}
		
		// One dictionary serves every request in this pass: with requests {a} then {b}, the first
		// callback sees a, the second sees a and b, and both hold the same object.
		Dictionary< string, object > ResourceNameList = new Dictionary<string, object>();
		IsUpdated = true;
		int Count = ResourceQueue.Count;
		for ( int i = 0; i < Count; i++ )
		{
			KeyValuePair< Dictionary<string, object >, OnResourceLoadFinishCallback > Resource = ResourceQueue[i];
			foreach ( KeyValuePair< string, object > ResInfo in Resource.Key )
			{
				ResourceNameList[ResInfo.Key] = Resources.Load( ResInfo.Key );	
			}
			Resource.Value ( ResourceNameList );
		}
		
		// Requests added by a callback during the loop stay queued for the next Update.
		ResourceQueue.RemoveRange ( 0, Count );
		IsUpdated = false;
	}
}
