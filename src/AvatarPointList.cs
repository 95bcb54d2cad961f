/*
 * Fills a paged grid of avatar entries for GearSummonAvatarPointListPopup and scrolls it.
 * InitAvatarPointList loads entries for userStatus.Now, has SortEntries drop some and order the
 * rest, sizes the pager, then places one item per entry under Page with a lock flag. PreviousPage
 * and NextPage only change pagingPoint.currentPage and the arrows, and Update eases Page toward
 * that page each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Sydaza;

/// <summary>
/// Lists the characters a gear series grants, locked ones first, laid out in slid pages of fifteen.
/// </summary>
public class AvatarPointList : EncyclopediaList
{
	public GameObject Page;
	public GearSummonAvatarPointListPopup Popup;
	public GameObject Item;

	public override void Init()
	{

	}

	public override void SetItem(int i, int cnt)
	{

	}

	public override void ShowDetails(GameObject go)
	{
		EncyclopediaItems item = go.GetComponent<EncyclopediaItems>();
		var detailsPopup = GUIManager.Instance.LoadPopup<OtherAvatarDetailsPopup, OtherAvatarDetailsPopupLoader>("OtherAvatarDetailsPopup");
		detailsPopup.SetDetails(item.entry, item.isLock, Popup.userStatus);
	}

	public void InitAvatarPointList()
	{
		// Popup.userStatus must be set before this runs, since loading, sorting and lock flags all
		// read it.
		string sortType = Popup.userStatus.Now;
		entries = Database.Instance.GetAllAvatarData(sortType);
		SortEntries();
		
		// Rounds up, e.g. 23 entries at fifteen per page give 1 + 1 = 2 pages; zero entries give zero
		// pages.
		pageCount = entries.Count / PANELS_PER_PAGE;
		pageCount += entries.Count % PANELS_PER_PAGE > 0 ? 1 : 0;
		
		pagingPoint.currentPage = 0;
		pagingPoint.pointCount = pageCount;
		SetArrowPosition();
		
		for (int i=0; i<entries.Count; ++i) {
			GameObject obj = Instantiate(Item) as GameObject;
			obj.transform.parent = Page.transform;
			Vector3 localPosition = new Vector3(-400f, 250f, -10f);
			// Items fill columns of five: i/5 picks the column, 310 apart, and i%5 picks the row,
			// 110 apart, so i=7 lands at (-90, 30). Three columns span 930, the distance Update
			// slides per page.
			localPosition.x += i / 5 * 310;
			localPosition.y -= i % 5 * 110;
			obj.transform.localPosition = localPosition;
			AvatarItems items = obj.GetComponent("AvatarItems") as AvatarItems;
			bool isLock = true;

			int avatarId = entries[i].getNumber("AvatarId");
			// If the user has no record for this avatar, avatarData stays null and the item stays
			// locked.
			Dictionary<string, int> avatarData = Popup.userStatus.Avatars.Find(x => x["AvatarId"] == avatarId);
			int avatarPoint = Database.Instance.GetGearSeriesAvatarPoint(avatarId);
			
			if(avatarData != null)
			{
				// This is the same rule as in SortEntries, so the lock flags match the
				// locked-first order.
				if(avatarPoint <= avatarData["AvatarPoint"])
				{
					isLock = false;
				}
			
			}

			items.SetData(entries[i], isLock, avatarData, true);
		}
	}

	private void SortEntries()
	{
		List<DataEntry> lockEntries = new List<DataEntry>();
		List<DataEntry> unLockEntries = new List<DataEntry>();
		foreach (var entry in entries) {
			AvatarData data = new AvatarData(entry);
			int avatarPoint = Database.Instance.GetGearSeriesAvatarPoint(data.AvatarId);
			int avatarId = entry.getNumber("AvatarId");

			Dictionary<string, int> avatarData = Popup.userStatus.Avatars.Find(x => x["AvatarId"] == avatarId);

			// Avatars whose series requirement is zero or less are dropped, which also lowers the
			// page count.
			if(avatarPoint <= 0) {
				continue;
			}

			int userAvatarPoint = 0;
			if(avatarData != null)
			{
				userAvatarPoint = avatarData["AvatarPoint"];
			}

			// Unlocked once the user's points reach the requirement, as the display counts it.
			if(userAvatarPoint >= avatarPoint) {
				unLockEntries.Add(entry);
			} else {
				lockEntries.Add(entry);
			}
		}
		// Each group keeps the order it had from GetAllAvatarData.
		lockEntries.AddRange(unLockEntries);
		entries = lockEntries;
	}
	
	private void SetActive(GameObject go, bool active) {
		if (go == null) {
			return;
		}
		if (go.activeSelf != active) {
			go.SetActive(active);
		}
	}
	
	public void SetArrowPosition()
	{
		// 端末での幅と高さの比を計算する
		UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		// Converts screen pixels to UI units. For example, activeHeight 640 on a 1280x720 screen
		// gives a width of ceil(1137.8) = 1138, which puts the arrows at x = ±519.
		float multiple = (float)uiRoot.activeHeight / (float)Screen.height;
		float width = Mathf.Ceil(Screen.width * multiple);
		
		Vector3 arrowPos = new Vector3(0f, 0f, -10f);
		
		// 画面左半分の座標を求める
		arrowPos.x = -width / 2 + 50f;
		leftArrow.transform.localPosition = arrowPos;
		
		// 画面右半分の座標を求める
		arrowPos.x = width / 2 - 50f;
		rightArrow.transform.localPosition = arrowPos;
	}
	
	public override void PreviousPage()
	{
		if (pagingPoint.currentPage <= 0) {
			return;
		}
		pagingPoint.currentPage--;

		MonoSingleton<CriSoundManager>.Instance.Play(CriSoundManager.SFX.book_01_se.ToString(), false); //効果音再生(本をめくる音)

		SetActive(leftArrow, pagingPoint.currentPage > 0);
		SetActive(rightArrow, pagingPoint.currentPage < pagingPoint.pointCount - 1);
	}
	
	public override void NextPage()
	{
		if (pagingPoint.currentPage >= pageCount - 1) {
			return;
		}
		pagingPoint.currentPage++;

		MonoSingleton<CriSoundManager>.Instance.Play(CriSoundManager.SFX.book_01_se.ToString(), false); //効果音再生(本をめくる音)

		SetActive(leftArrow, pagingPoint.currentPage > 0);
		SetActive(rightArrow, pagingPoint.currentPage < pagingPoint.pointCount - 1);
	}

	private void Update()
	{
		Vector3 start = Page.transform.localPosition;
		Vector3 end = Page.transform.localPosition;
		// Only x changes: page n sits n*930 units to the left, and y and z are kept.
		end.x = pagingPoint.currentPage * (-930);
		float distance = Vector3.Distance(start, end);
		if (distance < 0.2f) return;
		
		// Each frame covers a fifth of the remaining gap, so 930 leaves 744. The motion eases out
		// and stops once the gap is under 0.2.
		float speed = distance / 5;
		start = Vector3.MoveTowards(start, end, speed);
		Page.transform.localPosition = start;
	}

}
