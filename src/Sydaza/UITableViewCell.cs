/*
 * Per-row component that the table fills with index, height and offset when it builds a row. The
 * table reads these values to lay out neighbours and cellType to choose a pool, and the component
 * forwards a click to SelectCellAtIndex.
 */
namespace Sydaza
{
    using System.Collections.Generic;
    using UnityEngine;

    public class UITableViewCell : UIDragPanelContentsExtended
    {
        [SerializeField]
        public int cellIndex;
        [SerializeField]
        public string cellType;
        [SerializeField]
        public UITableView tableView;
        [SerializeField]
        public float currentHeight;
        [SerializeField]
        public float currentOffset;
        [SerializeField]
        public bool isInited;
        public Dictionary<object, object> tempData;

        public UITableViewCell()
        {
            this.cellIndex = -1;
            this.cellType = UITableView.IDENTIFIER_CELL_DEFAULT;
            this.tempData = new Dictionary<object, object>();
            return;
        }

        private void Awake()
        {
            return;
        }

        private void OnClick()
        {
            if (this.tableView != null)
            {
                this.tableView.SelectCellAtIndex(this.cellIndex);
            }
        }

        /// <summary>
        /// Clears only placement data. cellType, isInited, tableView and tempData stay, so the row
        /// returns to the pool of its type with its collider already set up.
        /// </summary>
        public void reinitForPooling()
        {
            this.cellIndex = -1;
            this.currentHeight = 0f;
            this.currentOffset = 0f;
            return;
        }
    }
}
