/// <summary>
/// 装備ガチャチケット枚数ポップアップローダー。(工房用)
/// </summary>
public class GearSummonTicketNumPopupLoader : Sydaza.PrefabLoader
{
	/// <summary>
	/// Load this instance.
	/// </summary>
	protected override UnityEngine.Object Load()
	{
		// Loads the popup prefab by its resource path; the second argument is passed as false.
		return ExtraResourcesLoader.Load("UI/GearSummon/GearSummonTicketNumPopup", false);
	}
}
