/*
 * Reads an item id, name and description from a DataEntry and loads icon textures from the
 * Textures/ItemExchangeMaterials/ path keyed by numeric id, either returned directly or handed to
 * a callback.
 */
using System;
using UnityEngine;

public class ExchangeItemEquipProperties
{
	public readonly int ItemId;
	public readonly string Name;
	public readonly string Description;

	public ExchangeItemEquipProperties (DataEntry e)
	{
		ItemId = e.getNumber ("ItemId");
		Name = e.getLocalizedText ("Name");
		Description = e.getLocalizedText ("Description");
	}

    // From the old Resources folder
    public void GetIconTexture(Action<Texture> cb)
    {
        // The instance overload builds the path from its own ItemId, so the entry must already be
        // read.
        ExtraResourcesLoader.Load("Textures/ItemExchangeMaterials/" + ItemId, (asset) =>
        {
            var t = asset as Texture;
            // A missing asset or one that is not a Texture gives null here; it is logged and null
            // still goes to the callback.
            if (t == null)
            {
                Debug.Log(string.Format("Evol item not found: {0}", ItemId));
            }
            cb(t);
        });
    }

    // From the old Resources folder
    public static Texture GetIconTexture(int id)
    {
        // Returns the loader's result as is, with no logging.
        return ExtraResourcesLoader.Load<Texture>("Textures/ItemExchangeMaterials/" + id);
    }

    // From the old Resources folder
    public static void GetIconTexture(int id, Action<Texture> cb)
    {
        ExtraResourcesLoader.Load("Textures/ItemExchangeMaterials/" + id, (asset) =>
        {
            var t = asset as Texture;
            if (t == null)
            {
                Debug.Log(string.Format("Exchange material item not found: {0}", id));
            }
            cb(t);
        });
    }
}
