/*
 * Shows a downloaded picture notice with an optional link. SetIconInfo takes the image URL and
 * link from its arguments, and SetPicture downloads the image through DownloadMgr behind a loading
 * screen. The UITexture is passed as user state so the callback knows where to put it. The close
 * button stays hidden from enable until that callback runs, and the texture is dropped on disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class PictureBullitinMgr : MonoBehaviour 
{
	public GameObject DownloadUI;
	public GameObject CloseBtnUI;
	
	private string HyperlinkURL;	
	
	void Awake()
	{
	}
	
	void OnEnable()
	{
		CloseBtnUI.SetActive(false);
	}
	
	void OnDisable()
	{
		UITexture Pic_ = DownloadUI.GetComponent<UITexture>();
		if(Pic_!=null)
		{
			Pic_.mainTexture = null;
		}
	}
	
	void OnDestroy()
	{
		DownloadUI = null;
		CloseBtnUI = null;
	}
	
	public void SetIconInfo(object[] Args)
	{
		string urlKey = (string)Args[0];
		HyperlinkURL = (string)Args[1];
		        
        UITexture GoalPic_ = DownloadUI.GetComponent<UITexture>();
		
		if(GoalPic_ == null){
			return;
		}
		
		SetPicture(GoalPic_,urlKey);
	}
	
	public void SetPicture(UITexture GoalPic_,string strURL_)
	{
		// Only a string containing "http" starts a download. Otherwise nothing loads and the close
		// button stays hidden.
		if(strURL_.IndexOf("http")>=0){
			LoadingMgr.instance().OpenLoadingUI(string.Empty, null);
			DownloadMgr.instance().DownloadRes(new List<string>(){strURL_}, DownloadIconCompleted , GoalPic_, false, true, true);
		}		
	}
	
	 public void DownloadIconCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState) {
		
		LoadingMgr.instance().CloseLoadingUI(string.Empty, null);
		
		CloseBtnUI.SetActive(true);
		UITexture GoalPic_ = userState as UITexture;
		if (GoalPic_ == null) {
			return;
		}
		// Each successful result is assigned in turn, so with several the last one wins.
		foreach (object obj in successPath.Values) {
			GoalPic_.mainTexture = obj as Texture2D;
		}
	}
	
	public void OpenHyperLink()
	{
		if(HyperlinkURL == string.Empty){
			return;
		}
		
		Application.OpenURL(HyperlinkURL);
	}
	
	public void CloseUI()
	{
		gameObject.SetActive(false);
	}
}
