/*
 * Splits the active children of itemContainer into pages laid side by side along x, each page
 * holding a table view of up to pageColumns × pageRows items. Setting repositionNow rebuilds the
 * pages on the next LateUpdate. Arrow clicks, the end of a drag and MoveToPage all move the drag
 * panel so the chosen page's origin sits at the panel parent's x origin, then refresh which arrows
 * show. listPages and showingPageIndex are the state these paths share, and MoveToLastPage only
 * sets a flag that the next Reposition acts on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIPageTable : MonoBehaviour
{
    public int pageColumns = 6;
    public int pageRows = 3;
    public Vector2 center = new Vector2(0f, 45f);
    public Vector2 padding = new Vector2(20f, 20f);

    public GameObject	itemContainer;
    public bool			repositionNow;
    public UIDraggablePanel	dragPanel;

    public GameObject		arrowLeft;
    public GameObject		arrowRight;
    public ExTweenAlpha		arrowLeftTweenAlpha;
    public ExTweenScale		arrowLeftTweenScale;
    public ExTweenAlpha		arrowRightTweenAlpha;
    public ExTweenScale		arrowRightTweenScale;

    private	int			numPages;
    /// <summary>
    /// Set by MoveToLastPage and cleared by Reposition, which then jumps to the last page without a
    /// spring.
    /// </summary>
    private	bool		shouldMoveLastPage = false;
    /// <summary>
    /// While false, UpdateArrows does nothing, so arrows stay hidden until ShowArrows.
    /// </summary>
    private	bool		shouldShowArrow = true;
    private List<GameObject>	listPages = new List<GameObject>();
    private int			showingPageIndex;

	private List<Transform> m_children = new List<Transform>();
	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
	public List<Transform> children
	{
		get
		{
			// The list is filled only while empty, so later reads return the same transforms even
			// after they have been moved into tables.
			if (m_children.Count == 0)
			{
				Transform myTrans = itemContainer.transform;

				m_children.Clear();
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform t = myTrans.GetChild(i);
					if (t && t.gameObject && NGUITools.GetActive(t.gameObject)) m_children.Add(t);
				}
				m_children.Sort(SortByName);
			}
			return m_children;
		}
	}

    public int NumberOfPages
    {
        get
        {
            return numPages;
        }
    }

    public int PageIndex
    {
        get
        {
            return showingPageIndex;
        }
    }

    void Start()
    {
		UIEventListener.Get(arrowLeft).onClick = ArrowClick;
		UIEventListener.Get(arrowRight).onClick = ArrowClick;
		// Releasing a drag snaps to the nearest page along the momentum's direction.
		dragPanel.onDragFinished = SnapCenterItem;
    }

    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

	private void ArrowClick(GameObject go)
	{
		int direction = (go == arrowLeft) ? -1 : 1;
		MoveNextPage(direction);
	}

	private void MoveNextPage(int direction)
    { 
        // Arrow clicks are ignored while the panel still has horizontal momentum.
        if (dragPanel.currentMomentum.x == 0f)
        {
            int nextPageIndex = showingPageIndex + direction;

            // Out-of-range targets leave the index and the panel where they are.
            if ( nextPageIndex < 0 || nextPageIndex >= listPages.Count )
            {
                return;
            }

            showingPageIndex = nextPageIndex;
            Transform target = listPages[showingPageIndex].transform;

            // The target page is converted into the panel parent's space; subtracting its x moves
            // the panel so that page lands at x = 0.
            Vector3 localpos = dragPanel.transform.parent.InverseTransformPoint(target.position);
            Vector3 pos = dragPanel.transform.localPosition;
            pos.x -= localpos.x;

            var spring = SpringPanel.Begin(dragPanel.gameObject, pos, 13f);
            spring.onFinished = () =>
            {
                UpdateArrows();
            };
       
        }

    }


    public void Reposition()
    {
        // This also guards the division that counts pages.
        if (pageRows == 0 || pageColumns == 0)
        {
            return;
        }

        // Old pages leave the container first, so a rescan of its children never takes them for items.
        foreach (GameObject oldPage in listPages)
        {
            oldPage.transform.parent = null;
            Destroy(oldPage);
        }
        listPages.Clear();

        int pageCol = pageColumns;
        int pageRow = pageRows;


        int numberOfChildren = children.Count;
        int numberChildrenPerPage = pageRow * pageCol;
        // Rounds up; 20 items at 18 per page give 19 / 18 + 1 = 2 pages, and zero items still give
        // one empty page.
        numPages = ((numberOfChildren - 1) / numberChildrenPerPage) + 1;

        float width = (100f + padding.x) * pageCol;
        float height = (100f + padding.y) * pageRow;

        // With the default values, (100 + 20) × 6 + 40 = 760 units between page origins.
        float tableWidth = width + padding.x * 2f;
        float posX = 0f;
        float posY = 0f;


        float reposStart = Time.time;
        for (int i = 0, index = 0; i < numPages; ++i)
        {
            // New pages are built on each call; the items move into them from the old pages, which
            // are destroyed above.
            GameObject page = NGUITools.AddChild(itemContainer);
            page.name = "Table " + i;

            page.transform.localPosition = new Vector3(posX, posY, 0f);
            posX += tableWidth;
            listPages.Add(page);


            GameObject table = NGUITools.AddChild(page);
            table.name = "Table";
            ExUITableView uiTableView = table.AddComponent<ExUITableView>();
            uiTableView.columns = pageColumns;
            uiTableView.padding = padding;
            uiTableView.center = center;

            // For 20 items and 18 per page, page 0 takes items 0 to 17 and page 1 takes items 18
            // and 19.
            int end = Mathf.Min(numberOfChildren - index, numberChildrenPerPage) + index;

            for (int j = index; j < end; ++j)
            {
                Transform item = children[j];

                item.parent = table.transform;
                item.localPosition = Vector3.zero;
                item.localRotation = Quaternion.identity;
                item.localScale = Vector3.one;


                children[j].gameObject.layer = table.layer;
                // Only the item index and the rebuild time go into the name, for example "5 -
                // 12.3".
                children[j].gameObject.name = string.Format("{1} - {2}", table.name, j, reposStart);
            }

            index = end;
            // The table view lays out its new items on its own later update.
            uiTableView.repositionNow = true;

        }

        if ( shouldMoveLastPage )
        {
            shouldMoveLastPage = false;
            // The non-spring move calls UpdateArrows itself.
            MoveToPage(numPages - 1, false);
        }
        else
        {
            UpdateArrows();
        }
    }

    private void SnapCenterItem()
    {
        // With no momentum, any running spring is stopped and the panel stays where it is.
        if (dragPanel.currentMomentum.x == 0)
        {
            var panel = dragPanel.GetComponent<SpringPanel>();
            if (panel != null)
            {
                panel.enabled = false;
            }
            return;
        }

        // Projects where the momentum would carry the panel and picks the page nearest that point.
        float offsetX = dragPanel.currentMomentum.x * 4000f;
        Vector3 pos = dragPanel.transform.localPosition;
        pos.x += offsetX;
        MoveToPage(CenterIndexAtPosition(pos));
    }
    

    public void MoveToLastPage()
    {
        shouldMoveLastPage = true;
    }

    public void MoveToPage( int pageIndex, bool isSpring = true, Action cb = null)
    {
        if (pageIndex >= numPages || pageIndex < 0)
        {
            return;
        }

        showingPageIndex = pageIndex;
        Transform target = listPages[pageIndex].transform;

        Vector3 localpos = dragPanel.transform.parent.InverseTransformPoint(target.position);
        Vector3 pos = dragPanel.transform.localPosition;
        pos.x -= localpos.x;

        // Clears momentum so later arrow clicks are not ignored.
        dragPanel.currentMomentum = Vector3.zero;

        if (isSpring)
        {
            var spring = SpringPanel.Begin(dragPanel.gameObject, pos, 13f);
            spring.onFinished = () =>
            {
                UpdateArrows();

            };
        }
        else
        {
            // Jumps straight to the page, so arrows update at once instead of when a spring
            // finishes.
            dragPanel.MoveRelative(pos - dragPanel.transform.localPosition);
            UpdateArrows();
        }       



        // The callback runs right after the move starts, not when a spring finishes.
        if (cb != null)
        {
            cb();
        }
    }

    private int CenterIndexAtPosition(Vector3 position)
    {
        // Mathf.Sign gives 1 for zero, so zero momentum scans from the first page.
        float sign = Mathf.Sign(dragPanel.currentMomentum.x);
        int paginationCenteredIndex = 0;
        float maxDiff = Mathf.Infinity;

        for (int i = 0, imax = listPages.Count; i < imax; ++i)
        {
            // The scan goes backwards for negative momentum; because only a strictly smaller
            // distance replaces the best, ties go to the higher index then and to the lower index
            // otherwise.
            int index = sign < 0 ? (imax - i - 1) : i;
            Transform page = listPages[index].transform;
            // A page is centred when the panel's x equals minus the page's x, so this sum is its
            // distance from centre.
            float diff = Mathf.Abs(page.localPosition.x + position.x);
            if (maxDiff > diff)
            {
                paginationCenteredIndex = index;
                maxDiff = diff;
            }
        }
        return paginationCenteredIndex;
    }
    

    public void UpdateArrows()
    {
        if ( ! shouldShowArrow )
        {
            return;
        }

        // Tweens are reset so that shown arrows start their animation again.
        arrowLeftTweenAlpha.Reset();
        arrowLeftTweenScale.Reset();
        arrowRightTweenAlpha.Reset();
        arrowRightTweenScale.Reset();

        arrowLeft.SetActive(showingPageIndex > 0);
        // With a single page, both arrows are hidden.
        arrowRight.SetActive(showingPageIndex < numPages - 1);
    }

    public void HideArrows()
    {
        arrowLeft.SetActive(false);
        arrowRight.SetActive(false);
        shouldShowArrow = false;
    }

    public void ShowArrows()
    {
        shouldShowArrow = true;
        UpdateArrows();
    }
}
