// Stands in for the Unity engine (WWW, WWWForm): real HTTP through HttpClient, a plain stand-in, not the engine.
// texture and textureNonReadable give a blank Texture2D of the downloaded image's size (8x8 when the bytes are no image); assetBundle a blank AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IPolledYield
	{
		// a connection idle for 10 s is not used again: the server's listener closes an idle one at 15 s, and a request sent on it
		// as it closes fails (the raid's close-room request comes about 15 s after the last one)
		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false, UseProxy = false, AllowAutoRedirect = true, PooledConnectionIdleTimeout = TimeSpan.FromSeconds(10) }) { Timeout = TimeSpan.FromSeconds(100) };
		static readonly List<Task> s_Pending = new List<Task>();

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		volatile bool m_Done;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			StandIn.Host.OnRequested(url);
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				m_Task = Task.Run(() => ReadFile(url.Substring(7)));
				lock (s_Pending) s_Pending.Add(m_Task);
				return;
			}
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			m_Task = Send(req);
			lock (s_Pending) s_Pending.Add(m_Task);
		}

		// a file:// URL reads the local file
		void ReadFile(string path)
		{
			try { m_Bytes = File.ReadAllBytes(Uri.UnescapeDataString(path)); }
			catch (Exception) { m_Error = "Couldn't open file " + path; }
			finally { m_Done = true; }
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await s_Client.SendAsync(req, m_Cancel.Token).ConfigureAwait(false))
				{
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					headers["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_Bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					m_ResponseHeaders = headers;
					if ((int)res.StatusCode >= 400) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) when (m_Cancel.IsCancellationRequested) { m_Error = "aborted"; }
			catch (OperationCanceledException) { m_Error = "Request timeout"; }
			catch (HttpRequestException e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
			catch (Exception e) { m_Error = e.Message; }
			finally { m_Done = true; }
		}

		// the player loop waits, up to a frame's time, for requests in flight, so that time runs as it does in a real frame
		internal static void WaitForPending(float seconds)
		{
			Task[] pending;
			lock (s_Pending)
			{
				s_Pending.RemoveAll(t => t.IsCompleted);
				pending = s_Pending.ToArray();
			}
			if (pending.Length > 0) Task.WaitAny(pending, TimeSpan.FromSeconds(seconds));
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		bool IPolledYield.Done { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0.5f; } }
		public int size { get { return m_Done ? m_Bytes.Length : 0; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }
		// each read makes a new texture, as Unity's does
		public Texture2D texture { get { Texture2D t = new Texture2D(8, 8); t.LoadImage(bytes); return t; } }
		public Texture2D textureNonReadable { get { return texture; } }
		public AssetBundle assetBundle { get { return new AssetBundle(); } }
		public AudioClip audioClip { get { return AudioClip.Blank(url); } }

		public void Dispose()
		{
			if (!m_Done) m_Cancel.Cancel();
		}

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			StringBuilder b = new StringBuilder();
			foreach (byte c in e.GetBytes(s))
			{
				if (c == ' ') b.Append('+');
				else if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') b.Append((char)c);
				else b.Append('%').Append(c.ToString("x2"));
			}
			return b.ToString();
		}
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') bytes.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length && IsHex(s[i + 1]) && IsHex(s[i + 2])) { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
				else bytes.AddRange(e.GetBytes(c.ToString()));
			}
			return e.GetString(bytes.ToArray());
		}
		static bool IsHex(char c) { return Uri.IsHexDigit(c); }
	}


	public sealed class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Values = new List<byte[]>();
		readonly List<string> m_FileNames = new List<string>();
		readonly List<string> m_Types = new List<string>();
		readonly string m_Boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		bool m_Multipart;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Names.Add(fieldName); m_Values.Add(e.GetBytes(value)); m_FileNames.Add(null); m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_Multipart = true;
			m_Names.Add(fieldName); m_Values.Add(contents); m_FileNames.Add(fileName ?? fieldName + ".dat"); m_Types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream s = new MemoryStream();
				if (!m_Multipart)
				{
					for (int i = 0; i < m_Names.Count; i++)
					{
						if (i > 0) s.WriteByte((byte)'&');
						Write(s, WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i])));
					}
					return s.ToArray();
				}
				for (int i = 0; i < m_Names.Count; i++)
				{
					Write(s, "--" + m_Boundary + "\r\n");
					if (m_FileNames[i] == null) Write(s, "Content-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\"\r\n\r\n");
					else Write(s, "Content-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\"; filename=\"" + m_FileNames[i] + "\"\r\n\r\n");
					s.Write(m_Values[i], 0, m_Values[i].Length);
					Write(s, "\r\n");
				}
				Write(s, "--" + m_Boundary + "--\r\n");
				return s.ToArray();
			}
		}
		static void Write(MemoryStream s, string text) { byte[] b = Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); }
	}
}
