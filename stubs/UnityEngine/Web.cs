// Stand-in for Unity's WWW, WWWForm and AssetBundle. WWW makes a real HTTP request
// through HttpClient; isDone turns true at the first frame start after the answer (or the failure)
// is in, never in the frame that made the request, as in Unity. An AssetBundle here
// is the plainest form the remote config payload needs: a JSON object of asset name to text; a name
// that the player registered (Engine.RegisterBundleAsset) stands for its template, a prefab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		public void AddField(string fieldName, string value) { }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_task;
		bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		AssetBundle m_bundle;

		public string url { get; private set; }
		public bool isDone { get { return m_task == null || m_done; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? m_error : null; } }
		public string text { get { Wait(); return Encoding.UTF8.GetString(m_bytes); } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_headers : new Dictionary<string, string>(); } }
		public Texture2D texture { get { Wait(); return new Texture2D(4, 4); } }
		public AssetBundle assetBundle
		{
			get
			{
				Wait();
				if (m_bundle == null && m_error == null) m_bundle = AssetBundle.FromBytes(m_bytes);
				return m_bundle;
			}
		}

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
			{
				foreach (var h in headers)
				{
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			m_task = Send(request);
			lock (s_pending) s_pending.Add(this);
		}

		static readonly List<WWW> s_pending = new List<WWW>();

		/// <summary>
		/// Waits (in real time) for the requests in flight and marks them done, so an answer arrives
		/// at the frame's start and runs repeat whatever the network's speed.
		/// </summary>
		internal static void WaitForPending()
		{
			WWW[] pending;
			lock (s_pending) { pending = s_pending.ToArray(); s_pending.Clear(); }
			if (pending.Length > 0) Task.WaitAll(pending.Select(w => w.m_task).ToArray(), TimeSpan.FromSeconds(35));
			foreach (var w in pending) w.m_done = true;
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (var response = await s_client.SendAsync(request).ConfigureAwait(false))
				{
					var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					m_headers = headers;
					m_bytes = body;
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
			}
		}

		void Wait()
		{
			if (m_task != null && !m_task.IsCompleted) m_task.Wait();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
		public void Dispose() { }
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> m_assets = new Dictionary<string, string>();

		internal static AssetBundle FromBytes(byte[] data)
		{
			var bundle = new AssetBundle();
			try
			{
				using (var doc = JsonDocument.Parse(data))
				{
					foreach (var p in doc.RootElement.EnumerateObject())
						bundle.m_assets[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				}
			}
			catch (JsonException) { return null; }
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type)
		{
			string text;
			Object template;
			if (!m_assets.TryGetValue(name, out text)) return null;
			if (Engine.s_bundleAssets.TryGetValue(name, out template)) return type.IsInstanceOfType(template) ? template : null;
			return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(text) { name = name } : null;
		}
		public T[] LoadAllAssets<T>() where T : Object
		{
			return m_assets.Keys.Select(k => LoadAsset<T>(k)).Where(a => !(a is null)).ToArray();
		}
		public void Unload(bool unloadAllLoadedObjects) { m_assets.Clear(); }
	}
}

namespace UnityEngine
{
	public enum NetworkLogLevel { Off, Informational, Full = 3 }
}
