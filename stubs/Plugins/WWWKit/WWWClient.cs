// Stand-in for the WWWKit plug-in's HTTP client: runs a WWW request on the caller's coroutines and
// calls OnDone on a successful answer, OnFail on a transport error, a non-success status or the timeout.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WWWKit
{
	public class WWWClient
	{
		readonly MonoBehaviour m_CoroutineProvider;
		readonly string m_Url;
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		/// <summary>Seconds of real time before the request is abandoned; 0 waits for ever.</summary>
		public float Timeout { get; set; }
		public Action<WWW> OnDone { get; set; }
		public Action<WWW> OnFail { get; set; }

		public WWWClient(MonoBehaviour coroutineProvider, string url)
		{
			m_CoroutineProvider = coroutineProvider;
			m_Url = url;
		}

		public void AddHeader(string name, string value) { m_Headers[name] = value; }

		/// <summary>POSTs the body with the headers added.</summary>
		public void RequestJson(byte[] body) { m_CoroutineProvider.StartCoroutine(Request(new WWW(m_Url, body, m_Headers))); }

		IEnumerator Request(WWW www)
		{
			float deadline = Time.realtimeSinceStartup + Timeout;
			while (!www.isDone)
			{
				if (Timeout > 0 && Time.realtimeSinceStartup > deadline)
				{
					Debug.LogWarning("WWWClient: timed out after " + Timeout + "s: " + m_Url);
					www.Dispose();
					break;
				}
				yield return null;
			}
			while (!www.isDone) yield return null;
			if (string.IsNullOrEmpty(www.error)) { if (OnDone != null) OnDone(www); }
			else if (OnFail != null) OnFail(www);
		}
	}
}
