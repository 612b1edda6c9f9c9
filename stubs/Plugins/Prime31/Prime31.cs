// Stands in for Prime31's Prime31.Utils (object logging) and Prime31.Json (JSON encoding), on top of the global Json.
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(global::Json.Serialize(obj));
		}
	}

	public static class Json
	{
		public static string jsonEncode(object obj)
		{
			return global::Json.Serialize(obj);
		}
	}
}
