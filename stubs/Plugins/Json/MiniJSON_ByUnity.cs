// Stands in for `MiniJSON_ByUnity.Json`; the same behaviour as the global Json.
namespace MiniJSON_ByUnity
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return global::Json.Deserialize(json);
		}
	}
}
