// Stands in for the game's server: one request's parameters, and the refusal a handler can throw.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	// A POST body: a JSON object whose values the client sends as strings.
	public class Req
	{
		private readonly Dictionary<string, string> args = new Dictionary<string, string>();

		public static Req Parse(string body)
		{
			Req req = new Req();
			if (string.IsNullOrWhiteSpace(body))
			{
				return req;
			}
			using (JsonDocument doc = JsonDocument.Parse(body))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
				{
					return req;
				}
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					req.args[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				}
			}
			return req;
		}

		public bool Has(string key)
		{
			return args.ContainsKey(key);
		}

		public string S(string key)
		{
			string v;
			return args.TryGetValue(key, out v) && v != null ? v : string.Empty;
		}

		public int I(string key)
		{
			int n;
			int.TryParse(S(key), out n);
			return n;
		}

		public ulong U(string key)
		{
			ulong n;
			ulong.TryParse(S(key), out n);
			return n;
		}

		// A parameter that itself holds JSON text; null when it is empty or not JSON.
		public JsonNode J(string key)
		{
			try
			{
				return JsonNode.Parse(S(key));
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static ulong ToU(JsonNode n)
		{
			ulong v;
			return n != null && ulong.TryParse(n.ToString(), out v) ? v : 0;
		}

		public static int ToI(JsonNode n)
		{
			int v;
			if (n != null && n.GetValueKind() == JsonValueKind.True)
			{
				return 1;
			}
			return n != null && int.TryParse(n.ToString(), out v) ? v : 0;
		}

		public static List<ulong> UList(JsonNode n)
		{
			List<ulong> list = new List<ulong>();
			if (n is JsonArray a)
			{
				foreach (JsonNode e in a)
				{
					list.Add(ToU(e));
				}
			}
			return list;
		}
	}

	// Thrown by a handler to refuse a request with the service's error body (status 500).
	public class ServerError : Exception
	{
		public int Code;

		public ServerError(int code, string message) : base(message)
		{
			Code = code;
		}
	}
}
