/*
 * Builds a vertically scrolling list on top of a draggable panel that keeps GameObjects only for
 * the rows near the clip window and recycles the rest. Host code supplies the row count, row
 * objects, row heights and row updates through the delegate fields. Every panel move goes through
 * PanelDidMoveRelative, which adds the move to mContentOffset; UpdateVisibleCells then drops rows
 * past either edge and calls CellAtIndex for rows coming in. Each row sits in its own container, a
 * CellRoot object with CellContentRoot and CellAccessoryRoot children, placed under the root
 * transform at a y taken from the row's offset. Removed rows go to per-type pools under an
 * inactive holder and their containers to a container pool, and both are reused before anything
 * new is created. When a drag ends, PanelOnDragFinished picks a row to rest on and springs the
 * panel there; ReConfigure must run before any row is built, which Init arranges.
 */
namespace Sydaza
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class UITableView : UIDraggablePanelExtended
    {
        /// <summary>
        /// Upper bound on pooled rows per cell type; once a type's list holds this many (10 from
        /// the constructor), poolRemovedCell destroys a removed row instead of pooling it.
        /// </summary>
        protected int MAX_POOLED_CELL;
        [SerializeField]
        public UITableView.TableViewBehaviourMode selectedBehaviourMode;
        [SerializeField]
        public UITableViewCell lastBehaviorSelectedCell;
        [SerializeField]
        public bool snapToCells;
        [SerializeField]
        public int lastSnapToCellIndexOffset;
        [SerializeField]
        public Vector3 mContentOffset;
        /// <summary>
        /// When set, Init calls Reload right away, so the first rows are built without a separate
        /// call.
        /// </summary>
        public bool autoLoad;
        public UISlider slider;
        [HideInInspector]
        public float mFakeScrollY;
        /// <summary>
        /// Last value of mFakeScrollY that Update acted on. Starting at -1 makes the first Update
        /// with the default 0 issue one zero-length move.
        /// </summary>
        private float lastFakeScroll;
        protected const string TAG_CELL_ROOT = "CellRoot";
        protected const string TAG_CELL_ROOT_POOL_CONTAINER = "CellPool";
        protected const string TAG_CELL_CONTENT = "CellContent";
        protected const string TAG_CELL_CONTENT_ROOT = "CellContentRoot";
        protected const string TAG_CELL_ACCESSORY = "CellAccessory";
        protected const string TAG_CELL_ACCESSORY_ROOT = "CellAccessoryRoot";
        /// <summary>
        /// Type key given to every new UITableViewCell, and so the pool a row lands in unless host
        /// code sets cellType.
        /// </summary>
        public static string IDENTIFIER_CELL_DEFAULT = "Default";
        public const string IDENTIFIER_CELL_DEFAULT_PARAM = "Default";
        /// <summary>
        /// The count and height delegates drive every layout decision. tableViewCellAtIndex,
        /// tableViewGetCellHeightAtIndex and tableViewUpdateCellAtIndex are invoked without a null
        /// check once rows exist, so they must be assigned before the first row is built.
        /// </summary>
        public UITableView.TableViewNumberOfCells tableViewNumberOfCells;
        public UITableView.TableViewCellAtIndex tableViewCellAtIndex;
        public UITableView.TableViewUpdateCellAtIndex tableViewUpdateCellAtIndex;
        public UITableView.TableViewDidScroll tableViewDidScroll;
        public UITableView.TableViewSelectCellAtIndex tableViewSelectCellAtIndex;
        public UITableView.TableViewGetCellHeightAtIndex tableViewGetCellHeightAtIndex;
        public UITableView.TableViewOnDragFinished tableViewOnDragFinished;
        public UITableView.TableViewSnapedToCell tableViewSnapedToCell;
        /// <summary>
        /// Rows currently built, kept sorted by cellIndex after every CellAtIndex so that entry 0
        /// is the topmost and the last entry the bottom-most. UpdateVisibleCells,
        /// PanelOnDragFinished, SnapToCell and UpdateSlider read the two ends and rely on that
        /// order.
        /// </summary>
        protected List<UITableViewCell> cells;
        /// <summary>
        /// Parent of every row container, found or created by ReConfigure and placed at the top
        /// edge of the clip area.
        /// </summary>
        protected Transform mRootTransform;
        /// <summary>
        /// Counts the containers ever created, which gives new ones distinct names before
        /// GetCellContainer renames them after the row they hold.
        /// </summary>
        protected int generatedCellContainers;
        /// <summary>
        /// Containers freed by RemoveCellAtIndex, reused last-in first-out; this list has no size
        /// limit.
        /// </summary>
        protected List<GameObject> cellContainersPool;
        /// <summary>
        /// Stacks of removed rows keyed by cellType, each capped at MAX_POOLED_CELL;
        /// dequeReusableTableViewCell pops from them.
        /// </summary>
        protected Dictionary<string, List<UITableViewCell>> cellPools;
        /// <summary>
        /// Inactive holder that pooled rows are parented to, so they stay hidden until reused.
        /// </summary>
        protected GameObject cellPoolContainerGO;
        /// <summary>
        /// Spring strength used by the drag snap, and by SnapToCell when it is passed 0.
        /// </summary>
        public const float SNAP_DEFAULT_STRENGTH = 15f;

        public UITableView()
        {
            this.MAX_POOLED_CELL = 10;
            this.mContentOffset = Vector3.zero;
            this.autoLoad = true;
            this.cells = new List<UITableViewCell>();
            this.lastFakeScroll = -1f;
            this.cellContainersPool = new List<GameObject>();
            this.cellPools = new Dictionary<string, List<UITableViewCell>>();
            return;
        }

        /// <summary>
        /// Reports 0 when no count delegate is set, which makes Update, UpdateVisibleCells and
        /// PanelOnDragFinished return without doing anything.
        /// </summary>
        public int numberOfCells
        {
            get
            {
                return (this.tableViewNumberOfCells == null) ? 0 : this.tableViewNumberOfCells(this);
            }
        }

        public Transform tableRootTransform
        {
            get
            {
                return this.mRootTransform;
            }
        }

        public Vector3 contentOffset
        {
            get
            {
                return this.mContentOffset;
            }
        }

        /// <summary>
        /// Sets updatedCell.currentOffset, the distance from the list top to the row's top, from
        /// rows already in cells; CellAtIndex calls it before adding the row to cells. A built row
        /// directly above wins: offset 120 with height 60 puts this row at 180. Otherwise a built
        /// row directly below gives its own offset minus this row's height. If cells is empty, or
        /// this row has the first row's index, the offset is left as it is, which is 0 for a row
        /// fresh from reinitForPooling.
        /// </summary>
        public virtual void CalculateCellPosition(ref UITableViewCell updatedCell)
        {
            int cellIndex = updatedCell.cellIndex;
            UITableViewCell firstCell = (this.cells.Count <= 0) ? null : this.cells[0];
            UITableViewCell previousCell = this.GetCellWithIndex(cellIndex - 1);
            UITableViewCell nextCell = this.GetCellWithIndex(cellIndex + 1);
            if (!(firstCell == null) && (cellIndex != firstCell.cellIndex))
            {
                if (previousCell != null)
                {
                    updatedCell.currentOffset = previousCell.currentOffset + previousCell.currentHeight;
                }
                else if (nextCell != null)
                {
                    updatedCell.currentOffset = nextCell.currentOffset - updatedCell.currentHeight;
                }
                else if (firstCell != null)
                {
                    // With no built neighbour, the walk starts at the first built row. For
                    // example, from a first row at index 2 and offset 100, index 5 gets 100 plus
                    // the heights of rows 2, 3 and 4; going upward it subtracts the heights of
                    // index-1, index-2 and so on.
                    int index = firstCell.cellIndex;
                    float direction = (index <= updatedCell.cellIndex) ? 1f : -1f;
                    updatedCell.currentOffset = firstCell.currentOffset;
                    while (index != updatedCell.cellIndex)
                    {
                        updatedCell.currentOffset += direction * this.tableViewGetCellHeightAtIndex(this, (direction > 0f) ? index : (index - 1));
                        index += ((int) direction) * 1;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Builds the row at index and makes it visible. It asks tableViewCellAtIndex for the row's
        /// object and gives it a UITableViewCell if it lacks one. It then records the index and
        /// height, positions the row with CalculateCellPosition, moves it into a container from
        /// GetCellContainer and lets tableViewUpdateCellAtIndex fill it. A null object from the
        /// host skips the row.
        /// </summary>
        public virtual void CellAtIndex(int index)
        {
            GameObject cellObject = this.tableViewCellAtIndex(this, index);
            if (cellObject != null)
            {
                cellObject.transform.parent = this.mRootTransform;
                UITableViewCell cell = cellObject.GetComponent<UITableViewCell>();
                if (cell == null)
                {
                    cell = cellObject.AddComponent<UITableViewCell>();
                }
                float height = this.tableViewGetCellHeightAtIndex(this, index);
                // isInited survives reinitForPooling, so the collider is sized only the first time
                // an object is built, as clip width by that row's height; a reused object keeps
                // that first size.
                if (!cell.isInited)
                {
                    cellObject.name = TAG_CELL_CONTENT;
                    BoxCollider collider = NGUITools.AddWidgetCollider(cellObject);
                    collider.isTrigger = false;
                    collider.size = new Vector3(base.panel.clipRange.z, height, 0f);
                    cell.isInited = true;
                }
                cell.tableView = this;
                cell.draggablePanel = this;
                cell.cellIndex = index;
                cell.currentHeight = height;
                this.CalculateCellPosition(ref cell);
                // Containers are centred on their row, and y runs downward as negative values:
                // offset 180 and height 60 place the container at y -210.
                GameObject cellContainer = this.GetCellContainer(-cell.currentOffset - (cell.currentHeight / 2f), cell.cellIndex);
                // FindChild looks only at direct children, so the content root that
                // GetCellContainer creates must keep its name.
                Transform contentRoot = cellContainer.transform.FindChild(TAG_CELL_CONTENT_ROOT);
                cellObject.transform.parent = contentRoot.transform;
                cellObject.transform.localPosition = Vector3.zero;
                cellObject.transform.localScale = Vector3.one;
                cellObject.name = TAG_CELL_CONTENT + cell.cellType;
                // The update delegate may hand back a different object; the UITableViewCell on the
                // returned object is the one that gets tracked.
                cellObject = this.tableViewUpdateCellAtIndex(this, index, cellObject);
                this.cells.Add(cellObject.GetComponent<UITableViewCell>());
                // Re-sorting after each add keeps cells ordered by index, even when rows are added
                // above the current first one.
                this.cells = this.cells.OrderBy<UITableViewCell, int>(x => x.cellIndex).ToList<UITableViewCell>();
            }
            return;
        }

        /// <summary>
        /// Pops a pooled row of the default type, or returns null when none is pooled.
        /// </summary>
        public GameObject dequeReusableTableViewCell()
        {
            return this.dequeReusableTableViewCell(IDENTIFIER_CELL_DEFAULT_PARAM);
        }

        /// <summary>
        /// Returns the most recently pooled row of this type and removes it from its pool, or
        /// returns null if the type has no pool or the pool is empty. The object stays under the
        /// inactive pool holder until CellAtIndex reparents it, which makes it active in the
        /// hierarchy again.
        /// </summary>
        public GameObject dequeReusableTableViewCell(string identifier)
        {
            UITableViewCell cell = null;
            if (this.cellPools.ContainsKey(identifier))
            {
                List<UITableViewCell> list = this.cellPools[identifier];
                if (list.Count > 0)
                {
                    cell = list[list.Count - 1];
                    list.RemoveAt(list.Count - 1);
                }
            }
            return ((cell == null) ? null : cell.gameObject);
        }

        /// <summary>
        /// Removes every built row, returning each row and its container to the pools. It iterates
        /// over a copy because RemoveCellAtIndex edits cells. The scroll offset is untouched, so a
        /// later move rebuilds rows around the current position.
        /// </summary>
        public void Flush()
        {
            UITableViewCell[] cellArray = this.cells.ToArray();
            int index = 0;
            int length = cellArray.Count<UITableViewCell>();
            while (index < length)
            {
                this.RemoveCellAtIndex(cellArray[index].cellIndex);
                index += 1;
            }
            return;
        }

        /// <summary>
        /// Linear search of the built rows; returns null for an index that is not currently built.
        /// </summary>
        public UITableViewCell GetCellWithIndex(int index)
        {
            UITableViewCell cell = this.cells.Find(x => x.cellIndex == index);
            return (cell != null) ? cell : null;
        }

        /// <summary>
        /// Hands out a row container at local y initialOffset. It reuses the last pooled container
        /// if there is one; otherwise it creates a new one named CellRoot plus a running count
        /// (CellRoot0 first), with CellContentRoot and CellAccessoryRoot children. Passing a cell
        /// index renames the container CellRoot plus that index; with the default -1, a reused
        /// container keeps its old name.
        /// </summary>
        public virtual GameObject GetCellContainer(float initialOffset, int containedCellIndex = -1)
        {
            GameObject container = null;
            if (this.cellContainersPool.Count <= 0)
            {
                container = new GameObject(TAG_CELL_ROOT + this.generatedCellContainers++);
                container.transform.parent = this.mRootTransform;
                container.transform.localScale = Vector3.one;
                GameObject contentRoot = new GameObject(TAG_CELL_CONTENT_ROOT);
                contentRoot.transform.parent = container.transform;
                contentRoot.transform.localPosition = Vector3.zero;
                contentRoot.transform.localScale = Vector3.one;
                GameObject accessoryRoot = new GameObject(TAG_CELL_ACCESSORY_ROOT);
                accessoryRoot.transform.parent = container.transform;
                accessoryRoot.transform.localPosition = Vector3.zero;
                accessoryRoot.transform.localScale = Vector3.one;
            }
            else
            {
                container = this.cellContainersPool[this.cellContainersPool.Count - 1];
                this.cellContainersPool.RemoveAt(this.cellContainersPool.Count - 1);
            }
            container.transform.localPosition = new Vector3(0f, initialOffset, 0f);
            if (containedCellIndex != -1)
            {
                container.name = TAG_CELL_ROOT + containedCellIndex;
            }
            return container;
        }

        /// <summary>
        /// Walks up from the row to the first ancestor whose name contains CellRoot, which is its
        /// container; the child names CellContentRoot and CellAccessoryRoot do not contain that
        /// text. The row must sit under a container, because otherwise the walk ends on null and
        /// reading gameObject throws.
        /// </summary>
        public GameObject GetCellContainer(UITableViewCell cell)
        {
            Transform parent = cell.transform.parent;
            while (parent && !parent.name.Contains(TAG_CELL_ROOT))
            {
                parent = parent.parent;
            }
            return parent.gameObject;
        }

        /// <summary>
        /// Prepares the table. It sets the drag scale to (0, 1, 0), keeping only the vertical
        /// component, and zeroes the offset. It then sets up the root and the pool holder, takes
        /// over onDragFinished (replacing any handler already there) and, if autoLoad is set,
        /// builds the first rows.
        /// </summary>
        public void Init()
        {
            base.scale = new Vector3(0f, 1f, 0f);
            this.mContentOffset = Vector3.zero;
            // ReConfigure has to come before Reload, because building rows needs the root
            // transform and the pool holder.
            this.ReConfigure();
            base.onDragFinished = new OnDragFinished(this.PanelOnDragFinished);
            if (this.autoLoad)
            {
                this.Reload();
            }
            return;
        }

        /// <summary>
        /// Locking drops every built row. Unlocking issues a zero-length move, which leaves the
        /// offset unchanged and, once it reaches PanelDidMoveRelative, rebuilds the rows around the
        /// current position.
        /// </summary>
        public void Lock(bool isLocked)
        {
            if (isLocked)
            {
                this.Flush();
            }
            else
            {
                base.MoveRelative(Vector3.zero);
            }
            return;
        }

        public void OnScrollSlider(float val)
        {
            return;
        }

        public override void onAwakeFinish()
        {
            this.Init();
        }

        /// <summary>
        /// Chooses a row to rest on after a drag and springs the panel to it. It projects where
        /// momentum would carry the offset. It then either aligns the last built row's bottom with
        /// the window bottom, or steps row by row from the first built row toward the projected
        /// offset, stopping where the remaining rows could no longer fill the clip height. It does
        /// nothing when there are no rows or while the panel is still pressed.
        /// </summary>
        public virtual void PanelOnDragFinished()
        {
            int numberOfCells = this.numberOfCells;
            if (numberOfCells == 0)
            {
                return;
            }
            if (base.mPressed)
            {
                return;
            }
            // The momentum is scaled by 20 and turned into the panel's local space as the
            // difference of two InverseTransformPoint calls. That way the projection drops the
            // panel's position and keeps only its rotation and scale.
            Vector3 momentum = this.currentMomentum * 20f;
            Vector3 localMomentum = base.transform.InverseTransformPoint(momentum);
            Vector3 localOrigin = base.transform.InverseTransformPoint(Vector3.zero);
            Vector3 target = this.contentOffset + (localMomentum - localOrigin);
            int snapedToIndex = -1;
            UITableViewCell lastCell = this.cells[this.cells.Count - 1];
            bool snapToLastCell = false;
            // In RestrictWithinPanel mode, a last built row whose bottom is already above the
            // window bottom means the list has run out, so the snap goes to that row.
            if (this.selectedBehaviourMode == TableViewBehaviourMode.RestrictWithinPanel)
            {
                if ((lastCell.currentOffset + lastCell.currentHeight) < (this.mContentOffset.y + base.panel.clipRange.w))
                {
                    snapToLastCell = true;
                }
            }
            int firstIndex = this.cells[0].cellIndex;
            // A first built row sitting at the last allowed snap index also forces the last-row
            // snap.
            int lastSnapIndex = numberOfCells - (1 + this.lastSnapToCellIndexOffset);
            if (firstIndex == lastSnapIndex)
            {
                snapToLastCell = true;
            }
            if (snapToLastCell)
            {
                // Puts the last row's bottom at the window bottom less the soft edge: offset 900,
                // height 100, clip height 400 and softness 10 give 1000 - 390 = 610.
                target.y = lastCell.currentOffset - (base.panel.clipRange.w - base.panel.clipSoftness.y) + lastCell.currentHeight;
                snapedToIndex = lastCell.cellIndex;
            }
            else
            {
                // Steps downward one row at a time while the running offset is short of the
                // projected y. It keeps stepping only while the rows from firstIndex up to the
                // snap limit still add up to at least the clip height, so the snap never leaves
                // empty space at the bottom.
                float offset = this.cells[0].currentOffset;
                while ((offset < target.y) && (firstIndex < lastSnapIndex))
                {
                    int index = firstIndex;
                    float visibleHeight = 0f;
                    while ((visibleHeight < base.panel.clipRange.w) && (index < lastSnapIndex))
                    {
                        visibleHeight += this.tableViewGetCellHeightAtIndex(this, index++);
                    }
                    if (visibleHeight >= base.panel.clipRange.w)
                    {
                        offset += this.tableViewGetCellHeightAtIndex(this, firstIndex++);
                    }
                    else
                    {
                        break;
                    }
                }
                // Overshooting by more than half a row steps back one row, and both the test and
                // the step use the height of index 0. With 80-high rows, first row 3 at 240 and a
                // target of 270, the loop reaches 320; the overshoot of 50 exceeds 40, so the snap
                // lands on 240 and index 3. A target of 300 keeps 320 and index 4.
                if ((offset - target.y) > (this.tableViewGetCellHeightAtIndex(this, 0) * 0.5f))
                {
                    offset -= this.tableViewGetCellHeightAtIndex(this, 0);
                    firstIndex--;
                }
                target.y = offset;
                snapedToIndex = firstIndex;
            }
            // Offsets below 0 would scroll past the first row, so the target is clamped at 0.
            if (target.y < 0f)
            {
                target.y = 0f;
            }
            // The panel transform is sprung by the same delta as the content offset, and momentum
            // is cleared first. Moves under 0.001 start no spring and so fire no snap callback.
            Vector3 delta = target - this.contentOffset;
            this.currentMomentum = Vector3.zero;
            if (delta.magnitude > 0.001f)
            {
                SpringPanelExtended extended = SpringPanelExtended.Begin(base.gameObject, base.transform.localPosition + delta, SNAP_DEFAULT_STRENGTH);
                // The row is looked up only when the spring finishes, so the callback gets null if
                // that row has been removed by then.
                extended.onFinished = delegate {
                    if (this.tableViewSnapedToCell != null)
                    {
                        this.tableViewSnapedToCell(this, this.GetCellWithIndex(snapedToIndex));
                    }
                };
            }
            // Fires right away for every drag end that gets past the early returns, whether or not
            // a spring started, and before any snap completes.
            if (this.tableViewOnDragFinished != null)
            {
                this.tableViewOnDragFinished();
            }
        }

        /// <summary>
        /// Single path for panel moves: the offset is updated before UpdateVisibleCells, which
        /// reads it, and listeners hear of the move only after the rows are in place.
        /// </summary>
        public override void PanelDidMoveRelative(Vector3 relative)
        {
            this.mContentOffset += relative;
            this.UpdateVisibleCells();
            if (this.tableViewDidScroll != null)
            {
                this.tableViewDidScroll(this, relative);
            }
            return;
        }

        /// <summary>
        /// Pools a removed row under its cellType, creating that pool on first use; once the pool
        /// holds MAX_POOLED_CELL rows, the object is destroyed instead. It is reparented under the
        /// hidden holder either way, and since Unity's Destroy takes effect at the end of the
        /// frame, the object still exists at that point.
        /// </summary>
        public void poolRemovedCell(UITableViewCell tmpCell)
        {
            if (!this.cellPools.ContainsKey(tmpCell.cellType))
            {
                this.cellPools.Add(tmpCell.cellType, new List<UITableViewCell>());
            }
            List<UITableViewCell> pool = this.cellPools[tmpCell.cellType];
            if (pool.Count < this.MAX_POOLED_CELL)
            {
                pool.Add(tmpCell);
            }
            else
            {
                UnityEngine.Object.Destroy(tmpCell.gameObject);
            }
            tmpCell.transform.parent = this.cellPoolContainerGO.transform;
        }

        /// <summary>
        /// Rebuilds from the top. It drops all rows, then moves by the negated offset so that
        /// PanelDidMoveRelative brings mContentOffset back to zero and rebuilds starting at row 0.
        /// Finally it refreshes the NGUI panel.
        /// </summary>
        public virtual void Reload()
        {
            this.Flush();
            base.MoveRelative(-this.mContentOffset);
            base.panel.Refresh();
            return;
        }

        /// <summary>
        /// Finds or creates the RootTransform child and the CellPool holder, parents both to this
        /// panel, and places the root at the top of the clip area shifted by the current offset.
        /// </summary>
        public void ReConfigure()
        {
            if (this.mRootTransform == null)
            {
                Transform transform = base.transform.Find("RootTransform");
                this.mRootTransform = (transform == null) ? new GameObject("RootTransform").transform : transform;
            }
            this.mRootTransform.parent = base.transform;
            this.mRootTransform.localScale = Vector3.one;
            // Top edge of the clip rectangle less its softness, shifted by the current offset:
            // clip centre y 0, height 400, softness 10 and offset 0 give 200 - 10 = 190.
            float rootOffset = (((base.panel.clipRange.w * 0.5f) - base.panel.clipSoftness.y) + base.panel.clipRange.y) + this.mContentOffset.y;
            this.mRootTransform.localPosition = new Vector3(0f, rootOffset, -5f);
            if (this.cellPoolContainerGO == null)
            {
                Transform poolTransform = base.transform.Find(TAG_CELL_ROOT_POOL_CONTAINER);
                this.cellPoolContainerGO = (poolTransform == null) ? new GameObject(TAG_CELL_ROOT_POOL_CONTAINER) : poolTransform.gameObject;
            }
            this.cellPoolContainerGO.transform.parent = base.transform;
            // Deactivating the holder hides every pooled row parented under it.
            this.cellPoolContainerGO.SetActive(false);
        }

        /// <summary>
        /// Takes the built row with this index out of cells and recycles it; an index that is not
        /// built changes nothing. It relies on the layout CellAtIndex makes: row under content root
        /// under container. DetachChildren empties the content root so the container can be pooled,
        /// and then the row is reset and handed to poolRemovedCell, which reparents it.
        /// </summary>
        public void RemoveCellAtIndex(int index)
        {
            for (int i = 0; i < this.cells.Count; i++)
            {
                UITableViewCell cell = this.cells[i];
                if (cell.cellIndex == index)
                {
                    this.cells.RemoveAt(i);
                    GameObject contentRoot = cell.transform.parent.gameObject;
                    GameObject container = contentRoot.transform.parent.gameObject;
                    contentRoot.transform.DetachChildren();
                    this.cellContainersPool.Add(container);
                    // Resetting before pooling leaves cellType intact, so the row goes into the
                    // right pool.
                    cell.reinitForPooling();
                    this.poolRemovedCell(cell);
                    break;
                }
            }
        }

        /// <summary>
        /// Re-runs the update delegate on every built row, ignoring any object it returns. It then
        /// scrolls back to the top with a move of minus the offset and refreshes the panel. It
        /// returns early when no update delegate is set.
        /// </summary>
        public void Refresh()
        {
            if (this.tableViewUpdateCellAtIndex == null)
            {
                return;
            }
            foreach (UITableViewCell cell in this.cells)
            {
                this.tableViewUpdateCellAtIndex(this, cell.cellIndex, cell.gameObject);
            }
            this.MoveRelative(-this.mContentOffset);
            base.panel.Refresh();
        }

        /// <summary>
        /// Forwards a row tap to the host. The row must be built, because for a missing row
        /// GetCellWithIndex returns null before gameObject is read.
        /// </summary>
        public void SelectCellAtIndex(int index)
        {
            if (this.tableViewSelectCellAtIndex != null)
            {
                this.tableViewSelectCellAtIndex(this, index, this.GetCellWithIndex(index).gameObject);
            }
        }

        /// <summary>
        /// Writes offset straight into the container's local y, unlike CellAtIndex, which negates
        /// and centres it; callers therefore pass the final local y.
        /// </summary>
        public virtual void SetCellContainerPosition(UITableViewCell cell, float offset)
        {
            GameObject cellContainer = this.GetCellContainer(cell);
            Vector3 localPosition = cellContainer.transform.localPosition;
            localPosition.y = offset;
            cellContainer.transform.localPosition = localPosition;
            return;
        }

        /// <summary>
        /// Springs the panel so the given row's top meets the window top. It works out that row's
        /// offset from the first built row by adding or subtracting row heights, as
        /// CalculateCellPosition does. It returns the row if it is already built, otherwise null;
        /// it does nothing and returns null when no rows are built or the index is past the end.
        /// Unlike the drag snap, this target is not clamped.
        /// </summary>
        public UITableViewCell SnapToCell(int toSnapToCellIndex, float springStrength = 0f)
        {
            if ((this.cells.Count > 0) && (toSnapToCellIndex < this.numberOfCells))
            {
                float firstOffset = this.cells[0].currentOffset;
                int baseIndex = this.cells[0].cellIndex;
                // With 80-high rows and the first built row at index 2 and offset 160, snapping to
                // 0 subtracts the heights of rows 1 and 0 and ends at offset 0.
                float direction = (baseIndex > toSnapToCellIndex) ? -1f : 1f;
                float offset = firstOffset;
                while (baseIndex != toSnapToCellIndex)
                {
                    offset += direction * this.tableViewGetCellHeightAtIndex(this, (direction > 0f) ? baseIndex : (baseIndex - 1));
                    baseIndex += ((int) direction) * 1;
                }
                Vector3 delta = new Vector3(0f, offset, 0f) - this.contentOffset;
                // A strength of 0 means the default, so a zero-strength spring cannot be
                // requested.
                if (springStrength == 0f)
                {
                    springStrength = SNAP_DEFAULT_STRENGTH;
                }
                SpringPanelExtended extended = SpringPanelExtended.Begin(base.gameObject, base.transform.localPosition + delta, springStrength);
                // Once the loop ends, baseIndex equals toSnapToCellIndex, and the row is looked up
                // only when the spring finishes.
                extended.onFinished = delegate {
                    if (this.tableViewSnapedToCell != null)
                    {
                        this.tableViewSnapedToCell(this, this.GetCellWithIndex(baseIndex));
                    }
                };
                return this.GetCellWithIndex(toSnapToCellIndex);
            }
            return null;
        }

        /// <summary>
        /// Polls mFakeScrollY each frame, but only while there are rows.
        /// </summary>
        private void Update()
        {
            if (this.numberOfCells <= 0)
            {
                return;
            }
            if (this.mFakeScrollY != this.lastFakeScroll)
            {
                this.MoveRelative(new Vector3(0f, this.mFakeScrollY, 0f));
                this.lastFakeScroll = this.mFakeScrollY;
            }
        }

        /// <summary>
        /// Brings the built rows in line with the window, which runs from mContentOffset.y to that
        /// value plus clip height and softness, widened by one neighbour's height at each end. It
        /// starts with row 0 when nothing is built. It trims rows that fell past either limit,
        /// always keeping one. It then builds rows to fill any gap below the last row or above the
        /// first; an end that was trimmed in this pass is not also grown.
        /// </summary>
        public virtual void UpdateVisibleCells()
        {
            int numberOfCells = this.numberOfCells;
            if (numberOfCells == 0)
            {
                return;
            }
            float bottomLimit = this.mContentOffset.y + (base.panel.clipSoftness.y + base.panel.clipRange.w);
            float topLimit = this.mContentOffset.y;
            if (this.cells.Count == 0)
            {
                this.CellAtIndex(0);
            }
            if (this.cells.Count > 0)
            {
                UITableViewCell lastCell = this.cells[this.cells.Count - 1];
                UITableViewCell firstCell = this.cells[0];
                int lastIndex = lastCell.cellIndex;
                int firstIndex = firstCell.cellIndex;
                float lastOffset = lastCell.currentOffset;
                float firstOffset = firstCell.currentOffset;
                float lastHeight = lastCell.currentHeight;
                float firstHeight = firstCell.currentHeight;
                // The margin below is added only while at least two rows follow the last built
                // one: with 10 rows, only while the last built index is 7 or less.
                if (lastIndex < (numberOfCells - 2))
                {
                    bottomLimit += this.tableViewGetCellHeightAtIndex(this, lastIndex + 1);
                }
                if (firstIndex > 0)
                {
                    topLimit -= this.tableViewGetCellHeightAtIndex(this, firstIndex - 1);
                }
                float offset;
                int index = lastIndex;
                bool removedAtBottom = false;
                bool removedAtTop = false;
                // Bottom trim starts one height above the last row's top and removes rows upward
                // while that running offset stays past the limit. The Count > 1 test keeps one row
                // as an anchor for later placement.
                if (lastOffset > bottomLimit)
                {
                    removedAtBottom = true;
                    offset = lastOffset - lastHeight;
                    while ((offset > bottomLimit) && (this.cells.Count > 1))
                    {
                        this.RemoveCellAtIndex(index);
                        offset -= this.tableViewGetCellHeightAtIndex(this, --index);
                    }
                }
                index = firstIndex;
                // Top trim removes a row when its bottom (offset plus height) is above topLimit,
                // then checks the next row's bottom the same way.
                if (firstOffset < topLimit)
                {
                    removedAtTop = true;
                    offset = firstOffset + firstHeight;
                    while ((offset < topLimit) && (this.cells.Count > 1))
                    {
                        this.RemoveCellAtIndex(index);
                        offset += this.tableViewGetCellHeightAtIndex(this, ++index);
                    }
                }
                index = lastIndex;
                // Fills below from the last row's bottom: each step adds the next row's height and
                // builds that row. With last row 4 at 320, height 80 and bottomLimit 500, rows 5
                // (bottom 480) and 6 (bottom 560) are built, and then the loop stops.
                if ((lastOffset < bottomLimit) && !removedAtBottom)
                {
                    offset = lastOffset + lastHeight;
                    while ((offset < bottomLimit) && (index < (numberOfCells - 1)))
                    {
                        offset += this.tableViewGetCellHeightAtIndex(this, ++index);
                        if ((index >= 0) && (offset > topLimit) && (index < numberOfCells))
                        {
                            this.CellAtIndex(index);
                        }
                    }
                }
                index = firstIndex;
                // Fills above by stepping to each earlier row's top and building it while that top
                // is inside bottomLimit. It stops when the running top reaches one first-row
                // height above topLimit, or at row 0.
                if ((firstOffset > topLimit) && !removedAtTop)
                {
                    offset = firstOffset;
                    while ((offset > (topLimit - firstHeight)) && (index > 0))
                    {
                        offset -= this.tableViewGetCellHeightAtIndex(this, --index);
                        if ((index >= 0) && (offset < bottomLimit) && (index < numberOfCells))
                        {
                            this.CellAtIndex(index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the slider to how far the first built row has come through the rows that can be
        /// first: with 20 rows and rows 5 to 9 built, 5 / (20 - 4 - 1) = 0.33. Max(1, ...) keeps
        /// the divisor positive when the built range covers nearly every row. slider must be
        /// assigned.
        /// </summary>
        public void UpdateSlider()
        {
            if (this.cells.Count > 0)
            {
                int lastIndex = this.cells[this.cells.Count - 1].cellIndex;
                int firstIndex = this.cells[0].cellIndex;
                int visibleRange = lastIndex - firstIndex;
                float sliderValue = ((float) firstIndex) / Mathf.Max(1, (this.numberOfCells - visibleRange) - 1);
                this.slider.sliderValue = sliderValue;
            }
        }

        public delegate void TableViewBehaviorSelectedCell(UITableView tableView, UITableViewCell behaviorSelectedCell, UITableViewCell lastSelected);

        public enum TableViewBehaviourMode
        {
            None,
            FirstCellAlwaysSelected,
            RestrictWithinPanel
        }

        /// <summary>
        /// Returns the object for a row, typically a reused one from dequeReusableTableViewCell;
        /// returning null leaves that row unbuilt.
        /// </summary>
        public delegate GameObject TableViewCellAtIndex(UITableView tableView, int index);

        public delegate void TableViewDidScroll(UITableView tableView, Vector3 offset);

        /// <summary>
        /// Row height, in the same units as the panel's clip range and the row offsets.
        /// </summary>
        public delegate float TableViewGetCellHeightAtIndex(UITableView tableView, int index);

        public delegate int TableViewNumberOfCells(UITableView tableView);

        public delegate void TableViewOnDragFinished();

        public delegate void TableViewSelectCellAtIndex(UITableView tableView, int index, GameObject selectedCell);

        /// <summary>
        /// snapedToCell is null when the row snapped to isn't built at the moment the spring
        /// finishes.
        /// </summary>
        public delegate void TableViewSnapedToCell(UITableView tableView, UITableViewCell snapedToCell);

        /// <summary>
        /// The returned object replaces the passed one for tracking, so it must carry a
        /// UITableViewCell.
        /// </summary>
        public delegate GameObject TableViewUpdateCellAtIndex(UITableView tableView, int index, GameObject cellObject);
    }
}
