// Stands in for the global MiniJSON-style `Json` class (Deserialize/Serialize), parsing through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// Parses JSON text through System.Text.Json into dictionaries, lists, long, double, string, bool
/// or null, and writes such values back out by hand. A whole number that fits in Int64 comes back
/// as long, and any other number as double. When writing, strings are checked before enumerables
/// and dictionaries before other enumerables, so strings stay strings and dictionaries become
/// objects rather than arrays of entries.
/// </summary>
public static class Json
{
	/// <summary>
	/// Parses JSON into Dictionary&lt;string,object&gt;, List&lt;object&gt;, long, double, string, bool or null.
	/// Gives null for null or unparsable text.
	/// </summary>
	public static object Deserialize(string json)
	{
		if (json == null)
		{
			return null;
		}
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return ToObject(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object ToObject(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					dict[p.Name] = ToObject(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l))
				{
					return l;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	/// <summary>
	/// Writes dictionaries as objects (keys by ToString), other enumerables as arrays, numbers in
	/// invariant culture; any other object as its ToString() string. Non-ASCII is escaped as \uXXXX.
	/// </summary>
	public static string Serialize(object obj)
	{
		StringBuilder sb = new StringBuilder();
		WriteValue(sb, obj);
		return sb.ToString();
	}

	static void WriteValue(StringBuilder sb, object value)
	{
		if (value == null)
		{
			sb.Append("null");
		}
		else if (value is string)
		{
			WriteString(sb, (string)value);
		}
		else if (value is bool)
		{
			sb.Append((bool)value ? "true" : "false");
		}
		else if (value is char)
		{
			WriteString(sb, value.ToString());
		}
		else if (value is IDictionary)
		{
			IDictionary dict = (IDictionary)value;
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in dict)
			{
				if (!first)
				{
					sb.Append(',');
				}
				WriteString(sb, entry.Key.ToString());
				sb.Append(':');
				WriteValue(sb, entry.Value);
				first = false;
			}
			sb.Append('}');
		}
		else if (value is IEnumerable)
		{
			sb.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value)
			{
				if (!first)
				{
					sb.Append(',');
				}
				WriteValue(sb, item);
				first = false;
			}
			sb.Append(']');
		}
		else if (value is float)
		{
			sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is double)
		{
			sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (IsInteger(value))
		{
			sb.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
		}
		else
		{
			WriteString(sb, value.ToString());
		}
	}

	static bool IsInteger(object value)
	{
		return value is int || value is uint || value is long || value is ulong
			|| value is short || value is ushort || value is byte || value is sbyte;
	}

	static void WriteString(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"':
					sb.Append("\\\"");
					break;
				case '\\':
					sb.Append("\\\\");
					break;
				case '\b':
					sb.Append("\\b");
					break;
				case '\f':
					sb.Append("\\f");
					break;
				case '\n':
					sb.Append("\\n");
					break;
				case '\r':
					sb.Append("\\r");
					break;
				case '\t':
					sb.Append("\\t");
					break;
				default:
					if (c < ' ' || c > '~')
					{
						sb.Append("\\u");
						sb.Append(((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
					break;
			}
		}
		sb.Append('"');
	}
}
