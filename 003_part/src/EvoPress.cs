/*
 * Turns raw press events into messages for the parent object, which EvoSlot's IconPress and
 * IconClick can receive. Holding for Const.PressTime sends IconPress true, releasing sends
 * IconPress false, and a click sends IconClick.
 */
using UnityEngine;

public class EvoPress : MonoBehaviour 
{
    private float PassTime = 0;
    private bool IsPressing = false;

    void Awake()
    {

    }

	void Update () 
    {
        if (IsPressing == true)
        {
            if (PassTime < Const.PressTime)
            {
                PassTime += Time.deltaTime;
            }
            else
            {
                // Clearing the flag before sending means the long press fires only once per hold.
                IsPressing = false;
                this.transform.parent.gameObject.SendMessage("IconPress", true); //Pressed.
            }
        }
	}

    void OnPress(bool IsDown)
    {
        if (IsDown == true)
        {
            IsPressing = true;
            PassTime = 0;
        }
        else
        {
            IsPressing = false;
            this.transform.parent.gameObject.SendMessage("IconPress", false);
        }
    }

    void OnClick()
    {
        this.transform.parent.gameObject.SendMessage("IconClick", false); //Press Release.
    }
}
