using System.Collections;
using Sydaza;
using UnityEngine;

/// <summary>
/// A screen or popup of the game. Each time it is enabled it plays its show effect (m_tweenEffect)
/// on its RootTransform and becomes ready (m_isReady, OnNodeReady) when that has finished, at the
/// earliest on the next frame.
/// </summary>
public class EdgeGUINode : GUINode
{
	public enum ScreenId
	{
		UNKNOWN = 0,
		HOME,
		GIFTBOX,
		GEAR_EQUIP_AUTO_SET_POPUP,
		ITEM_EXCHANGE,
	}

	public enum TweenEffect
	{
		None,
		FallDown,
		LeftToRight,
		RightToLeft,
	}

	[SerializeField]
	protected internal ScreenId m_screenId;
	[SerializeField]
	protected TweenEffect m_tweenEffect;
	protected bool m_isReady;

	protected virtual void OnEnable()
	{
		m_isReady = false;
		OnNodeEnable();
		StartCoroutine(PlayShowEffect());
	}

	protected virtual void OnDisable()
	{
		m_isReady = false;
		OnNodeDisable();
	}

	private IEnumerator PlayShowEffect()
	{
		yield return null;
		TweenHelper.Play(rootTransform != null ? rootTransform : transform, true, m_tweenEffect, gameObject, "OnShowEffectFinished");
	}

	private void OnShowEffectFinished()
	{
		OnNodeReady();
	}

	protected virtual void OnNodeReady()
	{
		m_isReady = true;
	}

	protected virtual void OnNodeEnable() {}

	protected virtual void OnNodeDisable() {}

	/// <summary>Another node has come in front of this one.</summary>
	protected virtual void OnBackground(EdgeGUINode forgroundNode) {}

	internal void SendToBackground(EdgeGUINode forgroundNode)
	{
		OnBackground(forgroundNode);
	}
}
