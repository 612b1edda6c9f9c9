// Stand-in for NGUI 2's UIDraggablePanel: a clipped UIPanel whose contents are moved by dragging.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = new Vector3(1f, 1f, 0f);
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public bool repositionClipping = false;

	// Moves the panel by the drag delta (times scale) and shifts its clip area the other way, so the
	// contents scroll under a fixed window.
	public void Drag(Vector2 delta)
	{
		Vector3 offset = new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
		transform.localPosition = transform.localPosition + offset;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= offset.x;
			cr.y -= offset.y;
			panel.clipRange = cr;
		}
	}
}
