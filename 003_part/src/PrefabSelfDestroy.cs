using UnityEngine;

/// <summary>
/// Destroys its object destroyTime seconds after Start; 0 means never. OnDestroy always reports
/// prefabPath back to PrefabMgr.
/// </summary>
public class PrefabSelfDestroy : MonoBehaviour {
	public float destroyTime;
	public string prefabPath = string.Empty;
	private float createTime;
	// Use this for initialization
	void Start () {
		createTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// Time is measured from Start, not from AddComponent.
		if (destroyTime != 0 && Time.time > createTime + destroyTime) {
			GameObject.Destroy(this.gameObject);
		}
	}

	void OnDestroy(){
		PrefabMgr.NotisfyPrefabDestroy (prefabPath);
	}
}
