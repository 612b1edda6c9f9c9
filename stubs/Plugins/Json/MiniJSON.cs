// Stands in for MiniJSON's `MiniJSON.Json`; the same behaviour as the global Json.
namespace MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return global::Json.Serialize(obj);
		}
	}
}
