/*
 * Wraps an exchange material as an item id and count. Its master properties come from Database,
 * loaded in the two-argument constructor or on first read of Properties.
 */
using UnityEngine;

public class ExchangeItemEquipModel : AbstractModel {
	public int 		   ItemId;
	public int		   ItemNum;
	public DropCategory ItemCategory;
	ExchangeItemEquipProperties m_ItemProperties;

	public ExchangeItemEquipModel()
	{
	}

	public ExchangeItemEquipModel( int itemId, int itemNum )
	{
		ItemId = itemId;
		ItemNum = itemNum;
        ItemCategory = DropCategory.ExchangeMaterial;
		LoadMaster();
	}
		
	public override bool LoadMaster()
	{
		m_ItemProperties = Database.Instance.GetExchangeItemEquipProperties(ItemId);

		if( m_ItemProperties == null && GameSetting.isDebug )
			Debug.LogWarning("Can not find item " + ItemId);
				
		return m_ItemProperties != null;
	}
		
	public ExchangeItemEquipProperties Properties
	{
		get
		{
			// A failed lookup leaves the field null, so every later read queries the database
			// again until it succeeds.
			if(m_ItemProperties == null)
				LoadMaster();
			return m_ItemProperties;
		}
	}
}
