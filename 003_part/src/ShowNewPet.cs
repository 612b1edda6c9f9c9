/*
 * Shows a newly obtained pet. NewPetInfo turns an item UID into a pet ID, a model prefab name and
 * a four-part element string, loading the prefab asynchronously, and ShowNewPet stores these under
 * caller-chosen keys. PlayNewPetAudio instantiates the model, opens NewPetUIControl with it, and
 * returns an FB_poData that the PlaySpecialSkill coroutine fills about one second later through
 * takeAPic. getWaitingTakePicture reports whether that fill is still pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class NewPetInfo
{
	public int m_iPetID;
	public int m_PetUID;
	public string m_strPrefabName = string.Empty;
	public UnityEngine.Object m_PetModel; 
	public string m_strSuperSkill = string.Empty;

	/// <summary>
	/// The constructor only requests the prefab and returns before it arrives; m_PetModel and
	/// m_strSuperSkill stay unset until DownLoadPerfebCallBack runs, which is what IsModelReady
	/// checks.
	/// </summary>
	public NewPetInfo(ulong UID_)
	{
		CItemData NewPet = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID( UID_ );
		m_PetUID = (int)NewPet.Get("ID");
		m_iPetID = (int)NewPet.Get("ItemID");
		m_strPrefabName = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", m_iPetID);
        Singleton<PetModelMgr>.instance().getPetPrefab(new List<string>(new string[] { m_strPrefabName }), null, DownLoadPerfebCallBack);
	}
	
	~NewPetInfo()
	{
		m_iPetID = 0;
		m_PetUID = 0;
		m_PetModel = null;
		m_strPrefabName = string.Empty;
	}

    void DownLoadPerfebCallBack(Dictionary<string, UnityEngine.Object> dictPetDataMap_, object userState_)
    {
        if (dictPetDataMap_.ContainsKey(m_strPrefabName))
        {
            m_PetModel = dictPetDataMap_[m_strPrefabName];
        }
        else
        {
            m_PetModel = null;
        }
        // Joins the first four elementInfo entries of the pet's PetDict record as integers, e.g.
        // 1, 0, 3 and 2 give "1;0;3;2".
        m_strSuperSkill = string.Format("{0};{1};{2};{3}", 
                                        (int)PetTeamManager.instance.PetDict[m_PetUID].petElementInfo[0], 
                                        (int)PetTeamManager.instance.PetDict[m_PetUID].petElementInfo[1], 
                                        (int)PetTeamManager.instance.PetDict[m_PetUID].petElementInfo[2], 
                                        (int)PetTeamManager.instance.PetDict[m_PetUID].petElementInfo[3]);
    }

    public void ReloadModel()
    {
        Singleton<PetModelMgr>.instance().getPetPrefab(new List<string>(new string[] { m_strPrefabName }), null, DownLoadPerfebCallBack);
    }
}

public class ShowNewPet : MonoBehaviour
{

    public class FB_poData
    {
        public string poTxt = string.Empty;
		public string HyperLink;
		public int PetItemID;
		public string PetName;
    }

    #region MemberVariable
    private Dictionary<string, NewPetInfo> dictPetInfoMap = new Dictionary<string, NewPetInfo>(); 
    private int m_iWidth = -1;
    private int m_iHeight = -1;
    private FB_poData m_TakePicResult ;

	private bool m_bWaitTakePicture = false;
    #endregion

    #region StaticVariable
    static private ShowNewPet _instance = null;
    #endregion

    #region StaticFunction
    /// <summary>
    /// Resolved lazily from the Camera2D object on first access; while it stays null the search is
    /// repeated on each access.
    /// </summary>
    static public ShowNewPet Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("Camera2D").GetComponent<ShowNewPet>();

                if (_instance != null)
                {
                    return _instance;
                }
            }
            return _instance;
        }
    }

    #endregion

    /// <summary>
    /// Returns false and keeps the existing entry when the key is taken; otherwise it builds a
    /// NewPetInfo, which starts the prefab load.
    /// </summary>
    public bool SetNewPetData(string strKeyWord_, ulong PetUID_)
    {
        if (dictPetInfoMap.ContainsKey(strKeyWord_))
        {
            return false;
        }
        NewPetInfo NewInfo = new NewPetInfo(PetUID_);
        dictPetInfoMap.Add(strKeyWord_, NewInfo);

        return true;
    }

    public NewPetInfo GetNewPetData(string strKeyWord_)
    {
        if (!dictPetInfoMap.ContainsKey(strKeyWord_))
        {
            return null;
        }
        return dictPetInfoMap[strKeyWord_];
    }

    public bool IsModelReady( string strKeyWord_ )
    {
        if( !dictPetInfoMap.ContainsKey( strKeyWord_ ) )
        {
            return false;
        }
        if( dictPetInfoMap[strKeyWord_].m_PetModel == null )
        {
            return false;
        }
        return true;
    }
    public void DeleteKey(string strKeyWord_)
    {
        if (!dictPetInfoMap.ContainsKey(strKeyWord_))
        {
            return;
        }
        dictPetInfoMap.Remove(strKeyWord_);
    }

    /// <summary>
    /// Needs a loaded model, so check IsModelReady first. The returned FB_poData is the same object
    /// takeAPic fills later, so a caller holding it sees poTxt, PetName and HyperLink appear after
    /// the one-second wait.
    /// </summary>
    public FB_poData PlayNewPetAudio(string strKeyWord_)
	{
        NewPetInfo NewPet = GetNewPetData(strKeyWord_);
		if( null == NewPet )
		{
			return null;
		}

		m_bWaitTakePicture = true;

		GameObject goPetPrefab = Instantiate( NewPet.m_PetModel ) as GameObject; 

		int yVal = -300;
		if( Singleton<PlayerInfo>.instance().NewPlayerState != 19
		    || Singleton<PlayerInfo>.instance().NewPlayerState != -2 )
		{
			yVal = -945;
			string spashStr = goPetPrefab.GetComponentInChildren<SkinnedMeshRenderer>().materials[0].shader.name;
			if( spashStr != "Custom/Unlit Transparent Cutout With Color") {
				goPetPrefab.GetComponentInChildren<SkinnedMeshRenderer>().materials[0].shader = Shader.Find( spashStr );
			}
		}
		NewPetUIControl.instance.openUI( NewPet.m_iPetID, goPetPrefab, NewPet.m_strSuperSkill, 0.01f, yVal);
		StartCoroutine( "PlaySpecialSkill", NewPet.m_iPetID );

        m_TakePicResult = new FB_poData();
		m_TakePicResult.PetItemID = NewPet.m_iPetID;

		return m_TakePicResult;
	}

	/// <summary>
	/// Timeline from the start: at 1 s the share data is filled, the wait flag is cleared and the
	/// IsSpecial action is switched on; at 3 s it is switched off.
	/// </summary>
	IEnumerator PlaySpecialSkill( object Arg_ )
	{
		yield return new WaitForSeconds(1f);
		takeAPic((int)Arg_);
		m_bWaitTakePicture = false;
		NewPetUIControl.instance.controlAction( "IsSpecial", true );

		yield return new WaitForSeconds(2f);
		NewPetUIControl.instance.controlAction( "IsSpecial", false );
	}

	/// <summary>
	/// Writes into m_TakePicResult, so PlayNewPetAudio must have created it first. An empty
	/// strPoText selects the localized FB_ShowOff_New_Pet format, filled with the pet name and
	/// account ID.
	/// </summary>
	public void takeAPic(int PetID, string strPoText = "")
    {
		string PetName = EntityManager.Instance.PetTable.ReadField_AsString( "Name", PetID );
		if( strPoText == string.Empty )
		{
			m_TakePicResult.poTxt = string.Format(StringMap.instance().Get("FB_ShowOff_New_Pet"), PetName, Singleton<PlayerInfo>.instance().AccountID);
		}
		else
		{
			m_TakePicResult.poTxt = strPoText;
		}

		m_TakePicResult.PetName = PetName;

        Vector3 LeftTop;

        LeftTop= camera.WorldToScreenPoint(NewPetUIControl.instance.getLeftTopPosition());

        int LeftTopX = Convert.ToInt32(LeftTop.x);
        // Screen points have their origin at the bottom-left, so y is flipped to a top-left
        // origin: on a 720-pixel-high screen, y 600 becomes 120.
        int LeftTopY = Convert.ToInt32(Screen.height - LeftTop.y);
        int Width = getCardWidth();
        int Height = getCardHeight();


		//hyper link
		m_TakePicResult.HyperLink = EntityManager.GetPetTextureLink( PetID );
	}

	/// <summary>
	/// Renders this camera once into a full-screen render texture with a 24-bit depth buffer and
	/// copies the requested rectangle into an RGB24 texture. It then detaches and destroys the
	/// render texture and returns the copy as PNG bytes.
	/// </summary>
	private byte [] getScreenShowImg( int InitX, int InitY, int ImgWidth, int ImgHeight )
	{
		int WinWidth = Screen.width;
		int WinHeight = Screen.height;
		RenderTexture rendText = new RenderTexture( WinWidth, WinHeight, 24 );
		camera.targetTexture = rendText;
		
		Texture2D Texture2Dimg = new Texture2D( ImgWidth, ImgHeight, TextureFormat.RGB24, false );
		camera.Render();
		// ReadPixels reads from RenderTexture.active, so this must be set after rendering and
		// before the read.
		RenderTexture.active = rendText;
		Texture2Dimg.ReadPixels( new Rect( (float)InitX,(float) InitY, (float)ImgWidth, (float)ImgHeight ), 0, 0 );
		camera.targetTexture = null;
		RenderTexture.active = null; // added to avoid errors 
		Destroy( rendText );

		byte[] bytes = Texture2Dimg.EncodeToPNG();
		return bytes;
	}

    private int getCardWidth()
    {
        if (m_iWidth < 0)
        {
            SetWidthAndHeight();
        }
        return m_iWidth;
    }
    private int getCardHeight()
    {
        if (m_iHeight < 0)
        {
            SetWidthAndHeight();
        }
        return m_iHeight;
    }

    private void SetWidthAndHeight()
    {
        Vector3 LeftTop;
        Vector3 RightBottom;
        
        LeftTop= camera.WorldToScreenPoint(NewPetUIControl.instance.getLeftTopPosition());
        RightBottom = camera.WorldToScreenPoint(NewPetUIControl.instance.getRightBottomPosition());

        // Size comes from the corner screen positions, e.g. left-top (100, 600) and right-bottom
        // (400, 200) give 300 by 400. Height is top minus bottom because screen y grows upward.
        m_iWidth = Convert.ToInt32(RightBottom.x - LeftTop.x);
        m_iHeight = Convert.ToInt32(LeftTop.y - RightBottom.y);
    }


	public bool getWaitingTakePicture()
	{
		return m_bWaitTakePicture;
	}

}
