using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using Sydaza;
using UnityEngine;

/// <summary>
/// Runs requests against the API server (GameSetting.SubmissionInfo.ApServerDomainName + entry point).
/// POST sends the JSON of send; GET sends send.ToString() as the query. The server answers
/// {"Code": n, "Message": text, "Data": answer}; Code 0 is success. The callback runs once, on the
/// main thread.
/// </summary>
public static class RemoteWrapper
{
	private class Answer<T>
	{
		public RemoteFeaturesCodes Code;
		public string Message;
		public T Data;
	}

	private static readonly HashSet<Type> s_running = new HashSet<Type>();

	/// <summary>False, with no callback, when a SingleAction request of the same class is still running.</summary>
	public static bool PerformRequest<TSend, TReceive>(DataRetrieveRemoteFeature<TSend, TReceive> request, TSend send,
	                                                   Action<RemoteFeatureAnswerStatus, TReceive> callback)
	{
		if (request.mode == FeatureModes.SingleAction && !s_running.Add(request.GetType())) {
			Debug.LogWarning("RemoteWrapper: " + request.entryPoint + " is already running");
			return false;
		}
		CoroutineManager.instance.StartCoroutine(Perform(request, send, callback));
		return true;
	}

	private static IEnumerator Perform<TSend, TReceive>(DataRetrieveRemoteFeature<TSend, TReceive> request, TSend send,
	                                                    Action<RemoteFeatureAnswerStatus, TReceive> callback)
	{
		string url = GameSetting.SubmissionInfo.ApServerDomainName + request.entryPoint;
		WWW www;
		if (request.config.requestType == HttpRequest.RequestTypes.GET) {
			string query = send == null ? string.Empty : send.ToString();
			www = new WWW(string.IsNullOrEmpty(query) ? url : url + "?" + query);
		} else {
			var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
			www = new WWW(url, Encoding.UTF8.GetBytes(JsonWriter.Serialize(send)), headers);
		}
		yield return www;
		s_running.Remove(request.GetType());

		var status = new RemoteFeatureAnswerStatus();
		TReceive data = default(TReceive);
		Answer<TReceive> answer = null;
		try {
			answer = JsonReader.Deserialize<Answer<TReceive>>(www.text);
		} catch (Exception e) {
			status.error = e.Message;
		}
		if (answer == null) {
			status.code = string.IsNullOrEmpty(www.error) ? RemoteFeaturesCodes.INVALID_ANSWER : RemoteFeaturesCodes.CONNECTION_ERROR;
			status.error = www.error ?? status.error ?? "no answer";
		} else {
			status.code = answer.Code;
			status.error = answer.Message;
			status.success = answer.Code == RemoteFeaturesCodes.SUCCESS;
			data = answer.Data;
		}
		callback(status, data);
	}
}
