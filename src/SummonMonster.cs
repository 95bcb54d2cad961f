/*
 * Base for summoned characters that take no damage and report no health: hit points and skill
 * points read as zero, writes to them are ignored, and they never count as dead, down or stunned.
 */
using UnityEngine;

public class SummonMonster : Character {
  public Player player;
  public ActiveSkill activeSkill;
  public UserDeck weaponData;

  protected SummonMonsterMovement summonMonsterMovement;
  
  /// <summary>
  /// Init requires movement to be a SummonMonsterMovement, applies speed to it, and takes the
  /// player from the cell map.
  /// </summary>
  public override void Init() {
    base.Init();
    summonMonsterMovement = movement as SummonMonsterMovement;
    summonMonsterMovement.SetSpeed(speed);
    player = CellMap.GetInstance().playerLogic;
  }

  public override void SetDamage(int damage, bool isHurt = true, bool resetHitDir = false, bool blownAway = false) {}

  public override int GetHP() { return 0; }
  public override int GetSP() { return 0; }
  public override int GetMaxHP() { return 0; }
  public override int GetMaxSP() { return 0; }
  public override void AddHP(int val) {}
  public override void AddSP(int val) {}
  public override void SetHP(int val) {}
  public override void SetSP(int val) {}

  public override bool IsDead() { return false;  }
  public override bool IsDown() { return false;  }
  public override bool IsStunned() { return false; }
  public virtual void UpdateMonsterHitList() {}
}
