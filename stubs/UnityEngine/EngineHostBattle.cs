// The stand-in engine's host-facing hooks for what Unity gives a running battle (not a Unity type): prefab and model contents, touches, keys, collider contacts, animator curves and states, root motion.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// Called with the asset's name when the game loads a prefab or model (from Resources or a bundle) for the first
		// time; the host adds what it holds (components, the children the scripts look up). It is not in play.
		public static Action<string, GameObject> OnAssetLoad;

		internal static GameObject AssetMade(string name, GameObject asset)
		{
			if (OnAssetLoad == null)
			{
				return asset;
			}
			// Switched off while the host fills it, so no script on a child wakes; then the whole tree is asset, not scene.
			asset.SetActiveRaw(false);
			try
			{
				OnAssetLoad(name, asset);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			List<GameObject> tree = Subtree(asset);
			lock (sync)
			{
				foreach (GameObject go in tree)
				{
					go.isAsset = true;
					sceneObjects.Remove(go);
					foreach (Component c in go.ComponentList)
					{
						if (c is MonoBehaviour)
						{
							behaviours.Remove((MonoBehaviour)c);
						}
					}
				}
			}
			asset.SetActiveRaw(true);
			return asset;
		}

		// A finger put down or lifted at a screen point (pixels, origin bottom left); the game sees it next frame.
		public static void TouchDown(int fingerId, Vector2 position)
		{
			Input.SetTouch(fingerId, position, TouchPhase.Began);
		}

		public static void TouchUp(int fingerId)
		{
			Input.SetTouch(fingerId, Input.TouchPosition(fingerId), TouchPhase.Ended);
		}

		// Two colliders come into contact (unless their layers ignore each other): with a trigger among them both sides get OnTriggerEnter(other collider),
		// else OnCollisionEnter(collision, one contact point midway); each on the collider's object and on its rigidbody's object when that differs.
		public static void Contact(Collider a, Collider b)
		{
			SendContact(a, b, "Enter");
		}

		// The two colliders part: OnTriggerExit / OnCollisionExit on both sides.
		public static void Separate(Collider a, Collider b)
		{
			SendContact(a, b, "Exit");
		}

		static void SendContact(Collider a, Collider b, string when)
		{
			// Layers set to ignore each other never touch.
			if (Physics.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
			{
				return;
			}
			bool trigger = a.isTrigger || b.isTrigger;
			Collider[] pair = { a, b };
			for (int i = 0; i < 2; i++)
			{
				Collider self = pair[i];
				Collider other = pair[1 - i];
				if (Object.IsNull(self) || Object.IsNull(other))
				{
					continue;
				}
				ContactPoint point = new ContactPoint { point = (self.bounds.center + other.bounds.center) * 0.5f };
				object arg = trigger ? (object)other : new Collision { collider = other, contacts = new[] { point } };
				foreach (GameObject go in Receivers(self))
				{
					if (!Object.IsNull(go))
					{
						go.SendMessage((trigger ? "OnTrigger" : "OnCollision") + when, arg, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}

		static List<GameObject> Receivers(Collider c)
		{
			List<GameObject> list = new List<GameObject> { c.gameObject };
			if (c.gameObject.GetComponent<Rigidbody>() != null)
			{
				return list;
			}
			for (Transform t = c.transform.parent; !ReferenceEquals(t, null); t = t.parent)
			{
				if (t.gameObject.GetComponent<Rigidbody>() != null)
				{
					list.Add(t.gameObject);
					break;
				}
			}
			return list;
		}

		// A clip's curve drives the animator parameter to this value (as "HitFrame" at the hit frame) until cleared.
		public static void SetCurve(Animator animator, string parameter, float value)
		{
			animator.curves[parameter] = value;
		}

		public static void ClearCurve(Animator animator, string parameter)
		{
			animator.curves.Remove(parameter);
		}

		// The animator's base layer plays the named state (e.g. "Base Layer.attack"), with the next one it blends to ("" for none).
		public static void SetAnimatorState(Animator animator, string current, string next)
		{
			animator.currentState = current == string.Empty ? 0 : Animator.StringToHash(current);
			animator.nextState = next == string.Empty ? 0 : Animator.StringToHash(next);
		}

		// The components of a type on the active scene objects (what the host moves and brings into contact).
		public static T[] Objects<T>() where T : Component
		{
			return Array.ConvertAll(Object.FindObjectsOfType(typeof(T)), o => (T)o);
		}

		// Root motion: the clip moves the model by delta.
		public static void MoveModel(GameObject model, Vector3 delta)
		{
			model.transform.position = model.transform.position + delta;
		}

		// A device key (e.g. Escape, the Back key) pressed once; the game sees it down in the next frame.
		public static void KeyDown(KeyCode key)
		{
			Input.PressKey(key);
		}
	}
}
