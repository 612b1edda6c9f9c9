// Stand-in for NGUI 2's UICamera: the camera that sends touch events to the UI; events reach the game via SendMessage from the host.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The camera that handles UI input.
	public static Camera currentCamera;

	void Awake()
	{
		if (currentCamera == null)
		{
			currentCamera = GetComponent<Camera>();
		}
	}

	void OnDestroy()
	{
		if (currentCamera == GetComponent<Camera>())
		{
			currentCamera = null;
		}
	}
}
