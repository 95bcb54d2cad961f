/*
 * Loads gacha ticket icon textures from the Textures/GachaTicketItems/ path by id, either returned
 * directly or handed to a callback.
 */
using UnityEngine;
using System;

public class GachaTicketModel : MonoBehaviour
{
    public GachaTicketModel()
    {
    }

    // From the old Resources folder
    public static Texture GetIconTexture(int id)
    {
        return ExtraResourcesLoader.Load<Texture>("Textures/GachaTicketItems/" + id);
    }

    // From the old Resources folder
	public static void GetIconTexture(int id, Action<Texture> cb)
	{
        ExtraResourcesLoader.Load("Textures/GachaTicketItems/" + id, (asset) =>
        {
            var t = asset as Texture;
            // When the asset is missing or not a Texture, this logs the id and the callback still
            // runs with null.
            if (t == null)
            {
                Debug.Log(string.Format("Gacha Ticket item not found: {0}", id));
            }
            cb(t);
        });
	}
};
