using UnityEngine;

/// <summary>Dots under paged content: the current page's dot is lit; the index wraps around.</summary>
public class PageIndicatorController : MonoBehaviour
{
	public GameObject[] activeDots;
	int m_current;

	public int CurrentPageIndex
	{
		get { return m_current; }
		set {
			int count = activeDots.Length;
			m_current = count > 0 ? ((value % count) + count) % count : 0;
			for (int i = 0; i < count; i++) activeDots[i].SetActive(i == m_current);
		}
	}
}
