// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJNI, jvalue): calls go to the handler registered with EngineHost.RegisterJavaClass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			EngineHost.CallJava(className, methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			object r = EngineHost.CallJava(className, methodName, args);
			if (r == null)
			{
				return default(T);
			}
			return r is T ? (T)r : (T)Convert.ChangeType(r, typeof(T));
		}

		public void Dispose()
		{
		}
	}

	public struct jvalue
	{
		public IntPtr l;
	}

	// Handles stand for Java classes, method ids and strings. CallVoidMethod reaches the handler of the method's
	// class (dots for slashes) with the target object handle first, then the arguments (strings made by NewStringUTF
	// come back as strings).
	public static class AndroidJNI
	{
		static readonly Dictionary<long, object> handles = new Dictionary<long, object>();
		static long next = 1;

		static IntPtr Add(object o)
		{
			lock (handles)
			{
				long h = next++;
				handles[h] = o;
				return new IntPtr(h);
			}
		}

		static object Get(IntPtr h)
		{
			lock (handles)
			{
				object o;
				return handles.TryGetValue(h.ToInt64(), out o) ? o : null;
			}
		}

		public static IntPtr FindClass(string name)
		{
			return Add(name.Replace('/', '.'));
		}

		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
		{
			return Add(new string[] { (string)Get(clazz), name });
		}

		public static IntPtr NewStringUTF(string bytes)
		{
			return Add(bytes);
		}

		public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			string[] method = Get(methodID) as string[];
			if (method == null)
			{
				Debug.LogError("AndroidJNI.CallVoidMethod: unknown method id");
				return;
			}
			object[] callArgs = new object[args.Length + 1];
			callArgs[0] = obj;
			for (int i = 0; i < args.Length; i++)
			{
				object v = Get(args[i].l);
				callArgs[i + 1] = v != null ? v : (object)args[i].l;
			}
			EngineHost.CallJava(method[0], method[1], callArgs);
		}
	}
}
