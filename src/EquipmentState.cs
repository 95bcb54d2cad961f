/// <summary>The equipment screens' shared state.</summary>
public class EquipmentState
{
	/// <summary>What a deck adds to its avatar: attack and defense sums, the element rate, the score bonus.</summary>
	public struct stDeckProperties
	{
		public float Attack;
		public float Defense;
		public float AttributeEffect;
		public float ScoreBonus;
	}
}
