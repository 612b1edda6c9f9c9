/*
 * Keeps per-scene and per-pet lists of asset names for particles, fly effects, music and a
 * SuperMan set, plus the current scene name, behind a static instance set in Awake. Scene maps are
 * keyed by scene name and pet maps by integer pet ID. Setters store the caller's List object
 * itself, and getters hand that same list back, so later edits by either side are seen by both.
 * OnDestroy empties every map but leaves the static instance set.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneParticleMgr : MonoBehaviour
{
	private Dictionary<string, List<string>> dSceneParticleMap = new Dictionary<string, List<string>>();
	private Dictionary<int, List<string>> dPetParticleMap = new Dictionary<int, List<string>>();

	private Dictionary<string, List<string>> dSceneFlyEffectMap = new Dictionary<string, List<string>>();
	private Dictionary<int, List<string>> dPetFlyEffectMap = new Dictionary<int, List<string>>();

	private Dictionary<string, List<string>> dSceneMusicMap = new Dictionary<string, List<string>>();
	private Dictionary<int, List<string>> dPetMusicMap = new Dictionary<int, List<string>>();

	private Dictionary<int, List<string>> dPetSuperManMap = new Dictionary<int, List<string>>();
    private string nowSceneName;
	public static SceneParticleMgr instance;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		dSceneParticleMap.Clear ();
		dPetParticleMap.Clear ();

		dSceneFlyEffectMap.Clear ();
		dPetFlyEffectMap.Clear ();

		dSceneMusicMap.Clear ();
		dPetMusicMap.Clear ();

		dPetSuperManMap.Clear ();
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException if the scene name is already present, so each scene
	/// can be registered only once while this instance lives; every other setter here follows the
	/// same rule.
	/// </summary>
	public void SetSceneParticleInfo(string scene_name, List<string> particles)
	{
		dSceneParticleMap.Add (scene_name, particles);
	}

	public void SetPetParticleInfo(int PetID, List<string> particles)
	{
		dPetParticleMap.Add (PetID, particles);
	}

	/// <summary>
	/// Returns null, not an empty list, for an unregistered scene, so callers must null-check; the
	/// other getters behave the same way.
	/// </summary>
	public List<string> GetScenesParticle(string scene_name)
	{
		if (dSceneParticleMap.ContainsKey (scene_name))
						return dSceneParticleMap [scene_name];
				return null;
	}

	public List<string> GetPetParticles(int PetID)
	{
		if(dPetParticleMap.ContainsKey(PetID))
			return dPetParticleMap[PetID];
		return null;
	}

	public void SetSceneFlyEffectInfo(string scene_name, List<string> particles)
	{
		dSceneFlyEffectMap.Add (scene_name, particles);
	}
	
	public void SetPetFlyEffectInfo(int PetID, List<string> particles)
	{
		dPetFlyEffectMap.Add (PetID, particles);
	}
	
	public List<string> GetScenesFlyEffect(string scene_name)
	{
		if (dSceneFlyEffectMap.ContainsKey (scene_name))
						return dSceneFlyEffectMap [scene_name];
				return null;
	}
	
	public List<string> GetPetFlyEffect(int PetID)
	{
		if(dPetFlyEffectMap.ContainsKey(PetID))
			return dPetFlyEffectMap[PetID];
		return null;
	}

	public void SetSceneMusicInfo(string scene_name, List<string> Musics)
	{
		dSceneMusicMap.Add (scene_name, Musics);
	}
	
	public List<string> GetScenesMusic(string scene_name)
	{
		if (dSceneMusicMap.ContainsKey (scene_name))
						return dSceneMusicMap [scene_name];
				return null;
	}

	public void SetPetMusicInfo(int PetID, List<string> particles)
	{
		dPetMusicMap.Add (PetID, particles);
	}
	
	public List<string> GetPetMusic(int PetID)
	{
		if(dPetMusicMap.ContainsKey(PetID))
			return dPetMusicMap[PetID];
		return null;
	}



	public void SetSuperManInfo(int PetID, List<string> particles)
	{
		dPetSuperManMap.Add (PetID, particles);
	}
	
	public List<string> GetSuperMan(int PetID)
	{
		if (dPetSuperManMap.ContainsKey (PetID))
						return dPetSuperManMap [PetID];
				return null;
	}

    /// <summary>
    /// Only stores the name; nothing in this class uses it to look up the maps above.
    /// </summary>
    public void SetSceneName(string name)
    {
        nowSceneName = name;
    }

    public string GetSceneName()
    {
        return nowSceneName;
    }
}
