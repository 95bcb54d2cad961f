/*
 * Reads an evolution item's id and localized name from a data row, and loads its icon from
 * "Textures/EvolutionItems/<id>", either directly or through a callback.
 */
using System;

using UnityEngine;

public class EvolutionItemProperties
{
	public readonly int EvolutionItemId;
	public readonly string Name;
	public readonly string Description;

	public EvolutionItemProperties(DataEntry e)
	{
		this.EvolutionItemId = e.getNumber("EvolutionItemId");
		this.Name = e.getLocalizedText("Name");
		this.Description = string.Empty;
	}

	public static Texture GetIconTexture(int id)
	{
		return ExtraResourcesLoader.Load<Texture> ("Textures/EvolutionItems/" + id);
	}

	public static void GetIconTexture(int id, Action<Texture> cb)
	{
		// The callback runs even when the asset is missing or is not a Texture; it receives null
		// after a log line.
		ExtraResourcesLoader.Load("Textures/EvolutionItems/" + id, (UnityEngine.Object asset) =>
			{
				Texture item = asset as Texture;
				if (item == null){
					Debug.Log(string.Format("Evol item not found: {0}", id));
				}
				cb(item);
			}, false);
	}
}
