/*
 * Holds one item row's id, resource, price, category, consumable flag, and localized name and
 * description. It also defines two numbering schemes that number the same things differently;
 * Gold, for example, is 12 in ItemTypes and 8 in ItemCategory. GetEquipId converts a drop category
 * into an ItemTypes value.
 */
using UnityEngine;

public class ItemData
{
	public readonly int ItemId;
	public readonly string Resource;
	public readonly int Price;
	public readonly string TextSpriteName;
	public readonly ItemCategory Category;
	public readonly bool IsConsumable;

	public readonly string Name;	//ローカライズテキストが入る
	public readonly string Description;	//ローカライズテキストが入る

	
	public ItemData(DataEntry e)
	{
		this.ItemId           	 = e.getNumber("ItemId");
		this.Resource         	 = e.getText("Resource");
		this.Price			   	 = e.getNumber("Price");
		this.Category			 = (ItemCategory)e.getNumber ("Category");
		this.IsConsumable		 = e.getBool ("IsConsumable");

		this.Name				 = e.getLocalizedText("Name");
		this.Description		 = e.getLocalizedText("Description");
		
	}
	
	/// <summary>
	/// The HP and SP entries are listed out of order, but their values run HP30 = 1, SP30 = 2,
	/// HP100 = 3, SP100 = 4.
	/// </summary>
	public enum ItemTypes {
		None 	= 0,
		
		SP30    = 2,
		HP30    = 1,
		
		SP100   = 4,
		HP100	= 3,
		
		FullRecovery = 5,
		Revive       = 6,
		
		Key    	  = 7,
		Mana   	  = 8,
		
		TreasureChest	= 9,
		Gold	= 12,
		Gem		= 13,
		FriendPoint = 14,
		HiddenItem		= 999
	};
	
	public enum ItemCategory {
		RecoverHP = 1,			//HPを回復する
		RecoverSP = 2,			//SPを回復する
		FullRecover = 3,		//全回復
		Revive = 4,				//蘇生
		Key = 5,				//鍵
		Mana = 6,				//Mana
		Chest = 7,				//宝箱のアイテムレアリティ強化
		Gold = 8,			///ゴールド
		Gem = 9,			///ジェム
		FriendPoint = 10,	///フレンドポイント
	};

	/// <summary>
	/// アイテムがローカルに保存されるかどうか。マナ・鍵以外すべてローカルに保存される。
	/// </summary>
	public bool IsItemSaveForArea() {
		// マナ、鍵以外すべてローカルに 
		return (Category != ItemData.ItemCategory.Mana && Category != ItemData.ItemCategory.Key);
	}

	/// <summary>
	/// Only Gold, Gem and FriendPoint map to item types, giving 12, 13 and 14. Any other drop
	/// category returns None, which is 0.
	/// </summary>
	public static int GetEquipId(DropCategory equipCategory)
	{
		switch (equipCategory)
		{
			case DropCategory.Gold:
				return (int)ItemTypes.Gold;
			case DropCategory.Gem:
				return (int)ItemTypes.Gem;
			case DropCategory.FriendPoint:
				return (int)ItemTypes.FriendPoint;
			default:
				return (int)ItemTypes.None;
		}
	}
}
