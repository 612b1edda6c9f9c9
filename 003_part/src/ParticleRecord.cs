/*
 * MonoBehaviour that stores a particle index and a reference to an attached GameObject. The
 * reference is set back to null when the component is destroyed.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ParticleRecord : MonoBehaviour
{
	[NonSerialized] public int particleIndex;
	[NonSerialized] public GameObject attachGameObject;

	public ParticleRecord()
	{
		particleIndex = 0;
		attachGameObject = null;
	}

	private void Start()
	{
	
	}

	private void Update()
	{
	
	}
	
	private void OnDestroy()
	{
		attachGameObject = null;
	}
}
