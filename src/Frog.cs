/*
 * Runs a frog summon whose tongue catches a monster, swallows it and then slams it back onto the
 * ground. Start registers the frog with CellMap, and the map then drives update() every frame.
 * update() steps through a state machine: FALL and BEGIN wait for their clips to finish, EXPAND
 * tests the tongue box against monsters and tiles on each frame, RETRACT drags or swallows the
 * caught monster, and END_SUCCESS spits and slams it. Outside calls to Kill, Swallow, Spit and Hit
 * set flags or act on this shared state. targetMonster is held across these steps until the
 * monster is released or slammed.
 */
using UnityEngine;


public class Frog : MonoBehaviour, IAABBTreeQueryCallback, ICellMapUpdatable {
	enum State {
		FALL,
		BEGIN,
		EXPAND,
		RETRACT,
		END_SUCCESS,
		END_FAILED
	};
	/// <summary>
	/// Current step of the tongue sequence; update() reads it, while the Update methods and
	/// EndRetract move it forward.
	/// </summary>
	private State state;

	private CellMap map;
	protected Animator animator;
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;
	public int facing;
	public bool needKill;
	public bool needSwallow;
	public bool needSpit;
	public bool visibleMonster;
	/// <summary>
	/// Set from the spit until the monster lands; while it is set, a Kill only hides the frog so
	/// that the slam can finish.
	/// </summary>
	private bool isSlammingMonster;
	/// <summary>
	/// Map y of the collide node at the moment of the catch; the held monster keeps this height
	/// while it is dragged or swallowed.
	/// </summary>
	private float startNodeY;

    public Transform collideNode;
    public Vector2 center;
    public Vector2 size;
    public Vector2 startCenter;
    public Vector2 startSize;
	/// <summary>
	/// Oriented tongue box in map space, made of a center, half sizes, and the unit axes boxI and
	/// boxJ along those half sizes. UpdateBegin or UpdateExpand fills it before each monster query,
	/// and AABBTreeCollide reads it.
	/// </summary>
	private Vector2 boxCenter;
	private Vector2 boxExtents;
	private Vector2 boxI;
	private Vector2 boxJ;
	/// <summary>
	/// Rounded map depth of the frog, plus the cut and front depths that CellMap gives for its
	/// cell; a monster is caught only if its minCut equals cutDepth.
	/// </summary>
	private int depth;
	private int cutDepth;
	private int frontDepth;
	public int numExtendFrame;
	public int numRetractFrame;

	/// <summary>
	/// Monster held by the tongue; null when nothing is caught, and again after a release or a
	/// slam.
	/// </summary>
	private Monster targetMonster;
	/// <summary>
	/// Monster position minus the collide node position at the catch, so that dragging keeps the
	/// monster where it was grabbed.
	/// </summary>
	private Vector2 targetOffset;
    public Vector2 slamVector;
	private Vector2 slamPosition;

	public string appearEffectName;
	public string disappearEffectName;
	public string slamEffectName;

	private bool isLockingRotate;

	private Transform damageTextNode;

	// Use this for initialization
	void Start () {
		map = CellMap.GetInstance();
		gameObject.GetComponent<CameraBillboard>().camera = map.GameCamera.gameObject;

		damageTextNode = GameObjectUtils.FindChildByName(transform, "head_01", true);

		map.AddUpdatable(this);
		animator = gameObject.GetComponent<Animator>();
		needKill = false;
		needSwallow = false;
		visibleMonster = true;
		needSpit = false;
		isSlammingMonster = false;

		targetMonster = null;

		// Player rotation stays locked while the frog exists; UnlockRotate or OnDestroy releases
		// it, and the isLockingRotate guard makes sure this happens only once.
		player.LockRotate();
		isLockingRotate = true;

		state = State.FALL;
	}

	public void UnlockRotate() {
		if (isLockingRotate) {
			isLockingRotate = false;
			player.UnlockRotate();
		}
	}

	void OnDestroy() {
		if (isLockingRotate) {
			isLockingRotate = false;
			player.UnlockRotate();
		}

		// Restores a held monster that was disabled or hidden, so destroying the frog in the
		// middle of a catch does not leave the monster stuck.
		EnableMonster();
	}

	public void Pause () {
		animator.speed = 0;
	}

	public void Resume () {
		animator.speed = 1;
	}

	public void ShowStartSmoke () {
		Transform node = GameObjectUtils.FindChildByName(transform, "center", true);
		Vector3 position = node.position;
		position += map.GetCamDir() * 1;

		EffectPool.GetInstance().CreateEffect(appearEffectName, position, Quaternion.identity, Vector3.one, true);
	}

