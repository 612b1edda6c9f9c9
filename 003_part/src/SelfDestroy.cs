/*
 * Times a particle object: once destroyTime seconds pass after the creation stamp, it either
 * destroys itself after detaching and recycling Child, or hands itself back to ParticleEffectMgr.
 */
using UnityEngine;

public class SelfDestroy : MonoBehaviour
{
	[System.NonSerialized]
	public float destroyTime = 0;
	private float createTime;
	public bool isDestory = false;
	public Transform Child;
	string path = string.Empty;
	// Use this for initialization
	void Start ()
	{
		this.createTime = Time.time;
	}

	public void SetPathName(string name)
	{
		path = name;
	}
	public void SetParticel ()
	{
		this.destroyTime = 0;
		ParticleEffectMgr.SetParticle (path, this.gameObject.particleSystem);
	}

	public void SetCreateTime ()
	{
		this.createTime = Time.time;
	}
	// Update is called once per frame
	void Update ()
	{
		// A zero destroyTime disables the timer; e.g. createTime 10 and destroyTime 2 fire after
		// 12, and both branches reset it to 0.
		if (this.destroyTime != 0 && Time.time > this.createTime + this.destroyTime) {
			if (isDestory) {
				this.destroyTime = 0;
				if (this.Child != null) {
					this.Child.parent = null;
					this.Child.gameObject.GetComponent<SelfDestroy> ().SetParticel ();
				}
				Destroy (this.gameObject);
				
			} else {
				this.SetParticel ();
			}
		}
	}
}
