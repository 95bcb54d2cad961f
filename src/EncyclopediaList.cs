using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A paged list of master rows shown as items, PANELS_PER_PAGE a page, with page dots and edge arrows.
/// </summary>
public abstract class EncyclopediaList : MonoBehaviour
{
	public const int PANELS_PER_PAGE = 15;

	public List<DataEntry> entries = new List<DataEntry>();
	public int pageCount;
	public PagingPoint pagingPoint;
	public GameObject leftArrow;
	public GameObject rightArrow;

	public abstract void Init();
	public abstract void SetItem(int i, int cnt);
	public abstract void ShowDetails(GameObject go);
	public abstract void PreviousPage();
	public abstract void NextPage();
}

/// <summary>The page dots: which page is shown, of how many.</summary>
public class PagingPoint : MonoBehaviour
{
	public int currentPage;
	public int pointCount;
}

/// <summary>An item of an encyclopedia list: its row and whether it is still locked.</summary>
public class EncyclopediaItems : MonoBehaviour
{
	public DataEntry entry;
	public bool isLock;
}
