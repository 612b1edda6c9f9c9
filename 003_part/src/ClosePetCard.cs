/*
 * On click, asks the parent to close the pet card and posts a close event. It does neither when
 * ShowNewPet is missing or is waiting to take a picture.
 */
using UnityEngine;

public class ClosePetCard : MonoBehaviour {

	void OnClick() {
        if( ShowNewPet.Instance == null || ShowNewPet.Instance.getWaitingTakePicture() ) {
            return;
        }
		gameObject.transform.parent.SendMessage ("closeUI", 0.1f );
		
		Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_Close_Pet_Card );
	}
}
