/*
 * Describes one map block: its id, group, block type, difficulty, chest and monster counts, time,
 * and four drop tables read as embedded objects from the row. It also turns ranks into names and
 * opens the level stream at "Levels/" followed by the map id.
 */
using System;
using System.IO;
using UnityEngine;


public class MapData
{
	public int MapId;
	public int GroupBlockId;
	public BlockType Type;
	public int Difficulty;
	public int NumChests;
	public int NumMonsters;
	public int Time;
	
	public HiddenItemDropData[] hiddenItemDropData;
	public ChestDropData[] chestDropData;
	public MonsterTableDropData[] monsterTableDropData;
	public MonsterDropData[] monsterDropData;
	
	public MapData(){}

	public MapData(DataEntry entry)
	{
		this.MapId = entry.getNumber("MapId");
		this.GroupBlockId = entry.getNumber("BlockGroupId");
		// The row's category starts at 1 while BlockType starts at 0, so category 1 becomes
		// BLOCK_BATTLE and 4 becomes BLOCK_BOSS.
		this.Type = (BlockType)(entry.getNumber("Category") - 1);
		this.Difficulty = entry.getNumber("Difficulty");
		this.NumChests = entry.getNumber ("Chests");
		this.NumMonsters = entry.getNumber ("Monsters");
		this.Time = entry.getNumber ("Time");
		this.hiddenItemDropData = entry.readEmbededObjects<HiddenItemDropData>("HiddenDropMaster");
		this.chestDropData = entry.readEmbededObjects<ChestDropData>("ChestItemDropMaster");
		this.monsterTableDropData = entry.readEmbededObjects<MonsterTableDropData>("MonsterTableDropMaster");
		this.monsterDropData = entry.readEmbededObjects<MonsterDropData>("MonsterDropMaster");
	}
	public enum BlockType
	{
		BLOCK_BATTLE	= 0,
		BLOCK_PUZZLE,
		BLOCK_MIXED,
		BLOCK_BOSS
	};
	
	private static string[] RankName = new string[] { "None", "C", "B", "A", "S" };

	/// <summary>
	/// Rank must lie between 0 and 4: 0 gives "None" and 4 gives "S", and any other value throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string RankToName(int rank)
	{
		return RankName[rank];
	}

	public string GetPath()
	{
		return "Levels/" + MapId.ToString ();
	}
	
	/// <summary>
	/// Every overload ends in the string form, so all three read through the same resource loader
	/// call.
	/// </summary>
	public Stream GetStream ()
	{
		return GetStream (GetPath ());
	}
	
	public static Stream GetStream (int mapId)
	{
		return GetStream ("Levels/" + mapId.ToString ());
	}
	
	public static Stream GetStream(string levelName)
	{
		return ExtraResourcesLoader.GetResourceStream(levelName);
	}
	
	
}
