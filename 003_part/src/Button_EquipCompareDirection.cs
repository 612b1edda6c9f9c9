/*
 * Drags the draggable panel by the fixed offset (TX, TY) on each OnPress.
 */
using UnityEngine;

public class Button_EquipCompareDirection : MonoBehaviour {
    public UIDraggablePanel draggablePanel;
    public float TX;
    public float TY;
	
	void OnPress () {
        draggablePanel.Drag(new Vector2(TX, TY));
	}
}
