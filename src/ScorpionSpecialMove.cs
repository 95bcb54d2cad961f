/*
 * Three-stage attack. After the base animation ends, the monster slides along X to the player's
 * clamped X at 10.5 units per second, then plays the dig-up animation and ends when that finishes.
 */
using UnityEngine;

public class ScorpionSpecialMove : SimpleMonsterAttackMove {
	private string digUpAnim; //趴下后，突然钻出来的动作。

	private int stage;
	private float startX;
	private float targetX;
	private Vector2 curPos;
	private float digSpeed = 10.5f;
	private float digTime;
	private float digCurTime;

	public ScorpionSpecialMove(Monster _enemy, string _animName, string _digUpAnim) : base(_enemy, _animName) {
		digUpAnim = _digUpAnim;
	}

	public override void Start() {
		base.Start();
		stage = 0;
		curPos = monster.GetPosition();
		startX = curPos.x;
		var player = CellMap.GetInstance().player;
		Vector2 playerPos = player.GetPosition();
		targetX = monster.ClampInMoveXRange(playerPos.x);
		// Slide time is distance over speed, so 21 units take 2 s. A zero distance gives 0 s, and
		// the slide ends on its first frame.
		digTime = Mathf.Abs(targetX - startX)/digSpeed;
		digCurTime = 0;
	}

	/// <summary>
	/// A finished rotation in the first two stages re-aims from the current position and restarts
	/// the slide timer.
	/// </summary>
	public override void EndRotate() {
		if (stage == 1 || stage == 0) {
			monster.FacePlayer();
			curPos = monster.GetPosition();
			startX = curPos.x;
			var player = CellMap.GetInstance().player;
			Vector2 playerPos = player.GetPosition();
			targetX = monster.ClampInMoveXRange(playerPos.x);
			digTime = Mathf.Abs(targetX - startX)/digSpeed;
			digCurTime = 0;
		}
	}

	public override Monster.MonsterBehavior Update() {
		AnimatorStateInfo info = monster.CurrentMotionInfo();
		monster.SetImpulse(0, 0);
		if (stage == 0) {
			if (lockMove) {
				return Monster.MonsterBehavior.UNKNOWN;
			}
			if (info.normalizedTime >= 1) {
				stage = 1;
				digCurTime = 0;
			}
		} else if (stage == 1) {
			digCurTime += Time.deltaTime;
			if (digCurTime >= digTime) {
				curPos.x = targetX;
				monster.SetPosition(curPos);
				monster.SetAnimation(digUpAnim, false);
				stage = 2;
			} else {
				curPos.x = Mathf.Lerp(startX, targetX, digCurTime/digTime);
				// While movement is locked the timer still runs but the position is not written;
				// the final snap to targetX still applies.
				if (!lockMove) {
					monster.SetPosition(curPos);
				}
			}
		} else if (stage == 2) {
			if (monster.IsAtEndAnimation()) {
				return Monster.MonsterBehavior.UNKNOWN;
			}
		}

		return Monster.MonsterBehavior.ATTACK;
	}
}
