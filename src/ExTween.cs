using UnityEngine;

/// <summary>The game's tweens: from "from" to "to" over the duration, applied each frame; Reset starts one again.</summary>
public abstract class ExTween : MonoBehaviour
{
	public float duration = 0.3f;
	float m_elapsed;

	public void Reset()
	{
		m_elapsed = 0f;
		Apply(Factor);
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		Apply(Factor);
	}

	float Factor { get { return Mathf.Clamp01(duration > 0f ? m_elapsed / duration : 1f); } }

	protected abstract void Apply(float factor);
}

/// <summary>Fades the widget on its object.</summary>
public class ExTweenAlpha : ExTween
{
	public float from = 0f;
	public float to = 1f;

	protected override void Apply(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) { widget.alpha = Mathf.Lerp(from, to, factor); }
	}
}

/// <summary>Scales its object.</summary>
public class ExTweenScale : ExTween
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Apply(float factor)
	{
		transform.localScale = from + (to - from) * factor;
	}
}
