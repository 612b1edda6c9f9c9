// Stand-in for NGUI 2's UIPanel: the container that draws and clips the widgets below it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Clip area: centre x, y and size width, height in the panel's local space.
	public Vector4 clipRange;
}
