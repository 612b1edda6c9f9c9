// Stand-in for Unity's message dispatch by method name (private methods too) and for Instantiate's copying of an object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly MethodInfo[] none = new MethodInfo[0];

		// Methods of that name with at most one parameter, declared on the script class or its bases below MonoBehaviour.
		internal static MethodInfo[] Find(Type type, string name)
		{
			lock (cache)
			{
				Dictionary<string, MethodInfo[]> byName;
				if (!cache.TryGetValue(type, out byName))
				{
					byName = new Dictionary<string, MethodInfo[]>();
					cache[type] = byName;
				}
				MethodInfo[] found;
				if (byName.TryGetValue(name, out found))
				{
					return found;
				}
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						{
							list.Add(m);
						}
					}
				}
				found = list.Count == 0 ? none : list.ToArray();
				byName[name] = found;
				return found;
			}
		}

		// With an argument: a one-parameter overload that takes it, else a parameterless one (as Unity does).
		static MethodInfo Pick(MethodInfo[] methods, object arg, out object[] args)
		{
			MethodInfo zero = null;
			MethodInfo one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					zero = zero ?? m;
				}
				else if (arg != null ? ps[0].ParameterType.IsInstanceOfType(arg) : !ps[0].ParameterType.IsValueType)
				{
					one = one ?? m;
				}
			}
			args = null;
			if (arg != null && one != null)
			{
				args = new object[] { arg };
				return one;
			}
			if (zero != null)
			{
				return zero;
			}
			if (one != null)
			{
				args = new object[] { arg };
			}
			return one;
		}

		internal static bool Has(MonoBehaviour target, string name)
		{
			return Find(target.GetType(), name).Length > 0;
		}

		// Calls the method; an exception it throws is logged (as Unity does) and null returned.
		internal static object Call(MonoBehaviour target, string name, object arg, bool logMissing)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0)
			{
				if (logMissing)
				{
					Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " which does not exist");
				}
				return null;
			}
			object[] args;
			MethodInfo m = Pick(methods, arg, out args);
			if (m == null)
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": parameters don't match");
				return null;
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// SendMessage to every script on an active object (disabled scripts too); true if one had the method.
		internal static bool SendTo(GameObject go, string name, object arg)
		{
			if (!go.Live)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.ComponentList.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (Object.IsNull(mb) || !Has(mb, name))
				{
					continue;
				}
				received = true;
				Call(mb, name, arg, false);
			}
			return received;
		}

		internal static void CheckReceiver(bool received, string name, SendMessageOptions options, GameObject go)
		{
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
			}
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Component comp = original as Component;
			GameObject go = !ReferenceEquals(comp, null) ? comp.gameObject : original as GameObject;
			if (ReferenceEquals(go, null))
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> tree = EngineHost.Subtree(go);
			foreach (GameObject src in tree)
			{
				GameObject dst = new GameObject(src.name);
				dst.tag = src.tag;
				dst.layer = src.layer;
				dst.SetActiveRaw(src.activeSelf);
				map[src] = dst;
				map[src.transform] = dst.transform;
				if (!ReferenceEquals(src, go))
				{
					dst.transform.SetParentRaw((Transform)map[src.transform.parent]);
				}
				dst.transform.localPosition = src.transform.localPosition;
				dst.transform.localRotation = src.transform.localRotation;
				dst.transform.localScale = src.transform.localScale;
				foreach (Component c in src.ComponentList)
				{
					if (c is Transform)
					{
						continue;
					}
					Component copy = EngineHost.CreateComponent(c.GetType());
					copy.Attach(dst);
					dst.ComponentList.Add(copy);
					map[c] = copy;
				}
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			GameObject root = (GameObject)map[go];
			root.name = go.name + "(Clone)";
			root.transform.localPosition = position.HasValue ? position.Value : go.transform.position;
			root.transform.localRotation = position.HasValue ? rotation : go.transform.rotation;
			List<GameObject> copies = EngineHost.Subtree(root);
			foreach (GameObject c in copies)
			{
				EngineHost.ComponentsRegistered(c);
			}
			EngineHost.ApplyActivation(copies, new bool[copies.Count]);
			return ReferenceEquals(comp, null) ? root : map[comp];
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour)
			{
				((Behaviour)dst).isEnabled = ((Behaviour)src).isEnabled;
			}
			// Every instance field declared on the script's own classes is copied, including
			// private and non-serialized ones, and only delegates are skipped; Unity's Instantiate
			// copies serialized fields alone and leaves the rest as the new object's constructor
			// set them.
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		// Shallow copy; references into the copied tree point at the copies, arrays and collections are new containers.
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null)
			{
				return null;
			}
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Array a = v as Array;
			if (a != null)
			{
				Array c = (Array)a.Clone();
				if (c.Rank == 1 && !a.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < c.Length; i++)
					{
						c.SetValue(Remap(c.GetValue(i), map), i);
					}
				}
				return c;
			}
			Type t = v.GetType();
			if (t.IsGenericType)
			{
				Type def = t.GetGenericTypeDefinition();
				if (def == typeof(List<>))
				{
					IList list = (IList)Activator.CreateInstance(t);
					foreach (object e in (IList)v)
					{
						list.Add(Remap(e, map));
					}
					return list;
				}
				// These containers, and the Hashtable and ArrayList below, become new containers
				// with the same entries, which are not remapped; Unity does not serialize these
				// types, so it leaves the copy's field as its initializer set it.
				if (def == typeof(Dictionary<,>) || def == typeof(HashSet<>) || def == typeof(Queue<>))
				{
					return Activator.CreateInstance(t, v);
				}
			}
			if (v is Hashtable)
			{
				return new Hashtable((Hashtable)v);
			}
			if (v is ArrayList)
			{
				return new ArrayList((ArrayList)v);
			}
			// Any other reference, such as an instance of a plain class, is shared with the
			// original, whereas Unity's serialization gives the copy its own instance of a
			// serializable class.
			return v;
		}

		static object Remap(object e, Dictionary<Object, Object> map)
		{
			Object o = e as Object;
			Object m;
			return !ReferenceEquals(o, null) && map.TryGetValue(o, out m) ? m : e;
		}
	}
}
