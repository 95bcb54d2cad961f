/*
 * Reads a tip row's id, title and description as text fields that are fixed after construction.
 */
using UnityEngine;

public class TipData
{
	public readonly string id;
	public readonly string title;
	public readonly string tip;
	
	public TipData(DataEntry e)
	{
		id = e.getText("TipId");
		title = e.getText("Title");
		tip = e.getText("Description");
	}
}
