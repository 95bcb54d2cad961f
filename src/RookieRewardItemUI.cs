/*
 * Renders one day of the rookie login bonus: its day label, a normal or deluxe background, and
 * either a taken seal or the first reward's icon and count. Awake disables the Animator, which
 * stays off until PlayReceiveAnim or PlayHightLightAnim enables it and sets its state parameter to
 * 1 or 2.
 */
using UnityEngine;
using Sydaza;

public class RookieRewardItemUI : MonoBehaviour
{
	public Animator animator;

	private HomeInfo.RookieRewardInfo m_rewardInfo;
	
	public UILabel dayNumLabel;
	
	public UILabel equipNumLabel;
	
	public ItemInfoUI itemInfo;
	
	public GameObject overlaySeal;

	public UINotificationLabel rewardNumLabel;
	
	public GameObject normalBgObj;

	public GameObject hightlightBgObj;

	public System.Action m_onReceiveFinishAnim;
	
	void Awake()
	{
		animator.enabled = false;
	}

	public void SetData(HomeInfo.RookieRewardInfo reward, bool taken)
	{
		m_rewardInfo = reward;
		dayNumLabel.text = string.Format(Localizer.Instance.Get("LOGIN_BONUS_DAY_TXT", null), reward.DayId);
		normalBgObj.SetActive(!m_rewardInfo.IsDeluxeReward);
		hightlightBgObj.SetActive(m_rewardInfo.IsDeluxeReward);
		
		if(taken == true)
		{
			overlaySeal.SetActive(true);
			itemInfo.gameObject.SetActive(false);
			rewardNumLabel.gameObject.SetActive(false);
		}
		else
		{
			// Only the first entry of Reward is shown, so an untaken day needs at least one
			// element in the list.
			RewardModel reward_item = m_rewardInfo.Reward[0];
			
			// The count shows only for more than one item; for example, 3 shows "3" and 1 shows
			// nothing.
			rewardNumLabel.gameObject.SetActive(reward_item.EquipNum > 1);
			rewardNumLabel.SetText(reward_item.EquipNum.ToString());
			overlaySeal.SetActive(false);
			itemInfo.gameObject.SetActive(true);
			itemInfo.gameObject.SetActive(true);
			
			DropCategory cat = (DropCategory)reward_item.EquipCategory;
			itemInfo.ShowIcon(cat, reward_item.EquipId);
		}
	}
	
	public void PlayReceiveAnim()
	{
		animator.enabled = true;
		// The Animator's state parameter selects the clip: 1 here, 2 in PlayHightLightAnim.
		animator.SetInteger("state", 1);
	}
	
	/// <summary>
	/// Invoked by name from the animation event at the end of the receive clip.
	/// </summary>
	void OnFinishReceiveAnim()
	{
		if(m_onReceiveFinishAnim != null)
		{
			m_onReceiveFinishAnim();
		}
	}
	
	public void PlayHightLightAnim()
	{
		animator.enabled = true;
		animator.SetInteger("state", 2);
	}
}
