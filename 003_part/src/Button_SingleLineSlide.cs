/*
 * Steps a SingleLineList and its centering grid by AddIndex on each click, and repeats the step
 * while the button is held. A press starts a timer in Update that fires one more step every
 * Const.PressTime seconds. A drag, a click or disabling the object stops and resets it.
 */
using UnityEngine;

public class Button_SingleLineSlide : MonoBehaviour
{
    public GameObject Grid;
    public SingleLineList SL;
    public int AddIndex;
    public bool Cycle = false;

    private bool Pressed = false;
    private float Timer = 0;

    void OnDestroy() {
      Grid = null;
      SL = null;
    }

    void OnDisable() {
        Pressed = false;
        Timer = 0;
    }

    void OnDrag()
    {
        Pressed = false;
        Timer = 0;
    }

    void OnClick()
    {
        if (Pressed)
        {
            Pressed = false;
            Timer = 0;
        }
	    UpdateGrid();
    }

	void UpdateGrid(){
		// Any positive AddIndex moves the list one way, and zero or negative moves it the other
		// way.
		SL.UpdateListPosition(AddIndex > 0 ? true : false);
		Grid.GetComponent<UISingleLineCenter>().CenterShift(AddIndex, Cycle);
	}

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            Pressed = isPressed;
        }
    }
    void Update()
    {
        if (Pressed)
        {
            Timer += Time.deltaTime;
            if (Timer >= Const.PressTime)
            {
                UpdateGrid();
                Timer = 0;
            }
        }
    }
}
