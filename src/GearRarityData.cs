/*
 * Read-only view of one rarity row: the rarity value, its factor, and the attribute add rate that
 * GearData.GetAttributeAddRate returns.
 */
using UnityEngine;

/// <summary>
/// GearRarityDataテーブルから持ってきたデータを簡単に取得できるように整形するクラス
/// </summary>
public class GearRarityData
{
	private GearData.GearRarity rarity;
	private float rarityFactor;
	private float attributeAddRate;
	
	public GearRarityData( DataEntry entry ){
		// The row's number is cast straight to GearRarity, so 1 becomes NORMAL and 5 becomes
		// LEGEND_RARE.
		this.rarity = (GearData.GearRarity)entry.getNumber("Rarity");
		this.rarityFactor = entry.getFloat("RarityFactor");
		this.attributeAddRate = entry.getFloat("AttributeAddRate");
	}
	
	public GearData.GearRarity Rarity {
		get {
			return this.rarity;
		}
	}
	
	public float RarityFactor {
		get {
			return this.rarityFactor;
		}
	}
	
	public float AttributeAddRate {
		get {
			return this.attributeAddRate;
		}
	}
}
