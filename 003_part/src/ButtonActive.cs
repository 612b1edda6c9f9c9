/*
 * On click, turns the target on through NGUITools and plays any Animation found on the target and
 * on this button. A null target is ignored, and so is the object named UI_ShopStone.
 */
using UnityEngine;

public class ButtonActive : MonoBehaviour 
{
    public GameObject ControlObject;

    public void OnClick()
	{
		if (ControlObject == null)
		{
			return;
		}
        if (ControlObject.name == "UI_ShopStone")
        {//宝石商店特殊情况
            return;
        }
        NGUITools.SetActive(ControlObject, true);

		Animation animation = ControlObject.GetComponent<Animation>();
		if(animation != null)
		{
			animation.Play();
		}
		animation = this.gameObject.GetComponent<Animation>();
		if(animation != null)
		{
			animation.Play();
		}
	}

    void OnPress(bool isPressed)
    {
    }
}
