/*
 * Creature variant that turns off monster collision and skips running, attacking as soon as its
 * start animation ends.
 */
using UnityEngine;

public class EtherealWolf : EtherealDog
{
	public override void Init()
	{
		base.Init();

		movement.SetMonsterCollision(false);
	}

	protected override void UpdateState()
	{
		if (state == State.START)
		{
			if (this.IsAtEndAnimation())
			{
				forceEnd = true;
				SetState(State.ATTACK);
			}
		}
		else
		{
			base.UpdateState();
		}
	}
}
