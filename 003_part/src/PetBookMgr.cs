/*
 * Holds the pet collection book as a 255-entry list of flags, indexed by each pet's Book_ID from
 * the pet table. SetPetCollectFromDB loads the flags from a compressed JSON string.
 * SetPetCollectionInfo flips one entry, raises the introduction event and reports the index to the
 * server, whose completion handler only logs.
 */
using UnityEngine;
using System.Collections.Generic;



public class PetBookMgr : Singleton<PetBookMgr>
{
	public bool LoadComplete;
	
	private List<bool> g_listPetCollection = new List<bool>();
		
	private PetBookMgr(){
		WebServices.Instance.mGameService.Pet_UpdateCollectionCompletedEX += new GameService.CompleteCallback(Pet_UpdateCollectionComplete);
    }
		
	public void SetPetCollectFromDB(string strPetCollectionFromDB_)
	{		
		strPetCollectionFromDB_ = StringUtility.instance().Stream_UnZip(strPetCollectionFromDB_);
			
		List<System.Object> strPetCollection = new List<System.Object>();
		bool bNeedInitPetCollection = true;
			
		if(strPetCollectionFromDB_ != string.Empty ){
			strPetCollection = Json.Deserialize(strPetCollectionFromDB_) as List<System.Object>;
		}
		
		
		g_listPetCollection.Clear();		
			
		// Builds exactly 255 entries: "0" becomes false, any other value true, and missing
		// positions false. So ["1","0"] gives true, false, then 253 false entries, and values past
		// 255 are dropped.
		for(int iLoop=0;iLoop<255;iLoop++)
		{	
			if(iLoop < strPetCollection.Count)
			{
				if(strPetCollection[iLoop].ToString() == "0")
				{
					g_listPetCollection.Add(false);
				}
				else
				{
					g_listPetCollection.Add(true);
				}
					
				if(bNeedInitPetCollection)
				{
					bNeedInitPetCollection = false;	
				}


			}else{
				g_listPetCollection.Add(false);
			}
		}
			
		// Reached only when the stored list had no entries; a FirstPetID of -1 skips marking.
		if( bNeedInitPetCollection && NewPlayerInfo.instance != null && NewPlayerInfo.instance.FirstPetID != -1 ) {
			SetPetCollectionInfo(NewPlayerInfo.instance.FirstPetID, true);
				
		}
			
	}
		
	public bool GetPetInCollectionInfo(int iPetID_)
	{
		int iIndex = EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID",iPetID_);
			
		// A Book_ID past the list end counts as not collected.
		if(iIndex >= g_listPetCollection.Count)
		{
			return false;
		}
			
		return g_listPetCollection[iIndex];
	}
		
	public List<bool> GetPetCollectionInfo()
	{
		return g_listPetCollection;
	}
		
	public void SetPetCollectionInfo(int PetID, bool bResult_)
	{
		int iIndex = EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID",PetID);
			
		// The server receives only the index as a one-element JSON array, not the new value;
		// Book_ID 12 is sent as "[12]".
		List<int> livePetCollectionChanged = new List<int>();
		livePetCollectionChanged.Add(iIndex);
			
		// An out-of-range index changes nothing locally but is still sent to the server.
		if(iIndex >= g_listPetCollection.Count)
		{
			WebServices.Instance.mGameService.Pet_UpdateCollectionAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(livePetCollectionChanged), null);
			return;
		}
			
		// Setting the current value again does nothing, so the introduction event fires only on a
		// real change.
		if(g_listPetCollection[iIndex] == bResult_)
		{
			return;
		}
			
		g_listPetCollection[iIndex] = bResult_;
		SavePetCollectionToClietnSave();
			
			
		EventSystemMgr.instance().OnEvent(Const.Event_Open_Introduction, PetID);
			
		WebServices.Instance.mGameService.Pet_UpdateCollectionAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(livePetCollectionChanged), null);

	}
		
	void Pet_UpdateCollectionComplete(int errorCode, object result, object userState) 
	{
		
		Debug.Log("[Pet_UpdateCollectionComplete] finish");
			

	}
		
	public void LoadPetCollectionFromClientSave()
	{	
	}
		
	void SavePetCollectionToClietnSave()
	{		
	}
		
}
