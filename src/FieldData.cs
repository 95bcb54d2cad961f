/*
 * Describes a square field of cells: its side length, start and clear cells, the block in each
 * cell, and two door tables. One constructor reads a data row; the other builds an arena field
 * from a list of maps.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldData
{
	public int id;
	public int size;
	public int startId;
	public int clearId;
	public int[] blockIds;
	public int[] doorV;
	public int[] doorH;

	public FieldData(DataEntry entry)
	{
		this.id = entry.getNumber ("FieldId");
		this.size = entry.getNumber ("OneSide");
		this.startId = entry.getNumber ("StartCell") - 1; // 1-indexed -> 0-indexed
		this.clearId = entry.getNumber ("ClearCell") - 1; // 1-indexed -> 0-indexed
		this.blockIds = Database.ParseNumberList(entry.getText("Blocks"));

		// A side of n cells has n*(n-1) adjacent pairs along each axis, so each door table needs
		// n*(n-1) entries; for n = 4 that is 12. A parsed list shorter than that is replaced by
		// one filled with 1s.
		int sizeOfTable = this.size * (this.size - 1);
		this.doorV = Database.ParseNumberList (entry.getText ("DoorV"));
		if (this.doorV.Length < sizeOfTable) {
			this.doorV = new int[sizeOfTable];
			for (int i = 0; i < sizeOfTable; ++i) {
				this.doorV [i] = 1;
			}
		}
		this.doorH = Database.ParseNumberList (entry.getText ("DoorH"));
		if (this.doorH.Length < sizeOfTable) {
			this.doorH = new int[sizeOfTable];
			for (int i = 0; i < sizeOfTable; ++i) {
				this.doorH [i] = 1;
			}
		}
	}

	/// <summary>
	/// コロシアム戦闘用
	/// </summary>
	/// <param name="battleId">Battle identifier.</param>
	public FieldData (int battleId, List<BattleData.MapMonster> maps) {
		this.id = battleId;
		// With 3 maps the side is 3, the clear cell is index 2, each door table holds 6 entries,
		// and the block table holds 9.
		this.size = maps.Count;
		this.startId = 0; 
		this.clearId = maps.Count - 1;

		int sizeOfTable = this.size * (this.size - 1);
		this.doorV = new int[sizeOfTable];
		for (int i = 0; i < sizeOfTable; ++i) {
			this.doorV [i] = 1;
		}
		this.doorH = new int[sizeOfTable];
		for (int i = 0; i < sizeOfTable; ++i) {
			this.doorH [i] = 1;
		}

		var tableSize = this.size * this.size;
		this.blockIds = new int[tableSize];
		m_mapDatas = new MapData[tableSize];
		// Only the first size cells get a map id and MapData, and the rest stay 0 and null. Only
		// this constructor sets m_mapDatas, so MapDatas is null for a field read from a data row.
		for (int i = 0; i < this.size; ++i) {
			this.blockIds [i] = maps [i].MapId;
			m_mapDatas [i] = Database.Instance.GetArenaMapData (blockIds [i], maps [i].BlockGroupId);
		}
		for (int i = this.size; i < tableSize; ++i) {
			this.blockIds [i] = 0;
			m_mapDatas [i] = null;
		}
	}

	public MapData[] MapDatas { get { return m_mapDatas; }}
	private MapData[] m_mapDatas;
}
