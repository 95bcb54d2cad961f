/// <summary>
/// Holds the stats of one avatar group at one level, read from a DataEntry row. The stats are score
/// bonus, maximum HP and SP, attack, defense, critical, and stun values for dealing, resisting and
/// recovering while standing or down.
/// </summary>
public class AvatarGroupLevelData
{
    public readonly int AvatarGroupId;
    public readonly int Level;
    public readonly float ScoreBonus;
    public readonly int MaxHp;
    public readonly int MaxSp;
    public readonly int Attack;
    public readonly int Defense;
    /// <summary>
    /// Critical and ScoreBonus are read as floats; every other stat is an integer.
    /// </summary>
    public readonly float Critical;
    public readonly int StunValue;
    public readonly int StunResistance;
    public readonly int StunRecoveryStand;
    public readonly int StunRecoveryDown;

    public AvatarGroupLevelData(DataEntry e)
    {
        AvatarGroupId = e.getNumber("AvatarGroupId");
        Level = e.getNumber("Level");
        ScoreBonus = e.getFloat("ScoreBonus");
        MaxHp = e.getNumber("MaxHp");
        MaxSp = e.getNumber("MaxSp");
        Attack = e.getNumber("Attack");
        Defense = e.getNumber("Defense");
        Critical = e.getFloat("Critical");
        StunValue = e.getNumber("StunValue");
        StunResistance = e.getNumber("StunResistance");
        StunRecoveryStand = e.getNumber("StunRecoveryStand");
        StunRecoveryDown = e.getNumber("StunRecoveryDown");
    }
}
