/// <summary>
/// Plain data for what an exchange grants: category, id, amount and description.
/// </summary>
public class ItemExchangeRewardModel {
    public DropCategory EquipCategory;
    public int EquipId;
    public int Amount;
    public string Description;
}
