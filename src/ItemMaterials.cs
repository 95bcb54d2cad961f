/// <summary>
/// Plain records that name a material by category and id, grouped per exchange event.
/// </summary>
public class ItemMaterial {
    public DropCategory EquipCategory;
    public int EquipId;
}

public class AvailableExchangeEventMaterialsModel {
    public int ExchangeEventId;
    public ItemMaterial[] Materials;
}
