/*
 * Holds an owned item's id and count; LoadMaster resolves the item's master properties and reports
 * whether they were found.
 */
using JsonFx.Json;

public class ItemModel : AbstractModel
{
	public int ItemId;
	public int Num;
	
	public ItemModel(){}
	public ItemModel(int id,int num){
		ItemId = id;
		Num = num;
	}
	
	public override bool LoadMaster(){

		m_ItemProperties = Database.Instance.getItemProperties(ItemId);
		
		if(m_ItemProperties == null && GameSetting.isDebug)
		{
			UnityEngine.Debug.LogWarning("Can not find item "+ItemId);
		}
		
		// Returns false when the item table has no such id, which leaves Properties null.
		return !(m_ItemProperties == null);
	}
	ItemData m_ItemProperties;
	public ItemData Properties{ get{ return m_ItemProperties;}}
}
