/*
 * Displays text in a UILabel with a typewriter effect. When the text is wider than the panel's
 * clip width, it scrolls the text left once to reveal the end. SetText measures the text, resets
 * position and timers, and empties the label. Update then adds characters one by one and, when
 * each cooldown expires, calls ScrollNext. ScrollNext tweens the label with iTween and finally
 * snaps it back. After that, once typing has finished, onFinishMove is raised.
 */
using UnityEngine;
using System.Collections;

using System.Text;

public class ScrollableLabelUI : MonoBehaviour
{
	private const float COOL_DOWN_DURATION = 1f;
	
	public bool m_alignCenter;
	
	public UIPanel m_panel;
	
	private UILabel m_textLabel;
	
	private Transform m_textLabelTrans;
	
	private float m_clipSize = 520f;

	private float m_scrollTime = 4f;

	private float m_cooldownTime = COOL_DOWN_DURATION;

	private float m_textSizeDiff;

	private Vector3 m_textSize = Vector3.zero;

	private StringBuilder strBuilder = new StringBuilder();
	
	void Awake()
	{
		m_textLabel = GetComponent<UILabel>();
		m_textLabelTrans = m_textLabel.transform;
		
		m_clipSize = m_panel.clipRange.z;
		// Scroll time is 4 seconds per 520 units of clip width; for example, a 260-wide clip gives
		// 2 seconds.
		m_scrollTime = 4f * (m_clipSize / 520f);
	}
	
	void Reset()
	{
		Vector3 textPos = m_textLabelTrans.localPosition;
		if(m_alignCenter)
		{
			if(m_textSizeDiff > 0)
			{
				textPos.x = -m_clipSize/2;
			}
			else
			{
				textPos.x = -m_textSize.x/2;
			}
		}
		else
		{
			textPos.x = -m_clipSize/2;
		}
		m_textLabelTrans.localPosition = textPos;
		m_cooldownTime = COOL_DOWN_DURATION;
		
		m_scrollTime = 4f * (m_clipSize / 520f);
		
		iTween.Stop(m_textLabelTrans.gameObject);
		// Stopping coroutines cancels a pending YieldFinish, so an old text does not raise
		// onFinishMove.
		StopAllCoroutines();

		m_curPos = 0;
		strBuilder.Length = 0;
	}
	
	string m_text;
	public System.Action onFinishMove;
	
	public void SetText(string text)
	{
		m_text = text;
		m_textLabel.text = text;
		// The width is multiplied by the label's x scale so it compares with the clip width in the
		// same units.
		m_textSize = m_textLabel.font.CalculatePrintedSize(m_textLabel.text, true, m_textLabel.symbolStyle) * m_textLabel.cachedTransform.localScale.x;
		m_textSizeDiff = m_textSize.x - m_clipSize;
		Reset();
		m_textLabel.text = string.Empty;
		
		m_finishedTyping = false;
	}
	
	void ScrollNext()
	{
		// Example: with clip 520 and text 800 wide, the difference is 280 and the target is -540.
		// From -260 the label moves 280 units in 4 × 280/520 ≈ 2.15 seconds. The 3.15-second
		// cooldown calls ScrollNext again one second after the tween stops.
		float desPos = -m_textSizeDiff - m_clipSize/2;
		Vector3 v = m_textLabelTrans.localPosition;
		// Reached the end, or no scrolling needed: snap back, stop scrolling until the next SetText,
		// then wait for typing before calling onFinishMove.
		if(v.x == desPos || m_textSize.x <= m_clipSize)
		{
			if(m_alignCenter)
			{
				if(m_textSize.x > m_clipSize)
				{
					v.x = -m_clipSize*0.5f;
				}
				else
				{
					v.x = -m_textSize.x*0.5f;
				}
			}
			else
			{
				v.x = -m_clipSize*0.5f;
			}
			m_textLabelTrans.localPosition = v;
			m_cooldownTime = COOL_DOWN_DURATION;
			// A zero scroll time stops Update from calling ScrollNext until SetText resets it.
			m_scrollTime = 0f;
			
			StartCoroutine(YieldFinish());
		}
		else
		{
			float sub = Mathf.Abs(desPos - v.x);
			float factor = sub / m_clipSize;
			m_cooldownTime = m_scrollTime * factor + COOL_DOWN_DURATION;
			iTween.MoveTo(m_textLabelTrans.gameObject, iTween.Hash("x", desPos, "time", m_scrollTime * factor, "islocal", true, "easetype", "linear"));
		}
	}
	
	IEnumerator YieldFinish()
	{
		yield return null;
		
		while(m_finishedTyping == false)
		{
			yield return null;
		}
		
		if(onFinishMove != null)
		{
			onFinishMove();
		}
	}
	
	int m_curPos;
	float m_typingCooldown;
	
	private bool m_finishedTyping;
	
	void Update()
	{
		if(m_scrollTime > 0)
		{
			m_cooldownTime -= Time.deltaTime;
			if(m_cooldownTime < 0f)
			{
				ScrollNext();
			}
		}
		
		if(m_text != null && m_finishedTyping == false)
		{
			int length = m_text.Length;
			m_typingCooldown -= Time.deltaTime;
			// An empty string never sets m_finishedTyping, so onFinishMove is not raised for it.
			if(length > 0 && m_typingCooldown < 0f)
			{
				if(m_curPos < length)
				{
					strBuilder.Append(m_text[m_curPos]);
					m_textLabel.text = strBuilder.ToString();
					++m_curPos;
					// The interval shortens by 5 ms per character, from 45 ms after the first
					// character to the 5 ms floor from the ninth onward.
					m_typingCooldown = Mathf.Max(0.05f - 0.005f*m_curPos, 0.005f);
				}
				else
				{
					// Typing is marked finished on the first tick after the last character is
					// shown.
					m_finishedTyping = true;
					m_curPos = 0;
				}
			}
		}
	}
	
	public bool IsFinishTyping()
	{
		return m_finishedTyping;
	}
}
