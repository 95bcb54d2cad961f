/*
 * Fills a horizontally scrolling grid with one cell per ticket, resizes the background for two or
 * for three or more items, and shifts the scroll view so the first cells start centered. SetData
 * must run first: it sets itemNum, which Update uses to show or hide the arrow buttons and
 * ScrollAnimation uses to keep scroll targets between -cellWidth and -cellWidth*(itemNum-2).
 * Scrolling tweens the view's local x, and OnUpdate keeps the panel clip x equal to the negated
 * position so the visible window follows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チケットの入手先、枚数を表示するポップアップ
/// </summary>
public class GearSummonTicketNumPopup : PopupGUINode
{
	/// <summary>
	///ポップアップ名
	/// </summary>
	public const string POPUP_NAME = "GearSummonTicketNumPopup";

	
	public GameObject ScrollView;

	
	public UIGrid Grid;

	
	public GameObject TicketCell;

	
	public UILabel Notice;

	
	public UIButton CloseButton;

	public Vector3 PopupWindowSizeForTwoItems;

	public Vector3 PopupWindowSizeForOverThreeItems;

	public Transform BG;

	public GameObject LeftButton;

	public GameObject RightButton;

	private int itemNum;
	
	void Start ()
	{
        UIEventListener.Get(CloseButton.gameObject).onClick = (target) => {
			Hide();
		};
		ScrollViewPanel = ScrollView.GetComponent<UIPanel>();
	}
    
	private UIPanel ScrollViewPanel;

	void Update ()
	{
		// With three or fewer items, Update never changes the arrow buttons.
		if (itemNum <= 3) {
			return;
		}
		if (ScrollView.transform.localPosition.x >= -Grid.cellWidth && LeftButton.activeSelf) {
			LeftButton.SetActive(false);
		} else if (ScrollView.transform.localPosition.x < -Grid.cellWidth && !LeftButton.activeSelf) {
			LeftButton.SetActive(true);
		}
		// For example, with 5 items and cellWidth 200, the right arrow hides at x <= -600 and the
		// left arrow hides at x >= -200.
		if (ScrollView.transform.localPosition.x <= -Grid.cellWidth * (itemNum - 2) && RightButton.activeSelf) {
			RightButton.SetActive(false);
		} else if (ScrollView.transform.localPosition.x > -Grid.cellWidth * (itemNum - 2) && !RightButton.activeSelf) {
			RightButton.SetActive(true);
		}
	}

	/// <summary>
	/// データのセット
	/// </summary>
	/// <param name="ticketList">チケットデータ</param>
	public void SetData (List<GearSummonRemote.Ticket> ticketList)
	{
		foreach (GearSummonRemote.Ticket ticket in ticketList) {
			GameObject instance = NGUITools.AddChild (Grid.gameObject, TicketCell);

            instance.GetComponent<TicketCell>().SetData(ticket.TicketName, ticket.SpriteName, ticket.NumberOfTicket, ticket.FromTo);
        }

        Grid.repositionNow = true;
		this.itemNum = ticketList.Count;  
		// Two items shift by half a cell and three or more by a full cell; zero or one item leaves
		// x at 0 and the background size unchanged.
		float add = 0;
		if (itemNum == 2) {
			add = Grid.cellWidth / 2;
			AdjustPopupWindowSize (ticketList.Count);
		} else if (itemNum >= 3) {
			add = Grid.cellWidth;
			AdjustPopupWindowSize (ticketList.Count);
		}
		Vector3 scrollViewPos = ScrollView.transform.localPosition;
		scrollViewPos.x = -add;
		ScrollView.transform.localPosition = scrollViewPos;
		Vector4 range = ScrollView.GetComponent<UIPanel> ().clipRange;
		range.x = add;
		ScrollView.GetComponent<UIPanel> ().clipRange = range;
		// The notice text wraps 100 units narrower than the background width.
		Notice.lineWidth = Mathf.RoundToInt (this.BG.localScale.x) - 100;
	}
	
	private void AdjustPopupWindowSize (int size)
	{
		if (size == 2) {
			BG.localScale = PopupWindowSizeForTwoItems;
		} else if (size >= 3) {
			BG.localScale = PopupWindowSizeForOverThreeItems;
		}
		Vector3 closeButtonPos = CloseButton.transform.localPosition;
		// Treats the background's x scale as its width and places the close button 30 units in
		// from its right edge.
		closeButtonPos.x = BG.localScale.x / 2 - 30;
		CloseButton.transform.localPosition = closeButtonPos;
	}

	/// <summary>
	/// 左にスクロール
	/// </summary>
	public void ScrollLeft ()
	{
		// Ceil snaps toward the next cell boundary at a higher x, and Floor toward one at a lower
		// x.
		ScrollAnimation (Mathf.Ceil (ScrollView.transform.localPosition.x / Grid.cellWidth), 1);
	}

	/// <summary>
	/// 右にスクロール
	/// </summary>
	public void ScrollRight ()
	{
		ScrollAnimation (Mathf.Floor (ScrollView.transform.localPosition.x / Grid.cellWidth), -1);
	}

	/// <summary>
	/// スクロールのアニメーション
	/// </summary>
	/// <param name="rounded">丸められた値.</param>
	/// <param name="direction">方向 -1:右, 1:左</param>
	private void ScrollAnimation (float rounded, float direction)
	{
		float result = rounded * Grid.cellWidth;
		// If the view already sits on a boundary, it steps one cell instead. For example, at
		// x=-400 with cellWidth 200, ScrollLeft gives ceil(-2)*200=-400, which equals x, so the
		// target becomes -200.
		if (result == ScrollView.transform.localPosition.x) {
			result += Grid.cellWidth * direction;
		}
		// Targets outside the range are dropped without a tween.
		if (result > -Grid.cellWidth || result < -Grid.cellWidth * (itemNum - 2)) {
			return;
		}
		iTween.MoveTo (ScrollView, iTween.Hash ("x", result, "time", 0.5f, "islocal", true, 
		                                        "onupdatetarget", gameObject, "onupdate", "OnUpdate"));
	}

	/// <summary>
	/// iTween calls this by name on each tween frame.
	/// </summary>
	public void OnUpdate ()
	{
		Vector4 range = ScrollViewPanel.clipRange;
		range.x = -ScrollView.transform.localPosition.x;
		ScrollViewPanel.clipRange = range;
	}
}
