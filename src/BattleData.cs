/// <summary>
/// One battle: its field and the cell the player is in (the field's start cell at first).
/// </summary>
public class BattleData
{
	/// <summary>An arena's map: a map row by MapId and BlockGroupId.</summary>
	public class MapMonster
	{
		public int MapId;
		public int BlockGroupId;
	}

	/// <summary>A drop master row: the chest a monster (by index, -1 any) drops for a defeat time type.</summary>
	public class MonsterDropModel : DropData
	{
		public int ChestId;
		public int MonsterIndex;
		public int MonsterTableDropId;
	}

	public readonly FieldData field;
	public int currentCell;

	public BattleData(FieldData field)
	{
		this.field = field;
		currentCell = field.startId;
	}

	/// <summary>The map of the current cell: the arena's own, else the map row the cell's block names.</summary>
	public MapData GetCurrentMapData()
	{
		if (field.MapDatas != null) {
			return field.MapDatas[currentCell];
		}
		return Database.Instance.GetMapData(field.blockIds[currentCell]);
	}
}
