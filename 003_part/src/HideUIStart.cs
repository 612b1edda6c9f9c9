/*
 * Turns on the objects in HideUIList in Awake so their own setup runs, indexes them by name, and
 * turns them off again in Start. GetHideUIByName returns null for unknown names, and when names
 * repeat the last object wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class HideUIStart : MonoBehaviour {
	
	public GameObject[] HideUIList;
	
	private Dictionary<string, GameObject> UIList;
	
	// Use this for initialization
	void Awake () {
		UIList = new Dictionary<string, GameObject>();
		
		//一些要隱藏的UI,需要先開啟將物件先實做出來
		foreach(GameObject go in HideUIList){
			NGUITools.SetActive(go, true);
			UIList[go.name] = go;
		}
	}
	
	// Use this for initialization
	void Start () {
		//設為關閉
		foreach(GameObject go in HideUIList){
			NGUITools.SetActive(go, false);
		}
	}
	
	public GameObject GetHideUIByName(string Name)
	{	
        if (!UIList.ContainsKey(Name)) return null;
		return UIList[Name];
	}
	
	void OnDestroy()
	{
		UIList.Clear();
	}
}
