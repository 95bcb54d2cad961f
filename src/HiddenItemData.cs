/*
 * Defines the drop records embedded in map data. Each of the four concrete drop classes fills
 * itself from a plain int array through SetIntValues, and takes Rate from the last value it reads.
 * Three of them override GetCategory to report the item id, the defeat time type or the monster
 * table id. Only MonsterDropData overrides IsZero.
 */
using System;
using UnityEngine;

// chest内アイテム
public class EmbededObject{

	public EmbededObject(){
	}
	
	public virtual void SetIntValues( int[] values )
	{
	}

}

public class DropData : EmbededObject{
	public Int16 Rate;
	
	public ChestData Chest;

	public DropData ():base() {
	}
	
	public virtual int GetCategory()
	{
		return 0;
	}

	public virtual bool IsZero()
	{
		return false;
	}
}

// アイテム入手場所にあるChestの開放アイテム
public class HiddenItemDropData: DropData {
	
	public int ChestId;
	
	public HiddenItemDropData():base() {
	}
	
	/// <summary>
	/// Expects at least two values: the chest id, then the rate.
	/// </summary>
	public override void SetIntValues( int[] values )
	{
		this.ChestId = values[0];
		this.Rate = (Int16)values[1];
	}
}


// chestから出るアイテム
public class ChestDropData: DropData{
	public int ItemId;
	public int DropValue;
	public DropCategory DropItemCategory;
	
	public ChestDropData():base() {
	}
	
	public override int GetCategory()
	{
		return this.ItemId;
	}
	
	/// <summary>
	/// Expects at least four values: the item id, the drop value, the drop category, then the rate.
	/// </summary>
	public override void SetIntValues( int[] values )
	{
		this.ItemId = values[0];
		this.DropValue = values[1];
		this.DropItemCategory = (DropCategory)values[2];
		this.Rate = (Int16)values[3];
	}
}

// Monsterが死んだ時に出るアイテム
public class MonsterTableDropData: DropData{
	public int MonsterTableDropId;
	public byte DefeatedTimeType;
	public MonsterTableDropData():base() {
	}
	
	public override int GetCategory()
	{
		return this.DefeatedTimeType;
	}
	
	/// <summary>
	/// Expects at least three values: the table id, the defeat time type narrowed to a byte, then
	/// the rate.
	/// </summary>
	public override void SetIntValues( int[] values )
	{
		this.MonsterTableDropId = values[0];
		this.DefeatedTimeType = (byte)values[1];
		this.Rate = (Int16)values[2];
	}

}


public class MonsterDropData: DropData{
	public int ChestId;
	public int MonsterTableDropId;
	public MonsterDropData():base() {
	}
	
	public override int GetCategory()
	{
		return this.MonsterTableDropId;
	}
	
	public override void SetIntValues( int[] values )
	{
		this.ChestId = values[0];
		this.MonsterTableDropId = values[1];
		this.Rate = (Int16)values[2];
	}
	/// <summary>
	/// A record whose chest id is 0 counts as empty.
	/// </summary>
	public override bool IsZero()
	{
		return (ChestId== 0);
	}
}
