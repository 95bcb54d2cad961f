using System.Collections.Generic;
using UnityEngine;

/// <summary>A box of a clip, its center and half size in the art's space (the art faces -x); i to j are the layers it reaches.</summary>
public class AnimClipOBB
{
	public Vector2 center;
	public Vector2 extents;
	public int i;
	public int j;
}

/// <summary>A hit window of a clip: from start to end (seconds), with its box and hit effect.</summary>
public class AnimClipHitDef
{
	public string effectName;
	public float start;
	public float end;
	public AnimClipOBB box;
}

/// <summary>
/// The hit windows of a character's clips (AnimExtra/&lt;name&gt;.json): the windows that open (true)
/// or close (false) since the last call, and the boxes of the open ones.
/// </summary>
public class AnimExtraController
{
	class HitFile { public float start; public float end; public string effectName; public float[] center; public float[] extents; }
	class ClipFile { public string name; public HitFile[] hits; }
	class ExtraFile { public ClipFile[] clips; }

	private readonly Character m_owner;
	private readonly Dictionary<int, List<AnimClipHitDef>> m_clips = new Dictionary<int, List<AnimClipHitDef>>();
	private int m_lastHash;
	private float m_lastTime;

	public AnimExtraController(string name, Character owner)
	{
		m_owner = owner;
		TextAsset text = Resources.Load("AnimExtra/" + name) as TextAsset;
		if (text == null) { return; }
		foreach (ClipFile clip in JsonFx.Json.JsonReader.Deserialize<ExtraFile>(text.text).clips) {
			List<AnimClipHitDef> hits = new List<AnimClipHitDef>();
			foreach (HitFile h in clip.hits) {
				hits.Add(new AnimClipHitDef { effectName = h.effectName, start = h.start, end = h.end, box = new AnimClipOBB {
					center = new Vector2(h.center[0], h.center[1]), extents = new Vector2(h.extents[0], h.extents[1]) } });
			}
			m_clips[Animator.StringToHash(clip.name)] = hits;
		}
	}

	private float CurrentTime(out int hash)
	{
		AnimatorStateInfo info = m_owner.m_animator.GetCurrentAnimatorStateInfo(0);
		hash = info.nameHash;
		float time = info.normalizedTime * info.length;
		return info.loop && info.length > 0 ? time % info.length : time;
	}

	/// <summary>The windows that opened (true) or closed (false) since the last call (empty when none, while the state has windows); else null.</summary>
	public List<KeyValuePair<AnimClipHitDef, bool>> GetHitEvents()
	{
		int hash;
		float time = CurrentTime(out hash);
		List<KeyValuePair<AnimClipHitDef, bool>> events = null;
		List<AnimClipHitDef> hits;
		// A looping state that wrapped starts its windows again.
		if (hash != m_lastHash || time < m_lastTime) {
			// Another state (or a new loop): the windows still open close, and this state's start from its beginning.
			if (m_clips.TryGetValue(m_lastHash, out hits)) {
				foreach (AnimClipHitDef hit in hits) {
					if (m_lastTime >= hit.start && m_lastTime < hit.end) { Add(ref events, hit, false); }
				}
			}
			m_lastHash = hash;
			m_lastTime = -1f;
		}
		if (m_clips.TryGetValue(hash, out hits)) {
			foreach (AnimClipHitDef hit in hits) {
				if (hit.start > m_lastTime && hit.start <= time) { Add(ref events, hit, true); }
				if (hit.end > m_lastTime && hit.end <= time) { Add(ref events, hit, false); }
			}
		}
		m_lastTime = time;
		return events == null && hits != null ? new List<KeyValuePair<AnimClipHitDef, bool>>() : events;
	}

	private static void Add(ref List<KeyValuePair<AnimClipHitDef, bool>> events, AnimClipHitDef hit, bool open)
	{
		if (events == null) { events = new List<KeyValuePair<AnimClipHitDef, bool>>(); }
		events.Add(new KeyValuePair<AnimClipHitDef, bool>(hit, open));
	}

	/// <summary>The world boxes of the current state's windows open now, on the owner's layer.</summary>
	public void GetOBBs(List<AnimClipOBB> list, CellMap map)
	{
		list.Clear();
		int hash;
		float time = CurrentTime(out hash);
		List<AnimClipHitDef> hits;
		if (!m_clips.TryGetValue(hash, out hits)) { return; }
		Vector2 pos = m_owner.movement.GetPosition();
		int layer = m_owner.movement.layer;
		foreach (AnimClipHitDef hit in hits) {
			if (time < hit.start || time > hit.end) { continue; }
			list.Add(new AnimClipOBB {
				center = new Vector2(pos.x - m_owner.m_facing * hit.box.center.x, pos.y + hit.box.center.y),
				extents = hit.box.extents, i = layer, j = layer });
		}
	}
}
