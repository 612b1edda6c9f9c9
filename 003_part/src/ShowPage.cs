/*
 * Shows a pet model when the page is enabled. OnEnable clears any old "ShowModel" child and
 * requests the current pet's prefab, and PrefabLoadCompleted instantiates and poses it under this
 * transform. If ProcessingInfo's BackPage is named "UI_PartnerComposite1", Black is dimmed, a
 * particle is attached, and ShowComposite restores Black and enables Click_To_Continue after
 * ShowTime seconds. Otherwise ShowEvolution loads the Evolution_ID model, PrefabLoadCompleted2
 * swaps it in, and ShowEvolution2 plays sound and a particle before hiding the page. AvatarPet and
 * Black are shared across these steps.
 */
using UnityEngine;
using System.Collections;

public class ShowPage : MonoBehaviour {
	private GameObject AvatarPet;
	private UISlicedSprite Black;
    public UILabel Click_To_Continue;
	private int ShowTime = 3;
	
	void OnDestroy()
	{
		AvatarPet = null;
		Black = null;
		Click_To_Continue = null;
	}
	
	void OnEnable()
	{
        // remove any top level gameobject parented to us so we can clear it out.
        Transform tranOldDoll = transform.FindChild("ShowModel");
        if(tranOldDoll != null)
        {
            DestroyImmediate(tranOldDoll.gameObject);
        }
		
        // The pet's table ID is passed as userState so the load callback can read its row again;
        // PetUID must be a key of PetDict or the lookup throws.
        int nPetTableID = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID;
		string PrefabName = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", nPetTableID);
		PetModelMgr.instance().getPetPrefab(new System.Collections.Generic.List<string>() {PrefabName}, nPetTableID,PrefabLoadCompleted);
	}
	
	private void PrefabLoadCompleted(System.Collections.Generic.Dictionary<string, Object> PetDataMap, object userState)
	{
		int Pet_Table_ID = System.Convert.ToInt32(userState);
		string PrefabName = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", Pet_Table_ID);
		// If the prefab did not load, the method returns before any model, sound or coroutine
		// starts, so the page stays up with nothing shown.
		if(null == PetDataMap[PrefabName])
		{
			return;
		}

		if (ProcessingInfo.instance.BackPage.name == "UI_PartnerComposite1" && MusicMgr.instance.MusicIsOn())
		{
            MusicMgr.instance.DownLoadMusic("PW_UI_Petup.mp3"
                , DownLoadMusic
            );
		}
		
        // The scale factor is Pet_Cam_Body times 1.5, so a value of 2 gives a uniform scale of 3.
        float Ratio = EntityManager.Instance.PetTable.ReadField_AsFloat("Pet_Cam_Body", Pet_Table_ID) * 1.5f;
        int Torque = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Cam_Rotation", Pet_Table_ID);
		AvatarPet = Instantiate(PetDataMap[PrefabName]) as GameObject;
		if (null != AvatarPet)
		{
			AvatarPet.name = "ShowModel";
            // Turns the model about the world origin by Pet_Cam_Rotation minus 90 degrees: a value
            // of 90 leaves it unturned, and 180 gives a quarter turn.
            AvatarPet.transform.RotateAround(Vector3.zero, Vector3.up, Torque - 90);
			AvatarPet.transform.localScale = new Vector3(Ratio, Ratio, Ratio);
			AvatarPet.transform.localPosition = new Vector3(0, -0.3f, -1.5f);
			AvatarPet.transform.parent = this.transform;
            // The root's SphereCollider is destroyed immediately, so the GetComponentInChildren
            // call on the next line, which also searches the root, reaches a collider on a child.
            DestroyImmediate(AvatarPet.GetComponent<SphereCollider>());
            DestroyImmediate(AvatarPet.transform.GetComponentInChildren<SphereCollider>());
		}

        if (ProcessingInfo.instance.BackPage.name == "UI_PartnerComposite1")
        {
            if (null != AvatarPet)
            {
                // This is set after parenting, so the offset is relative to this transform.
                AvatarPet.transform.localPosition = new Vector3(-88.0f, -172.0f, -200.0f);
                if (Black == null)
                {
                    Black = transform.FindChild("Black").GetComponent<UISlicedSprite>();
                }
                Black.alpha = 0.5f; 
		        ParticleEffectMgr.ShowAttachedParticle("P_stg_Consolidate_01_01", AvatarPet, ShowTime);
            }
            // A coroutine cannot run on an inactive object; if this is skipped, Black stays dimmed
            // and the label stays hidden.
            if (gameObject.activeInHierarchy && gameObject.activeSelf)
            {
                StartCoroutine(ShowComposite());
            }
            Click_To_Continue.enabled = false;
        }
        else
        {
            StartCoroutine(ShowEvolution(EntityManager.Instance.PetTable.ReadField_AsInt("Evolution_ID", Pet_Table_ID)));
        }
	}

