/**
 * ç§»é¤ç¹å¾è®°å½åå¨
 */
using UnityEngine;

public class MovingObjectRecord : MonoBehaviour {
	//å¨ç¹å¾è®°å½map->movingParticleRecordä¸­ç­éæ¶éè¦çç´¢å¼
	public int recordIndex;
	//è·èèµ·ç¹å°ç»ç¹çä»ç©ç¹å¾
	public GameObject attachGameObject;
	/// <summary>
	/// Unity builds components itself, so these values only set the defaults.
	/// </summary>
	public MovingObjectRecord()
	{
		recordIndex = 0;
		attachGameObject = null;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
