/*
 * Each frame, shows Target while the PetList new-tip flag is set and hides it otherwise, calling
 * SetActive only when the state changes.
 */
using UnityEngine;

public class PetBackpackNew : MonoBehaviour {

	public GameObject Target	;
	
	bool IsShow = true ;
	
	void Update ()
	{
		if ( !Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.PetList) && IsShow ) {
			IsShow = false ;
			NGUITools.SetActive(Target.gameObject, false);
			return ;
		}
		
		if ( Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.PetList) && !IsShow ) {
			IsShow = true ;
			NGUITools.SetActive(Target.gameObject, true);
			return ;
		}
	}
}