    /// <summary>
    /// When no AudioSource exists, one is added with loop and playOnAwake off, but the clip plays
    /// through NGUITools.PlaySound; later calls reuse the added source. OnDisable removes the
    /// source, so each showing starts on the first branch.
    /// </summary>
    private void DownLoadMusic(object MusicObj, object UserData)
    {
        AudioSource audio = gameObject.GetComponent<AudioSource>();
        AudioClip clip = MusicObj as AudioClip;
        if (audio == null)
        {
            audio = gameObject.AddComponent<AudioSource>();
            audio.loop = false;
            audio.playOnAwake = false;
            NGUITools.PlaySound(clip, 1.0f, 1.0f);
        }
        else
        {
            audio.clip = clip;
            audio.Play();
        }
    }
	
	private IEnumerator ShowComposite()
	{
        transform.parent.GetComponent<CompositePage>().NumberRun();
		yield return new WaitForSeconds(ShowTime);
		
        if (Black == null)
        {
            Black = transform.FindChild("Black").GetComponent<UISlicedSprite>();
        }
        if (Black != null)
        {
		    Black.alpha = 0;
        }
        Click_To_Continue.enabled = true;
	}
	
	/// <summary>
	/// Destroys the model, hides the page and has the parent CompositePage close its Black overlay.
	/// If the pet's LV equals its Max_Lv value, it raises the system choice message with the
	/// "ToEvolutionPage" tag.
	/// </summary>
	public void Close()
	{
		DestroyImmediate(AvatarPet);
		AvatarPet = null;
		gameObject.SetActive(false);
        
        transform.parent.GetComponent<CompositePage>().CloseBlack();

        PetData CurPetData = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
        if (CurPetData.LV == EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", CurPetData.ID))
        {
            string str1 = string.Format(StringMap.instance().Get("Msg_Go_To_EvolutionPage"));
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,
                new object[] {
					str1, 
					"ToEvolutionPage"
				}
                );
        }
	}
	
	private IEnumerator ShowEvolution(int Evolution_ID)
	{
		// ShowTime / 2 is integer division, so with ShowTime of 3 the wait is 1 second, not 1.5.
		yield return new WaitForSeconds(ShowTime/2);
		string PrefabName = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", Evolution_ID);
		PetModelMgr.instance().getPetPrefab(new System.Collections.Generic.List<string>() {PrefabName}, Evolution_ID,PrefabLoadCompleted2);
	}
	
	private void PrefabLoadCompleted2(System.Collections.Generic.Dictionary<string, Object> PetDataMap, object userState)
	{
		int Pet_Table_ID = System.Convert.ToInt32(userState);
		string PrefabName = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", Pet_Table_ID);

        float Ratio = EntityManager.Instance.PetTable.ReadField_AsFloat("Pet_Cam_Body", Pet_Table_ID) * 1.5f;
        int Torque = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Cam_Rotation", Pet_Table_ID);
		// The earlier model is destroyed before the evolved one is created, so only one ShowModel
		// child exists.
		DestroyImmediate(AvatarPet);
		AvatarPet = null;
		AvatarPet = Instantiate(PetDataMap[PrefabName]) as GameObject;
		if (null != AvatarPet)
		{
			AvatarPet.name = "ShowModel";
            AvatarPet.transform.RotateAround(Vector3.zero, Vector3.up, Torque - 90);
			AvatarPet.transform.localScale = new Vector3(Ratio, Ratio, Ratio);
			AvatarPet.transform.localPosition = new Vector3(0, -0.3f, -1.5f);
            AvatarPet.transform.parent = this.transform;
            DestroyImmediate(AvatarPet.GetComponent<SphereCollider>());
            DestroyImmediate(AvatarPet.transform.GetComponentInChildren<SphereCollider>());
		}
		StartCoroutine(ShowEvolution2());
	}
	
	private IEnumerator ShowEvolution2()
	{
        if (MusicMgr.instance.MusicIsOn())
        {
            MusicMgr.instance.DownLoadMusic("PW_UI_Petup.mp3"
                , DownLoadMusic
            );
        }
		ParticleEffectMgr.ShowAttachedParticle("P_stg_Evolve_01_01", AvatarPet, ShowTime);
		yield return new WaitForSeconds(ShowTime);
		
		// After the particle has run for ShowTime seconds, the model is removed and the page is
		// deactivated, which runs OnDisable.
		DestroyImmediate(AvatarPet);
		AvatarPet = null;
		gameObject.SetActive(false);
	}

    void OnDisable()
    {
        Destroy(GetComponent<AudioSource>());
    }
}

public struct PetIcon
{
	public UISlicedSprite Icon_UI;
	public UILabel LV_UI;
    public UISprite Quality_UI;
	
	public void OnDestroy()
	{
		Icon_UI = null;
		LV_UI = null;
        Quality_UI = null;
	}
}
