/*
 * Pairs an evolution item id and count with its master properties, which LoadMaster looks up and
 * Properties then exposes.
 */
using UnityEngine;

public class EvolutionItemModel : AbstractModel
{
	public int EvolutionItemId;
	public int Num;
	EvolutionItemProperties m_ItemProperties;

	public EvolutionItemModel(){}
	public EvolutionItemModel(int id, int num)
	{
		EvolutionItemId = id;
		Num = num;
	}

	/// <summary>
	/// Returns false and leaves Properties null when the database has no entry for the id.
	/// </summary>
	public override bool LoadMaster ()
	{
		m_ItemProperties = Database.Instance.getEvolutionItemProperties(EvolutionItemId);
		if (m_ItemProperties == null) {
			if( GameSetting.isDebug ) Debug.LogWarning("Can not find item "+ EvolutionItemId);
		}
		return m_ItemProperties != null;
	}
	public EvolutionItemProperties Properties { get { return m_ItemProperties;}}

}
