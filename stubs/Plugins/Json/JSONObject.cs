// Stands in for the JSONObject class (parse JSON text, read fields, numbers and strings), parsing through System.Text.Json.
using System.Text.Json;

public class JSONObject
{
	public enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL
	}

	public Type type = Type.NULL;
	public float n;
	public string str;

	JsonElement element;

	/// <summary>Unparsable or empty text gives an object of type NULL.</summary>
	public JSONObject(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return;
		}
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				Set(doc.RootElement.Clone());
			}
		}
		catch (JsonException)
		{
			type = Type.NULL;
		}
	}

	JSONObject(JsonElement e)
	{
		Set(e);
	}

	void Set(JsonElement e)
	{
		element = e;
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = (float)e.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	/// <summary>The named field of an object, or null when absent (or when this is not an object).</summary>
	public JSONObject GetField(string name)
	{
		JsonElement value;
		if (type == Type.OBJECT && element.TryGetProperty(name, out value))
		{
			return new JSONObject(value);
		}
		return null;
	}
}