	public void ShowEndSmoke () {
		Vector3 position = transform.position;
		position += map.GetCamDir() * 1;

		EffectPool.GetInstance().CreateEffect(disappearEffectName, position, Quaternion.identity, Vector3.one, true);
	}

	public void Kill () {
		needKill = true;
	}
	public void Swallow () {
		needSwallow = true;
	}
	public void Spit () {
		needSpit = true;
	}

	public void Hit () {
		if (targetMonster != null) {
			// Points the monster's damage text at the frog's head node for this one hit, then sets
			// it back to null.
			targetMonster.SetDamageTextNode(damageTextNode);
			player.HitMonsterWithDir(activeSkill, weaponData, targetMonster, new Vector2(facing, 0));
			targetMonster.SetDamageTextNode(null);
		}
	}

	void UpdateBegin () {
		// Waits for the Run1 clip to finish before it measures the tongue's starting box.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
            float temp;
			Vector2 position = map.GetPosition2D(transform.position, out temp);
			depth = Mathf.RoundToInt(temp);
			// Adding 0.5 and then flooring rounds to the nearest cell, and the small epsilon
			// pushes exact halves upward: x = 3.49 gives floor(3.99001) = 3, while x = 3.5 gives
			// 4.
			int cellX = Mathf.FloorToInt(position.x + 0.5f + 1e-05f);
			int cellY = Mathf.FloorToInt(position.y + 0.5f + 1e-05f);
			map.GetDepthRangeFromDepth(cellX, cellX, cellY, cellY, depth, out cutDepth, out frontDepth);

			Transform node = transform.GetChild(0);

			// Projects the node's local start box into the map. Each axis is the world vector from
			// the center to an edge midpoint; its length gives the half size, and its direction,
			// mapped to 2D, gives the box axis.
			Vector3 center3D = node.TransformPoint(startCenter);
			Vector3 boxI3D = node.TransformPoint(startCenter + Vector2.right * startSize.x * 0.5f) - center3D;
			Vector3 boxJ3D = node.TransformPoint(startCenter + Vector2.up * startSize.y * 0.5f) - center3D;
			boxCenter = map.GetPosition2D(center3D);
			float extentsX = boxI3D.magnitude;
			float extentsY = boxJ3D.magnitude;
			boxExtents = new Vector2(extentsX, extentsY);
			boxI = map.GetDirection2D(boxI3D / extentsX);
			boxJ = map.GetDirection2D(boxJ3D / extentsY);

			// Coarse query region taken as the center plus and minus the half sizes;
			// AABBTreeCollide then performs the exact oriented-box test.
			Vector2 minPosition = boxCenter - boxExtents;
			Vector2 maxPosition = boxCenter + boxExtents;
			if (minPosition.x > maxPosition.x) {
				float tempX = minPosition.x;
				minPosition.x = maxPosition.x;
				maxPosition.x = tempX;
			}
			if (minPosition.y > maxPosition.y) {
				float tempY = minPosition.y;
				minPosition.y = maxPosition.y;
				maxPosition.y = tempY;
			}

			// Calls AABBTreeCollide on this frog for each candidate monster, which keeps the first
			// one that qualifies in targetMonster.
			map.QueryMonster(minPosition, maxPosition, this);

			// A monster already inside the start box is caught without extending the tongue. Run3
			// starts at numExtendFrame / numRetractFrame (8 and 16 frames give 0.5), and Swallow
			// is flagged at once. A dead catch is dropped, but the retract clip still plays.
			if (targetMonster != null) {
				if (targetMonster.IsDead()) {
					targetMonster = null;
				} else {
					StartRetract();
				}
				float retractStartFrame = (float)numExtendFrame / numRetractFrame;
				animator.Play("Run3", 0, retractStartFrame);
				state = State.RETRACT;
				Swallow();
			} else {
				animator.Play("Run2");
				state = State.EXPAND;
			}
		}
	}

	void UpdateExpand () {
		float temp;
		Vector2 position = map.GetPosition2D(transform.position, out temp);
		depth = Mathf.RoundToInt(temp);
		int cellX = Mathf.FloorToInt(position.x + 0.5f + 1e-05f);
		int cellY = Mathf.FloorToInt(position.y + 0.5f + 1e-05f);
		map.GetDepthRangeFromDepth(cellX, cellX, cellY, cellY, depth, out cutDepth, out frontDepth);

		Vector3 center3D = collideNode.TransformPoint(center);
		Vector3 boxI3D = collideNode.TransformPoint(center + Vector2.right * size.x * 0.5f) - center3D;
		Vector3 boxJ3D = collideNode.TransformPoint(center + Vector2.up * size.y * 0.5f) - center3D;
		boxCenter = map.GetPosition2D(center3D);
		float extentsX = boxI3D.magnitude;
		float extentsY = boxJ3D.magnitude;
		boxExtents = new Vector2(extentsX, extentsY);
		boxI = map.GetDirection2D(boxI3D / extentsX);
		boxJ = map.GetDirection2D(boxJ3D / extentsY);

		Vector2 minPosition = boxCenter - boxExtents;
		Vector2 maxPosition = boxCenter + boxExtents;
		if (minPosition.x > maxPosition.x) {
			float tempX = minPosition.x;
			minPosition.x = maxPosition.x;
			maxPosition.x = tempX;
		}
		if (minPosition.y > maxPosition.y) {
			float tempY = minPosition.y;
			minPosition.y = maxPosition.y;
			maxPosition.y = tempY;
		}

		map.QueryMonster(minPosition, maxPosition, this);

		bool contactTile = false;
		// Tiles are tested only when no monster was found, and touching a tile stops the tongue
		// just as a finished clip does. The bounds become cell indices through the same +0.5
		// rounding used for the frog's own cell.
		if (targetMonster == null) {
			int yMinBase = Mathf.FloorToInt(minPosition.y + 0.5f + 1e-05f);
			int yMaxBase = Mathf.FloorToInt(maxPosition.y + 0.5f - 1e-05f);
			int xMinBase = Mathf.FloorToInt(minPosition.x + 0.5f - 1e-05f);
			int xMaxBase = Mathf.FloorToInt(maxPosition.x + 0.5f + 1e-05f);

			contactTile = map.ContactCells(boxCenter, boxExtents, boxI, boxJ, depth, xMinBase, yMinBase, xMaxBase, yMaxBase);
		}

		float normalizeTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		if (normalizeTime >= 1 || contactTile || targetMonster != null) {
			// When the extend clip played to its end, the retract starts from the beginning of
			// Run3.
			if (normalizeTime >= 1) {
				normalizeTime = 0;
			} else {
				// Maps the unplayed part of the extend clip onto the retract clip, so the tongue
				// retracts from its current length; e.g. stopping at 0.25 with 8 extend and 16
				// retract frames starts at (1-0.25)*8/16 = 0.375.
				normalizeTime = (1 - normalizeTime) * numExtendFrame / numRetractFrame;
			}

			if (targetMonster != null) {
				if (targetMonster.IsDead()) {
					targetMonster = null;
				} else {
					StartRetract();
				}
			}

			animator.Play("Run3", 0, normalizeTime);
			state = State.RETRACT;
		}
	}

	/// <summary>
	/// Takes hold of targetMonster by disabling it and storing the catch height and offset that
	/// UpdateRetract uses to carry it.
	/// </summary>
	void StartRetract () {
		if (targetMonster == null) {
			return;
		}

		float temp;
		Vector2 currentPos = map.GetPosition2D(collideNode.transform.position, out temp);
		targetMonster.SetDisabled(true);
		startNodeY = currentPos.y;
		targetOffset = targetMonster.GetPosition() - currentPos;
	}

	/// <summary>
	/// Chooses the ending clip according to whether a monster is still held once the retract is
	/// done.
	/// </summary>
	void EndRetract () {
		if (targetMonster == null) {
			animator.Play("End2");
			state = State.END_FAILED;
		} else {
			animator.Play("End1");
			state = State.END_SUCCESS;
		}
	}

	void EnableMonster() {
		if (targetMonster != null) {
			targetMonster.SetDisabled(false);
			targetMonster.gameObject.SetActive(true);
		}
	}

	void UpdateRetract () {
		float normalizeTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		// When the retract clip ends, this switches to an END state; nothing is moved on that
		// frame.
		if (normalizeTime >= 1) {
			normalizeTime = 1;
			EndRetract();
			return;
		}

		// There is nothing to carry when no monster is held or when the held one has already been
		// swallowed and hidden.
		if (targetMonster == null || !visibleMonster) {
			return;
		}

		// Before the swallow, the monster follows the collide node's x at the catch height. If its
		// movement clamps that x, the monster has reached the edge of its move range, so it is
		// re-enabled and let go.
		if (!needSwallow) {
			float temp;
			Vector2 currentPos = map.GetPosition2D(collideNode.transform.position, out temp);
			currentPos.y = startNodeY;
			currentPos += targetOffset;

			bool inRange = targetMonster.GetMonsterMovement().ClampInMoveXRange(ref currentPos.x);
			targetMonster.SetPosition(currentPos);

			if (!inRange) {
				EnableMonster();
				targetMonster = null;
			}
		} else {
			float temp;
			Vector2 currentPos = map.GetPosition2D(transform.position, out temp);
			currentPos.y = startNodeY;
			// At the swallow, the x offset is dropped so the monster sits at the frog's own x. The
			// monster is then hidden, and visibleMonster stops any further carrying.
			targetOffset.x = 0;
			currentPos += targetOffset;

			targetMonster.GetMonsterMovement().ClampInMoveXRange(ref currentPos.x);
			targetMonster.SetPosition(currentPos);

			targetMonster.gameObject.SetActive(false);
			visibleMonster = false;
		}
	}

	public void UpdateSpit () {
		// Needs a held monster; update() calls this only in END_SUCCESS.
		if (targetMonster == null) {
			return;
		}

		// The spit puts the monster back at the collide node, lowered by half its height, kept no
		// lower than yBase - 0.5 and clamped into its x range, and then makes it visible.
		if (needSpit) {
			needSpit = false;

			float tempY;
			slamPosition = map.GetPosition2D(collideNode.transform.position, out tempY);
			slamPosition.y -= targetMonster.GetMovement().GetHeight() / 2.0f;

			int yBase = targetMonster.GetMonsterMovement().yBase;
			if (slamPosition.y <= yBase - 0.5f) {
				slamPosition.y = yBase - 0.5f;
			}

			targetMonster.GetMonsterMovement().ClampInMoveXRange(ref slamPosition.x);
			targetMonster.gameObject.SetActive(true);
			targetMonster.SetPosition(slamPosition);

			// slamVector is a public field and is changed in place: its x takes on the frog's
			// facing and is negated again when the map is flipped.
			slamVector.x *= facing;
			if (map.IsFlippedX() == true) {
				slamVector.x *= -1;
			}

			isSlammingMonster = true;
		} else if (isSlammingMonster) {
            // On each frame the monster moves by slamVector per second until its y reaches yBase -
            // 0.5, which counts as the ground.
            slamPosition += slamVector * Time.deltaTime;
			MonsterMovement movement = targetMonster.GetMonsterMovement();
			movement.ClampInMoveXRange(ref slamPosition.x);

			int yBase = targetMonster.GetMonsterMovement().yBase;
			if (slamPosition.y <= yBase - 0.5f) {
				slamPosition.y = yBase - 0.5f;
				targetMonster.SetPosition(slamPosition);
				Vector3 targetPosition = targetMonster.transform.position;
				// The effect is placed away from the monster's transform along the camera
				// direction, by an amount of displayDepthDiff - 0.5.
				targetPosition -= map.GetCamDir() * (movement.displayDepthDiff - 0.5f);
				EffectPool.GetInstance().CreateEffect(slamEffectName, targetPosition, Quaternion.identity, Vector3.one, true);

				isSlammingMonster = false;
				// Landing ends the catch: the monster is re-enabled and hit, knocked down if it
				// survives, and then released. Clearing isSlammingMonster here also lets a pending
				// Kill destroy the frog on the next update.
				EnableMonster();
				player.HitMonsterWithDir(activeSkill, weaponData, targetMonster, new Vector2(facing, 0));
				if (!targetMonster.IsDead()) {
					targetMonster.SetBehavior(Monster.MonsterBehavior.DOWN);
				}
				targetMonster = null;
			} else {
				targetMonster.SetPosition(slamPosition);
			}
		}
	}

	/// <summary>
	/// Callback from QueryMonster that keeps only the first match: a monster that can be disabled,
	/// sits at the frog's cut depth, and has a box that intersects the oriented tongue box.
	/// </summary>
	public void AABBTreeCollide (AABBNode node) {
		if (targetMonster != null) {
			return;
		}
		MonsterMovement movement = (MonsterMovement)node.data;
		if (movement.logicObject.CanBeDisabled() == true && movement.minCut == cutDepth &&
			movement.GetAABB().Intersect(boxCenter, boxExtents, boxI, boxJ)) {
			targetMonster = movement.logicObject;
		}
	}

	public bool update () {
		// A Kill during a slam only deactivates the object and keeps the updates running; the frog
		// is destroyed once isSlammingMonster clears. This method returns false after Destroy and
		// true in every other case.
		if (needKill && !isSlammingMonster) {
			Destroy(gameObject);
			return false;
		} else if (needKill && isSlammingMonster) {
			gameObject.SetActive(false);
		}

		switch (state) {
		case State.FALL:
			// FALL waits for its clip to finish, then starts Run1 and moves to BEGIN.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				animator.Play("Run1");
				state = State.BEGIN;
			}
			break;

		case State.BEGIN:
			UpdateBegin();
			break;

		case State.EXPAND:
			UpdateExpand();
			break;

		case State.RETRACT:
			UpdateRetract();
			break;

		case State.END_SUCCESS:
			UpdateSpit();
			break;

		// END_FAILED has no work to do here; the frog only ends through Kill.
		default:
			break;
		}

		return true;
	}
}
