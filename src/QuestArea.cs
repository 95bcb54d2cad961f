using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A quest area: its master row and its fields.
/// </summary>
public class QuestArea
{
	protected DataEntry m_master;

	public List<QuestField> Fields;

	public QuestArea(DataEntry entry)
	{
		m_master = entry;
	}

	/// <summary>Loads the area's background (Textures/QuestAreas/AreaId) and hands it on.</summary>
	public void GetAreaBackground(Action<Texture> callback)
	{
		ExtraResourcesLoader.Load("Textures/QuestAreas/" + m_master.getNumber("AreaId"), obj => callback(obj as Texture), typeof(Texture));
	}
}
