// Stand-in for UnityEngine.WWW (HTTP through HttpClient, file:// from disk) and Caching (an in-memory cache of LoadFromCacheOrDownload results).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly string requestUrl;
		volatile bool done;
		volatile float fraction;
		byte[] data;
		string errorText;
		AssetBundle bundle;
		Texture2D tex;

		public WWW(string url) : this(url, null, 0)
		{
		}

		WWW(string url, string cacheKey, int version)
		{
			requestUrl = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = url.Substring(7);
				try
				{
					data = File.ReadAllBytes(path);
				}
				catch (Exception)
				{
					errorText = "Couldn't open file " + path;
				}
				fraction = 1f;
				done = true;
				return;
			}
			EngineHost.WorkStarted();
			Task.Run(async delegate
			{
				try
				{
					await Download(url);
					if (errorText == null && cacheKey != null)
					{
						Caching.Store(cacheKey, version, data);
					}
				}
				catch (Exception e)
				{
					errorText = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				finally
				{
					fraction = 1f;
					done = true;
					EngineHost.WorkEnded();
				}
			});
		}

		WWW(string url, byte[] cached)
		{
			requestUrl = url;
			data = cached;
			fraction = 1f;
			done = true;
		}

		async Task Download(string url)
		{
			using (HttpResponseMessage resp = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
			{
				long total = resp.Content.Headers.ContentLength ?? 0;
				MemoryStream ms = new MemoryStream();
				using (Stream s = await resp.Content.ReadAsStreamAsync())
				{
					byte[] buf = new byte[81920];
					int n;
					while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
					{
						ms.Write(buf, 0, n);
						if (total > 0)
						{
							fraction = Math.Min(0.99f, (float)ms.Length / total);
						}
					}
				}
				data = ms.ToArray();
				if (!resp.IsSuccessStatusCode)
				{
					errorText = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			byte[] cached = Caching.Lookup(url, version);
			return cached != null ? new WWW(url, cached) : new WWW(url, url, version);
		}

		public string url
		{
			get { return requestUrl; }
		}

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			get { return fraction; }
		}

		public string error
		{
			get { return done ? errorText : null; }
		}

		public byte[] bytes
		{
			get { return done && data != null ? data : new byte[0]; }
		}

		public string text
		{
			get { return done && data != null ? Assets.DecodeText(data) : ""; }
		}

		public Texture2D texture
		{
			get
			{
				if (tex == null)
				{
					tex = new Texture2D(2, 2);
					if (done && data != null)
					{
						tex.LoadImage(data);
					}
				}
				return tex;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && done && data != null)
				{
					bundle = AssetBundle.FromBytes(data, requestUrl);
				}
				return bundle;
			}
		}

		/// <summary>
		/// Does nothing: a download already running goes on and its data stays, whereas Unity's
		/// Dispose aborts the request and frees it.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public static class Caching
	{
		/// <summary>
		/// Kept only in memory, so cached downloads are lost when the process ends, unlike Unity's
		/// cache on disk.
		/// </summary>
		static readonly Dictionary<string, byte[]> store = new Dictionary<string, byte[]>();

		/// <summary>
		/// Lookup and Store do not check this flag, so setting it false does not turn caching off
		/// as it does in Unity.
		/// </summary>
		public static bool enabled { get; set; } = true;

		public static bool ready
		{
			get { return true; }
		}

		public static bool IsVersionCached(string url, int version)
		{
			return Lookup(url, version) != null;
		}

		internal static byte[] Lookup(string url, int version)
		{
			lock (store)
			{
				byte[] b;
				return store.TryGetValue(version + "|" + url, out b) ? b : null;
			}
		}

		internal static void Store(string url, int version, byte[] data)
		{
			lock (store)
			{
				store[version + "|" + url] = data;
			}
		}
	}
}
