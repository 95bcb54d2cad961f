/*
 * A horizontal carousel built on an NGUI draggable panel. Init must run first: it computes the
 * visible range, builds a ring of the panel's children, picks a centre item, lays them out and
 * snaps immediately. During a drag or while momentum lasts, LateUpdate calls CustomScrollList,
 * which rescans the visible children and scales each one by its distance from the middle. It then
 * repositions the neighbours outward from the centre item, and once motion dies or the centre
 * leaves view it snaps through a SpringPanel. The shared mSnapping flag guards that spring, and
 * onFinishedSnaping reports the centred item.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIGachaDraggablePanel : UIDraggablePanel
{
    /// <summary>
    /// Receives the centred item's GameObject after an immediate snap, or when the snap spring
    /// finishes.
    /// </summary>
    public Action<GameObject> onFinishedSnaping;
    private float halfClipWidth;
    public float itemWidth = 280;
    public float clipWidth = 1400;
    public float itemAlign = 60;
    /// <summary>
    /// Holds the minimum (x) and maximum (y) panel-space x of an item's centre that still counts as
    /// visible; both bounds are exclusive.
    /// </summary>
    private Vector2 visibleRange;
    private List<Transform> mVisibleList = new List<Transform>();
    private Transform mCenterTrans;
    private Vector3 mLastMousePos;
    private float mTimeHold;
    /// <summary>
    /// True while a snap spring is animating; DisableSpring leaves the spring alone then, and Drag
    /// clears the flag.
    /// </summary>
    private bool mSnapping;
    private bool mHasLoop;
    public bool enableLoop = false;

    private LinkListItem[] mItems;

    /// <summary>
    /// Keeps a running snap animation alive; otherwise it stops any SpringPanel.
    /// </summary>
    public override void DisableSpring()
    {
        if (mSnapping) return;
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    /// <summary>
    /// A user drag overrides a snap: it stops the spring and clears mSnapping so DisableSpring
    /// works again.
    /// </summary>
    public override void Drag()
    {
        base.Drag();
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
        mSnapping = false;
    }

    void LateUpdate()
    {
        if (repositionClipping)
        {
            repositionClipping = false;
            mCalculatedBounds = false;
            SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
        }

        // Safeguard for Unity crashing
        if (!Application.isPlaying) return;
        float delta = UpdateRealTimeDelta();

        // Fade the scroll bars
        if (showScrollBars != ShowCondition.Always)
        {
            bool vertical = false;
            bool horizontal = false;

            // Bars target visible unless the mode is WhenDragging, no drag is active (mDragID -10)
            // and momentum is nearly zero. They fade in at 6 per second and out at 3 per second,
            // clamped to 0..1.
            if (showScrollBars != ShowCondition.WhenDragging || mDragID != -10 || mMomentum.magnitude > 0.01f)
            {
                vertical = shouldMoveVertically;
                horizontal = shouldMoveHorizontally;
            }

            if (verticalScrollBar)
            {
                float mVal = verticalScrollBar.alpha;
                mVal += vertical ? delta * 6f : -delta * 3f;
                mVal = Mathf.Clamp01(mVal);
                if (verticalScrollBar.alpha != mVal)
                    verticalScrollBar.alpha = mVal;
            }

            if (horizontalScrollBar)
            {
                float mVal = horizontalScrollBar.alpha;
                mVal += horizontal ? delta * 6f : -delta * 3f;
                mVal = Mathf.Clamp01(mVal);
                if (horizontalScrollBar.alpha != mVal)
                    horizontalScrollBar.alpha = mVal;
            }
        }

        // Apply momentum
        if (mShouldMove && !mPressed)
        {
            mMomentum -= scale * (mScroll * 0.05f);
            if (mMomentum.magnitude > 0.0001f)
            {
                mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);
                Vector3 v = NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
                // Layout and snap decisions run before MoveAbsolute, so they see the position from
                // before this frame's step. A snap here zeroes mMomentum, but v is already
                // computed and still applied.
                CustomScrollList();
                MoveAbsolute(v);
                if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
                    RestrictWithinBounds(false);
                if (mMomentum.magnitude < 0.0001f && onDragFinished != null)
                {
                    onDragFinished();
                }
            }
            else
            {
                mScroll = 0f;
                mMomentum = Vector3.zero;
            }
            return;
        }

        if (mPressed)
        {
            if (mShouldMove)
            {
                var curMousePos = Input.mousePosition;
                var deltaMous = (curMousePos - mLastMousePos).magnitude;
                mLastMousePos = curMousePos;
                // Holding nearly still (15 pixels or less per frame) for 0.3 seconds replaces
                // momentum with a tiny 0.02 in its current direction. Because it stays nonzero,
                // UpdateScale can still reassign the centre item.
                if (deltaMous <= 15)
                {
                    mTimeHold += Time.deltaTime;
                    if (mTimeHold >= 0.3f)
                    {
                        mMomentum = new Vector3(0.02f * Mathf.Sign(mMomentum.x), 0);
                        mTimeHold = 0;
                    }
                }
                CustomScrollList();

            }
        }
        else
        {
            // Released with no momentum phase active, so the hold timer and scroll are reset.
            mTimeHold = 0;
            mScroll = 0;
        }
    }

    bool IsVisible(Transform t)
    {
        // The child's local position plus the panel offset gives its x relative to the clip
        // centre.
        var p1 = t.localPosition + mTrans.localPosition;
        return p1.x > visibleRange.x && p1.x < visibleRange.y;
    }

    public void Init()
    {
        halfClipWidth = clipWidth * 0.5f;
        // The range is widened by half an item on each side, so partly clipped items count. With
        // the defaults (1400, 280) it runs from -840 to 840.
        visibleRange.x = -(clipWidth + itemWidth) * 0.5f;
        visibleRange.y = (clipWidth + itemWidth) * 0.5f;

        Vector3 delta = new Vector3(-halfClipWidth, 0);
        // With the defaults this shifts the panel by -700 before the layout runs.
        MoveRelative(delta);

        mItems = new LinkListItem[mTrans.childCount];
        for (int i = 0; i < mItems.Length; i++)
        {
            mItems[i] = new LinkListItem();
        }
        // Links the children in sibling order into a circular doubly linked ring: the first item's
        // prev is the last, and the last item's next is the first. Each child is renamed to its
        // index; a single child links to itself.
        for (int i = 0, c = mItems.Length; i < c; i++)
        {
            mItems[i].transfrom = mTrans.GetChild(i);
            mItems[i].transfrom.name = i.ToString();
            if (i == 0)
                mItems[i].prevItem = mItems[c - 1];
            else
                mItems[i].prevItem = mItems[i - 1];

            if (i == c - 1)
                mItems[i].nextItem = mItems[0];
            else
                mItems[i].nextItem = mItems[i + 1];
        }

        // The first min(5, count) children start visible. The centre is child visibleCount >> 1,
        // for example index 2 for five children or index 1 for three.
        var visibleCount = mItems.Length > 4 ? 5 : mItems.Length;
        mVisibleList.Clear();
        for (int i = 0; i < visibleCount; i++)
            mVisibleList.Add(mItems[i].transfrom);

        mHasLoop = mItems.Length > 4;

        mCenterTrans = mTrans.GetChild(visibleCount >> 1);
        UpdatePosition();
        SnapToCenter(true);
    }
    /// <summary>
    /// Rebuilds the list from scratch by testing every child with IsVisible.
    /// </summary>
    void UpdateVisibleList()
    {
        mVisibleList.Clear();
        for (int i = 0, imax = transform.childCount; i < imax; ++i)
        {
            var t = transform.GetChild(i);
            bool visible = IsVisible(t);

            if (visible) mVisibleList.Add(t);
        }
    }
    void UpdateScale()
    {
        for (int i = 0, j = mVisibleList.Count; i < j; ++i)
        {
            var t = mVisibleList[i];
            var lp = t.localPosition + mTrans.localPosition;
            // Scale falls linearly with distance from the middle. With halfClipWidth 700 it is 1
            // at x 0, 0.75 at x 350, 0.5 at x 700 and 0.4 at x 840.
            float scale = 1 - Mathf.Abs(lp.x / halfClipWidth) * 0.5f;
            t.localScale = new Vector3(scale, scale, 0);
            // While there is horizontal momentum, the largest visible item becomes the centre.
            if (mMomentum.x != 0f && (mCenterTrans == null || mCenterTrans.localScale.x < scale))
            {
                mCenterTrans = t;
            }
        }
    }

    /// <summary>
    /// The centre item keeps its position. Each neighbour sits half the sum of both scaled widths
    /// plus itemAlign away: with a centre at scale 1, a neighbour at 0.75 and itemWidth 280, the
    /// gap is (280 + 210) / 2 + 60 = 305.
    /// </summary>
    void UpdatePosition()
    {
        int centerIdx = mCenterTrans.GetSiblingIndex();
       
        if (mHasLoop && enableLoop)
        {
            var prev = mItems[centerIdx];
            var next = mItems[centerIdx];

            // The two walkers move alternately left and right around the ring, so items from the
            // far end can wrap to the opposite side. The loop stops when the walkers are about to
            // meet, so no item is placed twice, or when both newest items fall outside the visible
            // range.
            do
            {
                var p = prev.prevItem;
                var t = prev.transfrom;
                var pt = p.transfrom;
                var tPos = t.localPosition;
                var deltaScale = (t.localScale.x * itemWidth + pt.localScale.x * itemWidth) * 0.5f;
                var posX = tPos.x - deltaScale - itemAlign;
                pt.localPosition = new Vector3(posX, pt.localPosition.y, pt.localPosition.z);
                prev = p;
                if (prev.prevItem == next) break;

                var n = next.nextItem;
                var t1 = next.transfrom;
                var nt = n.transfrom;
                var t1Pos = t1.localPosition;
                var deltaScale1 = (t1.localScale.x * itemWidth + nt.localScale.x * itemWidth) * 0.5f;
                var posX1 = t1Pos.x + deltaScale1 + itemAlign;
                nt.localPosition = new Vector3(posX1, nt.localPosition.y, nt.localPosition.z);
                next = n;
                if (next.nextItem == prev) break;
            }
            while (IsVisible(prev.transfrom) || IsVisible(next.transfrom));
        }
        else
        {
            // Without looping, children are placed in sibling order, outward from the centre index
            // down to 0 and then up to the last child.
            Transform prev = null;
            for (int i = centerIdx; i >= 0; --i)
            {
                var t = mTrans.GetChild(i);
                var lp = t.localPosition + mTrans.localPosition;
                if (prev != null)
                {
                    var tPos = prev.localPosition;
                    var deltaScale = (prev.localScale.x * itemWidth + t.localScale.x * itemWidth) * 0.5f;
                    var posX = tPos.x - deltaScale - itemAlign;
                    t.localPosition = new Vector3(posX, t.localPosition.y, t.localPosition.z);
                }
                prev = t;
            }
            prev = null;
            for (int i = centerIdx; i < mTrans.childCount; i++)
            {
                var t = mTrans.GetChild(i);
                var lp = t.localPosition + mTrans.localPosition;
                if (prev != null)
                {
                    var tPos = prev.localPosition;
                    var deltaScale = (prev.localScale.x * itemWidth + t.localScale.x * itemWidth) * 0.5f;
                    var posX = tPos.x + deltaScale + itemAlign;
                    t.localPosition = new Vector3(posX, t.localPosition.y, t.localPosition.z);
                }
                prev = t;
            }
        }
    }

    void SnapToCenter(bool immediatly = false)
    {
        if (mCenterTrans == null)
            return;
        float mCurCenterOffset = (mCenterTrans.localPosition + mTrans.localPosition).x;
        // Offsets within 0.001 count as already centred, so nothing moves and no callback fires.
        if (Mathf.Abs(mCurCenterOffset) > 0.001f)
        {
            Vector3 mDesiredCenterOffset = new Vector3(-mCurCenterOffset, 0);
            // The immediate path resets motion and updates layout at once; otherwise a spring
            // animates the panel, and when it finishes clears mSnapping and reports the centre item.
            if (immediatly)
            {
                MoveRelative(mDesiredCenterOffset);
                mMomentum = Vector3.zero;
                mScroll = 0;
                OnUpdateSnap();
                if (onFinishedSnaping != null)
                    onFinishedSnaping.Invoke(mCenterTrans.gameObject);
            }
            else
            {
                mSnapping = true;
                // The spring strength is 6. OnUpdateSnap reapplies scale and layout on each spring
                // step, so the centre item is re-evaluated as the panel moves.
                var sp = SpringPanel.Begin(mPanel.gameObject, mTrans.localPosition + mDesiredCenterOffset, 6);
                sp.onUpdated = OnUpdateSnap;
                sp.onFinished = OnFinishedSpring;
            }
        }
    }

    void OnFinishedSpring()
    {
        mSnapping = false;
        if (onFinishedSnaping != null)
            onFinishedSnaping.Invoke(mCenterTrans.gameObject);
    }

    /// <summary>
    /// Requests an animated snap to t; it does nothing if t is already the centre. Clearing motion
    /// stops LateUpdate from continuing to scroll.
    /// </summary>
    public void SnapToCenter(Transform t)
    {
        if (mCenterTrans == t)
            return;
        mScroll = 0;
        mMomentum = Vector3.zero;
        mCenterTrans = t;
        SnapToCenter();
    }

    void OnUpdateSnap()
    {
        UpdateVisibleList();
        UpdateScale();
        UpdatePosition();
    }

    void CustomScrollList()
    {
        UpdateVisibleList();
        UpdateScale();
        UpdatePosition();
        // After a release, a snap starts once the centre leaves the visible range or momentum
        // drops below 0.01.
        if (mCenterTrans != null && !mPressed)
        {
            if (!IsVisible(mCenterTrans) || mMomentum.magnitude < 0.01f)
            {
                mMomentum = Vector3.zero;
                mScroll = 0;
                SnapToCenter();
            }
        }
    }

    /// <summary>
    /// One ring node per child; it links the child's transform to its neighbours for looping
    /// layout.
    /// </summary>
    class LinkListItem
    {
        public Transform transfrom;
        public LinkListItem prevItem;
        public LinkListItem nextItem;
    }
}
