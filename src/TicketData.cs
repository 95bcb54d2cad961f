/*
 * Holds ticket fields read once from a DataEntry; SpriteName comes through the localized text
 * lookup, like Name and Description.
 */
using UnityEngine;

public class TicketData
{
	public readonly int TicketId;
	public readonly string SpriteName;
	public readonly string Name;
	public readonly string Description;

	public TicketData (DataEntry e)
	{
		TicketId = e.getNumber ("TicketId");
		Name = e.getLocalizedText ("Name");
		Description = e.getLocalizedText ("Description");
		SpriteName = e.getLocalizedText ("SpriteName");
	}
}
