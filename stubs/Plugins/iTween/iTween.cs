// Stand-in for the iTween plug-in: MoveTo moves an object's position ("x", "y", "z" or "position";
// "islocal"; or along the world points of "path"), ScaleTo its local scale ("scale") and ValueTo a
// float ("from", "to") over "time" seconds after "delay", with linear easing, sending "onupdate" to
// "onupdatetarget" each frame (with the value, for ValueTo), then "oncomplete" (with
// "oncompleteparams") to "oncompletetarget" (else the object); Stop ends the object's tweens. Keys
// are case-blind, as iTween's.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Hashtable m_Args;
	Vector3 m_From, m_To;
	float m_Time, m_Elapsed;
	bool m_IsLocal;
	Vector3[] m_Path;
	bool m_Scale;
	bool m_Value;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i] is string ? ((string)args[i]).ToLowerInvariant() : args[i]] = args[i + 1];
		return table;
	}

	static iTween Add(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_Args = args;
		tween.m_Time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.m_Elapsed = args.ContainsKey("delay") ? -System.Convert.ToSingle(args["delay"]) : 0f;
		return tween;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, args);
		tween.m_IsLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		tween.m_From = tween.m_IsLocal ? target.transform.localPosition : target.transform.position;
		Vector3 to = args.ContainsKey("position") ? (Vector3)args["position"] : tween.m_From;
		if (args.ContainsKey("x")) to.x = System.Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) to.y = System.Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) to.z = System.Convert.ToSingle(args["z"]);
		tween.m_To = to;
		tween.m_Path = args["path"] as Vector3[];
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, args);
		tween.m_Scale = true;
		tween.m_IsLocal = true;
		tween.m_From = target.transform.localScale;
		tween.m_To = (Vector3)args["scale"];
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, args);
		tween.m_Value = true;
		tween.m_From = new Vector3(System.Convert.ToSingle(args["from"]), 0f, 0f);
		tween.m_To = new Vector3(System.Convert.ToSingle(args["to"]), 0f, 0f);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) Destroy(tween);
	}

	void Update()
	{
		bool waiting = m_Elapsed < 0f;
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed < 0f) return;
		if (waiting && m_Scale) m_From = transform.localScale;
		float t = m_Time > 0f && m_Elapsed < m_Time ? m_Elapsed / m_Time : 1f;
		Vector3 p = m_From + (m_To - m_From) * t;
		if (m_Path != null && m_Path.Length > 0)
		{
			float along = t * (m_Path.Length - 1);
			int i = Mathf.Min((int)along, m_Path.Length - 2);
			p = m_Path.Length == 1 ? m_Path[0] : m_Path[i] + (m_Path[i + 1] - m_Path[i]) * (along - i);
		}
		if (m_Scale) transform.localScale = p;
		else if (!m_Value) { if (m_IsLocal) transform.localPosition = p; else transform.position = p; }
		Send("onupdate", m_Value ? (object)p.x : null);
		if (t < 1f) return;
		Destroy(this);
		Send("oncomplete", m_Args["oncompleteparams"]);
	}

	void Send(string key, object value)
	{
		if (!m_Args.ContainsKey(key)) return;
		GameObject receiver = m_Args.ContainsKey(key + "target") ? (GameObject)m_Args[key + "target"] : gameObject;
		receiver.SendMessage((string)m_Args[key], value, SendMessageOptions.DontRequireReceiver);
	}
}
