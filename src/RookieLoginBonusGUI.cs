/*
 * Shows the rookie login bonus calendar and steps through its reveal. SetData builds one
 * RookieRewardItemUI row per reward, at most 14, in uiGrid. It remembers the rows for the current
 * and next day, then starts StartAnim. StartAnim waits until the node is ready, shows the title
 * and description, and plays the current day's receive animation. Each OnOK tap then advances
 * m_currentAnimStep: first it shows tomorrow's text and highlights the next row, then it closes or
 * opens the deluxe popup, whose onClose hides this one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Sydaza;

public class RookieLoginBonusGUI : PopupGUINode
{
	public class RookieLoginBonusGUILoader : PrefabLoader
	{
		protected override UnityEngine.Object Load()
		{
			return Resources.Load("UI/RookieLoginBonus/RookieLoginBonus");
		}
	}
	
	public const string GUI_NAME = "RookieLoginBonus";
	
	public GameObject okButton;
	
	public GameObject titleObj;

	public GameObject rewardPrefab;
	
	public ScrollableLabelUI descriptionScrollabelUI;
	
	public Animator titleAnimator;

	public UIGrid uiGrid;

	private HomeInfo.RookieLoginBonusInfo m_data;
	
	private RookieRewardItemUI m_currentRewardUI;
	
	private RookieRewardItemUI m_nextRewardUI;
	
	/// <summary>
	/// The values must stay in this order, because StartAnim and OnOK advance the step with ++.
	/// </summary>
	private enum AnimationStep
	{
		WaitForReady = 0,
		ReceiveReward,
		NextReward,
		Done
	}

	private AnimationStep m_currentAnimStep;
	
	public void SetData(HomeInfo.RookieLoginBonusInfo data)
	{
		descriptionScrollabelUI.SetText(string.Empty);
		
		m_data = data;
		
		Transform rewardsContainer = uiGrid.transform;
		Utility.DestroyAllChild(rewardsContainer);
		
		int rewardsCount = m_data.Rewards != null ? m_data.Rewards.Count : 0;
		if(rewardsCount > 14)
		{//cut the extra days
			// Past days are dropped from the front while any remain, then future days from the
			// end. For example, days 1 to 20 with current day 3 lose days 1 and 2, then 20 down to
			// 17, leaving days 3 to 16. The list is changed in place.
			while(m_data.Rewards.Count > 14)
			{
				if(m_data.Rewards[0].DayId < m_data.CurrentDayId)
				{
					m_data.Rewards.RemoveAt(0);
				}
				else
				{
					m_data.Rewards.RemoveAt(m_data.Rewards.Count - 1);
				}
			}
			rewardsCount = m_data.Rewards.Count;
		}
		
		for(int i=0; i<rewardsCount; i++)
		{
			GameObject rewardObj = NGUITools.AddChild(rewardsContainer.gameObject, rewardPrefab);
			RookieRewardItemUI rewardItemUI = rewardObj.GetComponent<RookieRewardItemUI>();
			
			// Only days before CurrentDayId show as taken; the current day's row plays its receive
			// animation later instead.
			bool taken = m_data.Rewards[i].DayId < m_data.CurrentDayId;
			rewardItemUI.SetData(m_data.Rewards[i], taken);
			
			if(m_data.Rewards[i].DayId == m_data.CurrentDayId)
			{
				m_currentRewardUI = rewardItemUI;
			}
			
			if(m_data.Rewards[i].DayId == m_data.CurrentDayId + 1)
			{
				m_nextRewardUI = rewardItemUI;
			}
		}

		// If no entry matches CurrentDayId, m_currentRewardUI keeps its previous value, null or
		// destroyed with the old rows, and PlayReceiveAnim plays nothing.
		StartCoroutine(StartAnim());
	}
	
	IEnumerator StartAnim()
	{
		// The first frame is skipped before m_isReady is checked.
		yield return null;// wait next frame to display the correct tutorial status

		while(!m_isReady)
		{
			yield return null;
		}

		titleObj.SetActive(true);
		titleAnimator.enabled = true;
		
		descriptionScrollabelUI.SetText(m_data.Desc);
		GameFlowManager.WaitSomeTimeThenCallback(this, PlayReceiveAnim, 1.3f);
		// Moves from WaitForReady to ReceiveReward; taps on OK before this point fall into the
		// WaitForReady case and do nothing.
		m_currentAnimStep++;
	}

	void PlayReceiveAnim()
	{
		if(m_currentRewardUI != null)
		{
			m_currentRewardUI.PlayReceiveAnim();
		}
	}

	void PlayNextRewardAnim()
	{
		// The step check skips the highlight if OK was tapped again during the one-second delay,
		// since the step has then moved past NextReward.
		if(m_nextRewardUI != null && m_currentAnimStep == AnimationStep.NextReward)
		{
			m_nextRewardUI.PlayHightLightAnim();
		}
	}

	void LoadTestData()
	{
		string str = (Resources.Load("rookie_login_test") as TextAsset).text;
		m_data = PersistantModel.CreateObject<HomeInfo.RookieLoginBonusInfo>(str);
	}
	
	private void OnOK()
	{
		switch(m_currentAnimStep)
		{
		case AnimationStep.WaitForReady:
			break;
		case AnimationStep.ReceiveReward:
			if(string.IsNullOrEmpty(m_data.TomorrowDesc) == true)
			{
				// With no text for tomorrow, the recursive call runs the NextReward step at once,
				// so a single tap closes the popup or opens the deluxe popup.
				m_currentAnimStep++;
				OnOK();
			}
			else
			{
				descriptionScrollabelUI.SetText(m_data.TomorrowDesc);
				GameFlowManager.WaitSomeTimeThenCallback(this, PlayNextRewardAnim, 1f);
				m_currentAnimStep++;
			}
			break;
		case AnimationStep.NextReward:
			// The step becomes Done before either branch, so later taps reach the default case.
			m_currentAnimStep++;
			if(string.IsNullOrEmpty(m_data.DeluxeRewardsImage) == true)
			{
				Hide();
			}
			else
			{
				RookieLoginBonusDeluxeGUI bonusDeluxeGUI = GUIManager.Instance.LoadPopup<RookieLoginBonusDeluxeGUI, RookieLoginBonusDeluxeGUI.RookieLoginBonusDeluxeGUILoader>(RookieLoginBonusDeluxeGUI.GUI_NAME);
				bonusDeluxeGUI.SetImageUrl(m_data.DeluxeRewardsImage);
				// This popup stays open under the deluxe popup and hides only when that one
				// closes.
				bonusDeluxeGUI.onClose = Hide;
			}
			break;
		 default:
		 	break;
		}
	}
	
	protected override void OnBackground(EdgeGUINode forgroundNode)
	{
		base.OnBackground(forgroundNode);
		
		// When a TutorialGUI comes to the front and TutorialStatus is 9999, the method returns
		// early and leaves the OK button and next-row animation as they are.
		if(forgroundNode is TutorialGUI)
		{
			if(UserData.Instance.Model.TutorialStatus == 9999)
			{
				return;
			}
		}
		
		if(okButton != null)
		{
			okButton.SetActive(false);
		}
		
		if(m_nextRewardUI != null)
		{
			m_nextRewardUI.animator.enabled = false;
		}
	}
}
