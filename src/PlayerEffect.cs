using UnityEngine;

/// <summary>The player's own effects: the brighten effect shows for its time when a treasure reaches the player.</summary>
public class PlayerEffect : MonoBehaviour
{
	public GameObject brightenEffect;
	public float brightenTime = 0.5f;

	private float m_brightenLeft;

	public void PlayBrightenEffect()
	{
		brightenEffect.SetActive(true);
		m_brightenLeft = brightenTime;
	}

	void Update()
	{
		if (m_brightenLeft > 0 && (m_brightenLeft -= Time.deltaTime) <= 0) {
			brightenEffect.SetActive(false);
		}
	}
}
