using UnityEngine;

/// <summary>The game's alpha tween: fades the widget on its object from "from" to "to" over the duration; Reset starts it again.</summary>
public class ExTweenAlpha : MonoBehaviour
{
	public float from = 0f;
	public float to = 1f;
	public float duration = 0.3f;
	float m_elapsed;

	public void Reset()
	{
		m_elapsed = 0f;
		Apply();
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		Apply();
	}

	void Apply()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) { widget.alpha = Mathf.Lerp(from, to, duration > 0f ? m_elapsed / duration : 1f); }
	}
}

/// <summary>The game's scale tween: scales its object from "from" to "to" over the duration; Reset starts it again.</summary>
public class ExTweenScale : MonoBehaviour
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public float duration = 0.3f;
	float m_elapsed;

	public void Reset()
	{
		m_elapsed = 0f;
		Apply();
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		Apply();
	}

	void Apply()
	{
		transform.localScale = from + (to - from) * Mathf.Clamp01(duration > 0f ? m_elapsed / duration : 1f);
	}
}
