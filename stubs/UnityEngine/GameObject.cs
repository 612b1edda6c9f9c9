// Stand-in for UnityEngine.GameObject: components, active state, Find by name or scene path, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> ComponentList = new List<Component>();
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		internal bool destroyQueued;
		bool selfActive = true;
		Transform trans;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			tag = "Untagged";
			trans = new Transform();
			trans.Attach(this);
			ComponentList.Add(trans);
			if (!asset)
			{
				EngineHost.Register(this);
			}
		}

		public Transform transform
		{
			get { return trans; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is stored here; Unity throws when the tag is not defined in the tag manager.
		/// </summary>
		public string tag { get; set; }

		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return selfActive; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = trans; !ReferenceEquals(t, null); t = t.parent)
				{
					if (!t.gameObject.selfActive)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		// In play: active in the hierarchy and part of the scene (not a prefab/asset).
		internal bool Live
		{
			get { return !destroyed && !isAsset && activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (selfActive == value)
			{
				return;
			}
			List<GameObject> tree = EngineHost.Subtree(this);
			bool[] before = EngineHost.LiveStates(tree);
			selfActive = value;
			EngineHost.ApplyActivation(tree, before);
		}

		internal void SetActiveRaw(bool value)
		{
			selfActive = value;
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }

		public T GetComponent<T>()
		{
			foreach (Component c in ComponentList)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in ComponentList)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			Type t = EngineHost.FindType(type);
			if (t != null)
			{
				return GetComponent(t);
			}
			foreach (Component c in ComponentList)
			{
				if (c.GetType().Name == type)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in ComponentList)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in ComponentList)
			{
				if (type.IsInstanceOfType(c))
				{
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			Component c = GetComponentInChildren(typeof(T));
			return ReferenceEquals(c, null) ? default(T) : (T)(object)c;
		}

		public Component GetComponentInChildren(Type type)
		{
			foreach (GameObject go in EngineHost.Subtree(this))
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				Component c = go.GetComponent(type);
				if (!ReferenceEquals(c, null))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		internal T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive))
			{
				list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		internal Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in EngineHost.Subtree(this))
			{
				if (includeInactive || go.activeInHierarchy)
				{
					list.AddRange(go.GetComponents(type));
				}
			}
			return list.ToArray();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = EngineHost.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no component class named " + className);
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return trans;
			}
			foreach (Type required in EngineHost.RequiredComponents(componentType))
			{
				if (ReferenceEquals(GetComponent(required), null) && !required.IsAbstract)
				{
					AddComponent(required);
				}
			}
			Component c = EngineHost.CreateComponent(componentType);
			c.Attach(this);
			ComponentList.Add(c);
			EngineHost.ComponentAdded(c);
			return c;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.SendTo(this, methodName, value);
			Messages.CheckReceiver(received, methodName, options, this);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = trans; !ReferenceEquals(t, null); t = t.parent)
			{
				received |= Messages.SendTo(t.gameObject, methodName, value);
			}
			Messages.CheckReceiver(received, methodName, options, this);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in EngineHost.Subtree(this))
			{
				received |= Messages.SendTo(go, methodName, parameter);
			}
			Messages.CheckReceiver(received, methodName, options, this);
		}

		// Name, or a path of names ("UI Root/Camera/Panel"; a leading '/' anchors at a root object).
		// Only active objects are found.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool anchored = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
				{
					continue;
				}
				Transform t = go.trans;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parent;
					if (ReferenceEquals(t, null) || t.gameObject.name != parts[i])
					{
						match = false;
						break;
					}
				}
				if (match && anchored && !ReferenceEquals(t.parent, null))
				{
					match = false;
				}
				if (match)
				{
					return go;
				}
			}
			return null;
		}

	}
}
