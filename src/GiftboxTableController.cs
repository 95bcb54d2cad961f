/*
 * Feeds a UITableView with gift rows. Start registers the data source callbacks. ShowGift stores
 * the list and the row count and then reloads the table. Each row reuses a cell by identifier or
 * makes one from the prefab. Updating a row binds the gift at that index and routes the cell's
 * claim and tap events to this controller's delegates.
 */
using UnityEngine;
using System.Collections.Generic;
using Sydaza;

public class GiftboxTableController : MonoBehaviour
{
    private const string GIFT_TABLE_CELL_IDENTIFIER = "GiftItemTableCellIdentifier";

    public UITableView giftboxTableView;
    public GameObject tableCellPrefab;
    public GiftboxTableCell.OnClaimAction onClaim;
    public GiftboxTableCell.OnClaimAction onItemClick;

    private int numberOfGift = 0;
    private List<GiftboxRemote.GiftItem> giftList = null;

    private void Start()
    {
        giftboxTableView.tableViewNumberOfCells += OnTableViewNumberOfCells;
        giftboxTableView.tableViewCellAtIndex += OnTableViewCellAtIndex;
        giftboxTableView.tableViewGetCellHeightAtIndex += OnTableViewGetCellHeightAtIndex;
        giftboxTableView.tableViewUpdateCellAtIndex += OnTableViewUpdateCellAtIndex;
        giftboxTableView.tableViewSelectCellAtIndex += OnTableViewSelectedCell;
    }

    public void ShowGift(List<GiftboxRemote.GiftItem> items)
    {
        // Keeps a reference to the caller's list, but the row count is fixed here, so later
        // changes to the list show only after the next ShowGift.
        giftList = items;
        if (giftList != null && giftList.Count > 0)
        {
            // A null or empty list gives zero rows; the table is reloaded in both cases so that
            // old rows are cleared.
            numberOfGift = giftList.Count;
            giftboxTableView.Reload();
        }
        else
        {
            numberOfGift = 0;
            giftboxTableView.Reload();
        }
    }

    public int OnTableViewNumberOfCells(UITableView tableView)
    {
        return numberOfGift;
    }

    public GameObject OnTableViewCellAtIndex(UITableView tableView, int index)
    {
        // Reuses a pooled cell when one exists. A new cell gets the table's layer so it is drawn
        // with the table.
        GameObject cell = tableView.dequeReusableTableViewCell(GIFT_TABLE_CELL_IDENTIFIER);
        if (cell == null)
        {
            cell = GameObject.Instantiate(tableCellPrefab) as GameObject;
            NGUITools.SetLayer(cell, tableView.gameObject.layer);
        }

        return cell;
    }

    public float OnTableViewGetCellHeightAtIndex(UITableView tableView, int index)
    {
        // Every row has the same fixed height of 125.
        return 125f;
    }

    public GameObject OnTableViewUpdateCellAtIndex(UITableView tableView, int index, GameObject toUpdateCell)
    {
        GiftboxTableCell cellController = toUpdateCell.GetComponent<GiftboxTableCell>();
        // Tags the cell with the same identifier used to dequeue it, so the cell can be reused
        // later.
        cellController.cellType = GIFT_TABLE_CELL_IDENTIFIER;
        cellController.DisplayGiftItem(giftList[index]);
        // Plain assignment replaces any earlier handlers, so a reused cell never fires twice.
        cellController.onClaim = OnClaim;
        cellController.onItemClick = OnItemClick;

        return toUpdateCell;
    }

    public void OnTableViewSelectedCell(UITableView tableView, int index, GameObject selectedCell)
    {
    }

    private void OnItemClick(GiftboxRemote.GiftItem item)
    {
        if (onItemClick != null)
        {
            onItemClick(item);
        }
    }

    private void OnClaim(GiftboxRemote.GiftItem item)
    {
        if (onClaim != null)
        {
            onClaim(item);
        }
    }
}
