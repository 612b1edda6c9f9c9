/*
 * Makes an image button look pressed after a click and, when DisableMsg is set, turns off its
 * collider so it takes no more input. It then posts a group event carrying this object and
 * GroupID. Recover puts back the saved sprites and collider.
 */
using UnityEngine;

public class ImageButtonDisable : MonoBehaviour {
	public int GroupID = 0;
	
	private string TempNormal = string.Empty;
	private string TempHover = string.Empty;

    public bool DisableMsg = true;
	
	void OnClick()
	{
		// An empty TempNormal means the button is not yet disabled. Repeat clicks therefore keep
		// the first sprites saved.
		if(TempNormal == string.Empty)
		{
			UIImageButton imageButton = GetComponent<UIImageButton>();
			if(imageButton != null)
			{
				TempNormal = imageButton.normalSprite;
				TempHover = imageButton.hoverSprite;

				imageButton.normalSprite = imageButton.pressedSprite;
				imageButton.hoverSprite = imageButton.pressedSprite;
				
				if(DisableMsg)
				{
					imageButton.collider.enabled = false;	
				}
				
				// Sends OnHover false so the button redraws without its hover state.
				imageButton.SendMessage("OnHover", false);
			}
		}
		
		Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_Disable_Image_Button_Group,new object[]{gameObject,GroupID}  );
	}
	
	public void Recover()
	{
		if(TempNormal == string.Empty)
			return;
		
		UIImageButton imageButton = GetComponent<UIImageButton>();
		if(imageButton != null)
		{
			imageButton.normalSprite = TempNormal;
			imageButton.hoverSprite = TempHover;
			
			TempNormal = string.Empty;
			TempHover = string.Empty;
			
			
			if(DisableMsg)
			{
				imageButton.collider.enabled = true;
			}
			if(imageButton.enabled)
			{
				imageButton.SendMessage("OnHover", false);
			}
		}
	}
}
