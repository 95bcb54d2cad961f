// Stand-in for the iTween plug-in: MoveTo moves an object's position ("x", "y", "z" or "position";
// "islocal"), ScaleTo its local scale ("scale"), ValueTo a float ("from", "to", sent each frame as
// "onupdate"), over "time" seconds after "delay" with linear easing, then sends "oncomplete" to
// "oncompletetarget" (else the object); Stop ends the object's tweens. Keys are case-blind, as iTween's.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Scale, Value }

	Hashtable m_Args;
	Kind m_Kind;
	Vector3 m_From, m_To;
	float m_Time, m_Delay, m_Elapsed;
	bool m_IsLocal;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i] is string ? ((string)args[i]).ToLowerInvariant() : args[i]] = args[i + 1];
		return table;
	}

	static iTween Add(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_Args = args;
		tween.m_Kind = kind;
		tween.m_Time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.m_Delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
		return tween;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, args, Kind.Move);
		tween.m_IsLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		tween.m_From = tween.m_IsLocal ? target.transform.localPosition : target.transform.position;
		Vector3 to = args.ContainsKey("position") ? (Vector3)args["position"] : tween.m_From;
		if (args.ContainsKey("x")) to.x = System.Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) to.y = System.Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) to.z = System.Convert.ToSingle(args["z"]);
		tween.m_To = to;
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, args, Kind.Scale);
		tween.m_From = target.transform.localScale;
		tween.m_To = args.ContainsKey("scale") ? (Vector3)args["scale"] : tween.m_From;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, args, Kind.Value);
		tween.m_From = new Vector3(System.Convert.ToSingle(args["from"]), 0f, 0f);
		tween.m_To = new Vector3(System.Convert.ToSingle(args["to"]), 0f, 0f);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) Destroy(tween);
	}

	void Update()
	{
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed < m_Delay) return;
		float elapsed = m_Elapsed - m_Delay;
		float t = m_Time > 0f && elapsed < m_Time ? elapsed / m_Time : 1f;
		Vector3 p = m_From + (m_To - m_From) * t;
		if (m_Kind == Kind.Scale) transform.localScale = p;
		else if (m_Kind == Kind.Value) Send("onupdate", p.x);
		else if (m_IsLocal) transform.localPosition = p; else transform.position = p;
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
