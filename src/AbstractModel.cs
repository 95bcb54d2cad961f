/// <summary>
/// AbstractModel.
/// すぅパークラス
/// </summary>


public abstract class AbstractModel
{
	/// <summary>
	/// Links a model to its master row. EvolutionItemModel returns false when the row is missing.
	/// </summary>
	public abstract bool LoadMaster();
}
