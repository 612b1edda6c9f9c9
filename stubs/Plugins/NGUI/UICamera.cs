// Stand-in for NGUI 2's UICamera: the camera that sends touch events to the UI (colliders on the camera's own layer): a finger down on one sends it OnPress(true), lifting sends OnPress(false) and, still over it, OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The camera that handles UI input.
	public static Camera currentCamera;

	// The object each finger pressed.
	readonly Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();

	void Awake()
	{
		if (currentCamera == null)
		{
			currentCamera = GetComponent<Camera>();
		}
	}

	void Update()
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null)
		{
			return;
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began)
			{
				GameObject target = Hit(cam, touch.position, gameObject.layer);
				pressed[touch.fingerId] = target;
				if (target != null)
				{
					target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				GameObject target;
				if (pressed.TryGetValue(touch.fingerId, out target) && target != null)
				{
					target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
					if (touch.phase == TouchPhase.Ended && Hit(cam, touch.position, gameObject.layer) == target)
					{
						target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
					}
				}
				pressed.Remove(touch.fingerId);
			}
		}
	}

	static GameObject Hit(Camera cam, Vector2 position, int layer)
	{
		RaycastHit hit;
		return Physics.Raycast(cam.ScreenPointToRay(position), out hit, 1000f, 1 << layer) ? hit.collider.gameObject : null;
	}

	void OnDestroy()
	{
		if (currentCamera == GetComponent<Camera>())
		{
			currentCamera = null;
		}
	}
}
