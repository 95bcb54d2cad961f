/// <summary>
/// Holds one mission row and turns its numeric type into a bracketed label for display.
/// </summary>
public class MissionData
{
	public int MissionId;
	public int MissionGroupId;
	public string MissionTitle;
	public int MissionType;
	public int RequiredNum;
	public int Parameters;
	public int EventId;
	
	public MissionData(DataEntry entry)
	{

		this.MissionId = entry.getNumber ("MissionId");
		this.MissionGroupId = entry.getNumber ("MissionGoupId");
		this.MissionTitle = entry.getLocalizedText ("MissionTitle");
		this.MissionType = entry.getNumber ("MissionType");
		this.RequiredNum = entry.getNumber ("RequiredNum");
		this.Parameters = entry.getNumber ("Parameters");
		this.EventId = entry.getNumber ("EventId");

	}
	
	/// <summary>
	/// Types 1 to 13 each have a label, and several share one: 2 and 3 give "[Avatar]", 6 and 9
	/// give "[Enhance]", 12 and 13 give "[Friend]". Any other value, including 0, gives
	/// "[Unknown]".
	/// </summary>
	public string GetTypeText()
	{
		switch (MissionType) {
			case 1:
				return "[Rank]";
			case 2:
				return "[Avatar]";
			case 3:
				return "[Avatar]";
			case 4:
				return "[Quest]";
			case 5:
				return "[Defeat]";
			case 6:
				return "[Enhance]";
			case 7:
				return "[Arena]";
			case 8:
				return "[Login]";
			case 9:
				return "[Enhance]";
			case 10:
				return "[Summon]";
			case 11:
				return "[Evolve]";
			case 12:
				return "[Friend]";
			case 13:
				return "[Friend]";
			default:
				break;
		}
		return "[Unknown]";
	}
}
