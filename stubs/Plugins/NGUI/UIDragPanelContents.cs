// Stand-in for NGUI 2's UIDragPanelContents: forwards drags on an item to the UIDraggablePanel it belongs to.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null)
		{
			draggablePanel.Drag(delta);
		}
	}
}
