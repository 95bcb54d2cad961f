// Stand-in for the game engine's WWW: real HTTP (and file://) on a background thread, polled from the
// frame loop. Server names are pointed at this machine by the host map (STUB_HOSTS).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine.Host;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly string m_Url;
		volatile bool m_IsDone;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		HttpWebRequest m_Request;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			string target = HostMap.Rewrite(url);
			ThreadPool.QueueUserWorkItem(_ => Fetch(target, postData, headers ?? new Dictionary<string, string>()));
		}

		void Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				// The engine also takes a path glued to "file:///" ("file:////tmp/x"): extra slashes are one.
				if (url.StartsWith("file://")) { m_Bytes = File.ReadAllBytes(new Uri("file:///" + url.Substring(7).TrimStart('/')).LocalPath); return; }
				m_Request = (HttpWebRequest)WebRequest.Create(url);
				m_Request.Method = postData == null ? "GET" : "POST";
				foreach (var h in headers)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) m_Request.ContentType = h.Value;
					else if (h.Key.Equals("Accept-Encoding", StringComparison.OrdinalIgnoreCase) && h.Value == "") continue;
					else m_Request.Headers[h.Key] = h.Value;
				}
				if (postData != null)
				{
					if (m_Request.ContentType == null) m_Request.ContentType = "application/x-www-form-urlencoded";
					using (Stream s = m_Request.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				HttpWebResponse response;
				try { response = (HttpWebResponse)m_Request.GetResponse(); }
				catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
				using (response)
				{
					m_ResponseHeaders = response.Headers.AllKeys.ToDictionary(k => k.ToUpperInvariant(), k => response.Headers[k]);
					m_ResponseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.StatusDescription;
					using (var ms = new MemoryStream()) { response.GetResponseStream().CopyTo(ms); m_Bytes = ms.ToArray(); }
					if ((int)response.StatusCode >= 400) m_Error = (int)response.StatusCode + " " + response.StatusDescription;
				}
			}
			catch (Exception e) { if (m_Error == null) m_Error = e.Message; }
			finally { m_IsDone = true; }
		}

		public bool isDone { get { return m_IsDone; } }
		public string error { get { return m_IsDone ? m_Error : null; } }
		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		/// <summary>Sizes the texture from the downloaded PNG or JPG (Texture2D.LoadImage).</summary>
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
		/// <summary>A new texture on each call, sized from the downloaded PNG or JPG (Texture2D.LoadImage).</summary>
		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		/// <summary>UTF-8 percent-encoding: letters, digits and "-._~" stay, a space becomes "+", hex digits are lower-case.</summary>
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>Aborts a request still running; it then ends with an error.</summary>
		public void Dispose()
		{
			if (m_IsDone) return;
			m_Error = "aborted";
			if (m_Request != null) m_Request.Abort();
		}
	}
}

namespace UnityEngine.Host
{
	/// <summary>
	/// STUB_HOSTS ("name=127.0.0.1:port,other=127.0.0.1:port") points the server names that the code
	/// names at this machine; a mapped URL is asked over plain HTTP.
	/// </summary>
	public static class HostMap
	{
		public static string Rewrite(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Scheme == "file") return url;
			foreach (string entry in (Environment.GetEnvironmentVariable("STUB_HOSTS") ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = entry.Split('=');
				if (pair.Length != 2 || !pair[0].Equals(uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
				var builder = new UriBuilder(uri) { Scheme = "http" };
				string[] hostPort = pair[1].Split(':');
				builder.Host = hostPort[0];
				builder.Port = hostPort.Length > 1 ? int.Parse(hostPort[1]) : 80;
				return builder.Uri.ToString();
			}
			return url;
		}
	}
}
