/*
 * Builds weighted lottery tables from map and battle drop data, draws chest rewards from them, and
 * animates a chest falling into the scene. Init must run before any Lottery call. It fills the
 * hidden, chest and monster tables, choosing one of two monster table layouts by a feature flag
 * and editor preview, and LotteryMonsterChest follows the same choice. Each table is a
 * DropRangeManager that lays weights end to end as integer ranges and picks one by binary search.
 * DropChestAt starts a coroutine that spawns the chest through DropChestItem, drops it under
 * gravity and plays its landing animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class manage the items dropped when defeat a monster.
/// </summary>
public class DropItemManager : MonoBehaviour {

	public const string DROP_RATE = "DropRate";

	[HideInInspector]
	public static DropItemManager Instance = null;
	public Transform sceneRoot;

	
	private PlaySceneNode sceneNode;
	private DropRangeManager hiddenDropRanges;
	private Dictionary<int, DropRangeManager> chestDropRanges;
	private Dictionary<int, DropRangeManager> monsterTableDropRanges;
	private Dictionary<int, DropRangeManager> monsterDropRanges;
	private Dictionary<int, DropRangeManager> monsterChestDropType1;
	private Dictionary<int, DropRangeManager> monsterChestDropType2;

	/// <summary>
	/// Keeps entries whose data is zero and all other entries in two separate lists, each laid end
	/// to end as half-open ranges [min, max) sized by weight. For example, Add(30, A), Add(50, Z)
	/// with Z zero, then Add(20, B) give A [0,30), B [30,50), Z [0,50) and totalValue 100.
	/// </summary>
	public class DropRangeManager {
		private List<DropRange> nonZeroRanges = new List<DropRange>();
		private List<DropRange> zeroRanges = new List<DropRange>();
		private int totalValue;
		private int nonZeroValue;
		private int zeroValue;

		public void Add(int range, DropData data) {
			if (data.IsZero()) {
				var dropRange = new DropRange();
				dropRange.min = zeroValue;
				dropRange.max = zeroValue + range;
				dropRange.data = data;

				zeroValue += range;
				zeroRanges.Add(dropRange);
			} else {
				var dropRange = new DropRange();
				dropRange.min = nonZeroValue;
				dropRange.max = nonZeroValue + range;
				dropRange.data = data;

				nonZeroValue += range;
				nonZeroRanges.Add(dropRange);
			}

			totalValue += range;
		}

		/// <summary>
		/// Draws a non-zero entry with probability nonZeroValue/totalValue, first raised by
		/// fixedPctBias percentage points and then scaled by (1 + percentPctBias/100); otherwise it
		/// draws a zero entry. For example, 50 of 100 gives 0.5, a fixed bias of 10 makes 0.6, and
		/// a percent bias of 50 makes 0.9. With no zero weight the biases are ignored and a
		/// non-zero entry is drawn.
		/// </summary>
		public DropRange RandNonZeroBias(int fixedPctBias, int percentPctBias) {
			if (nonZeroValue == 0) {
				// A default DropRange has null data, which callers read as no drop.
				return new DropRange();
			}

			if (zeroValue == 0) {
				return Rand(nonZeroRanges);
			}

			float nonZeroProb = (float)nonZeroValue/totalValue;
			nonZeroProb += fixedPctBias/100f;
			// A negative fixed bias can push the chance to zero or below, which means no drop.
			if (nonZeroProb <= 0) {
				return new DropRange();
			}

			nonZeroProb *= (1 + percentPctBias/100f);
			if (nonZeroProb <= 0) {
				return new DropRange();
			}

			if (nonZeroProb >= 1) {
				return Rand(nonZeroRanges);
			}

			float random = UnityEngine.Random.value;
			if (random < nonZeroProb) {
				return Rand(nonZeroRanges);
			}
			return Rand(zeroRanges);
		}

		/// <summary>
		/// Draws only among non-zero entries, in proportion to their weights.
		/// </summary>
		public DropRange Rand() {
			return Rand(nonZeroRanges);
		}

		private DropRange Rand(List<DropRange> rangeLst) {
			int count = rangeLst.Count;
			if (count == 0) {
				return new DropRange();
			}

			// Unity's integer Random.Range excludes the upper bound, so val lies in [first.min,
			// last.max). It lands in exactly one range of non-zero width, and zero-weight entries
			// never match.
			int val = UnityEngine.Random.Range(rangeLst[0].min, rangeLst[count - 1].max);
			int left = 0;
			int right = count - 1;
			while (left <= right) {
				int mid = (left + right)/2;
				var item = rangeLst[mid];
				// Ranges are sorted because Add appends them in increasing order. A negative
				// result means val is below this range, so the search moves left; a positive
				// result moves it right.
				int result = item.Compare(val);
				if (result == 0) {
					return item;
				} else if (result < 0) {
					right = mid - 1;
				} else {
					left = mid + 1;
				}
			}

			return new DropRange();
		}
	}

	public struct DropRange {
		public int min;
		public int max;
		public DropData data;

		/// <summary>
		/// Returns -1 below min, 1 at or above max, and 0 inside [min, max).
		/// </summary>
		public int Compare(int val) {
			if (val < min) {
				return -1;
			} else if (val >= max) {
				return 1;
			}
			return 0;
		}
	}

	// Use this for initialization
	void Start () {
		// Instance is set only here, so it stays null until this component's Start has run.
		Instance = this;
	}

	/// <summary>
	/// Looks for a direct child of sceneRoot named exactly Key.
	/// </summary>
	private bool CheckKeyExist() {
		bool exists = false;
		for(int i = sceneRoot.childCount - 1; i >= 0; i--) {
			if(sceneRoot.GetChild(i).name == "Key") {
				exists = true;
				break;
			}
		}
		
		return exists;
	}

	private void CorrectTriggerPosition(TriggerObject triggerObj) {
		Vector3 position = triggerObj.transform.position;
		// Lowers the object by the bottom of its bound (center.y minus extents.y). For example,
		// center 1 with extents 0.5 lowers it by 0.5, and a negative bottom raises it.
		float dis = triggerObj.bound.center.y - triggerObj.bound.extents.y;
		position.y -= dis;
		triggerObj.transform.position = position;
	}

	/// <summary>
	/// Checks one custom property value; an empty value passes for every key. errorMsg keeps the
	/// message of the first failing check, because later checks run only while success is still
	/// true.
	/// </summary>
	public bool ValidateProperties(CustomProperties comp, string key, string val, out string errorMsg) {
		errorMsg = null;
		bool success = true;
		int outInt;

		switch (key) {
		case DROP_RATE: {
			if (!string.IsNullOrEmpty(val)) {
				success = ValidateUtil.ValidInt(val, out outInt, out errorMsg, 0, 100, false);
			}
		}
			break;
		case "Key": {
			if (!string.IsNullOrEmpty(val)) {
				// A Key value is refused when the scene root already has a child named Key, so a
				// second key cannot be added.
				if (CheckKeyExist()) {
					success = false;
					errorMsg = "The key already added.";
				}

				if (success) {
					// A key also needs the same component's DropRate property to be exactly 100,
					// and the key value itself must be 100.
					string strDropRate = comp.GetProperty(DROP_RATE);
					success = ValidateUtil.ValidInt(strDropRate, out outInt, out errorMsg, 100, 100, true, "DropRate must be 100");
				}

				if (success) {
					success = ValidateUtil.ValidInt(val, out outInt, out errorMsg, 100, 100, false);
				}
			}
		}
			break;
		default: {
			if (!string.IsNullOrEmpty(val)) {
				success = ValidateUtil.ValidInt(val, out outInt, out errorMsg, 0, 100, false);
			}
		}
			break;
		}

		return success;
	}

	/// <summary>
	/// A table whose source data is null or empty is not assigned here; a null table makes the
	/// matching Lottery method return null.
	/// </summary>
	public void Init(PlaySceneNode playSceneNode, BattleData battleData, List<BattleData.MonsterDropModel> dropMaster) {
		sceneNode = playSceneNode;
		MapData data = battleData.GetCurrentMapData();

		if (data.hiddenItemDropData != null && data.hiddenItemDropData.Length > 0) {
			hiddenDropRanges = CreateDropManager(data.hiddenItemDropData);
		}
		
		if (data.chestDropData != null && data.chestDropData.Length > 0) {
			chestDropRanges = CreateDropManagerDict(data.chestDropData);
		}

		// With the custom monster drop feature outside editor preview, monster tables come from
		// dropMaster, split by MonsterTableDropId 1 and 2. Otherwise they come from the map's
		// two-stage monster tables.
		if (GameSetting.FTR_CUSTOM_MONSTER_DROP && !PlaySceneNode.isEditorPreview) {
			monsterChestDropType1 = CreateDropManagerDict(1, dropMaster);
			monsterChestDropType2 = CreateDropManagerDict(2, dropMaster);
		} else {
			if (data.monsterTableDropData != null && data.monsterTableDropData.Length > 0) {
				monsterTableDropRanges = CreateDropManagerDict(data.monsterTableDropData);
			}
			if (data.monsterDropData != null && data.monsterDropData.Length > 0) {
				monsterDropRanges = CreateDropManagerDict(data.monsterDropData);
			}
		}
	}

	/// <summary>
	/// Groups entries by GetCategory into one manager per category, keeping input order within each
	/// so the ranges stay sorted; each entry's Rate is its weight.
	/// </summary>
	private Dictionary<int, DropRangeManager> CreateDropManagerDict(DropData[] dropData) {
		var dict = new Dictionary<int, DropRangeManager>();

		foreach (var data in dropData) {
			DropRangeManager manager = null;
			int category = data.GetCategory();

			dict.TryGetValue(category, out manager);
			if (manager == null) {
				manager = new DropRangeManager();
				dict.Add(category, manager);
			}

			manager.Add(data.Rate, data);
		}

		return dict;
	}

	private DropRangeManager CreateDropManager(DropData[] dropData) {
		var manager = new DropRangeManager();

		for(int i = 0; i < dropData.Length; i++) {
			manager.Add(dropData[i].Rate, dropData[i]);
		}

		return manager;
	}

	/// <summary>
	/// Keeps only models whose MonsterTableDropId equals defeatTimeType and keys them by
	/// MonsterIndex; a null list gives an empty dictionary.
	/// </summary>
	private Dictionary<int, DropRangeManager> CreateDropManagerDict(int defeatTimeType, List<BattleData.MonsterDropModel> monsterDropModels) {
		var dict = new Dictionary<int, DropRangeManager>();

		if (monsterDropModels != null) {
			foreach (var data in monsterDropModels) {
				if (data.MonsterTableDropId == defeatTimeType) {
					DropRangeManager manager = null;
					int category = data.MonsterIndex;

					dict.TryGetValue(category, out manager);
					if (manager == null) {
						manager = new DropRangeManager();
						dict.Add(category, manager);
					}

					manager.Add(data.Rate, data);
				}
			}
		}
		

		return dict;
	}

	public HiddenItemDropData LotteryHiddenItem() {
		if(hiddenDropRanges != null) {
			// Rand skips zero entries, so a table holding only zero entries yields null here.
			return (HiddenItemDropData)hiddenDropRanges.Rand().data;
		}

		return null;
	}

	public ChestDropData LotteryChestItem(int chestId) {

		if(chestDropRanges != null && chestDropRanges.ContainsKey(chestId)) {
			// Zero entries are never picked; a table of zero weight picks nothing. Chest is written onto
			// the stored entry object itself.
			var data = (ChestDropData)chestDropRanges[chestId].Rand().data;
			if (data != null) {
				data.Chest = Database.Instance.GetChestItem(chestId);
			}
			return data;
		}

		return null;
	}

	public void DropChestAt(Vector3 position, float targetY, MonsterDropData dropdata) {
		if (dropdata != null) {
			DropChestAt(position, targetY, dropdata.ChestId, false);	
		}
	}

	/// <summary>
	/// A chestId of 0 means no chest, and nothing is spawned.
	/// </summary>
	public void DropChestAt(Vector3 position, float targetY, int chestId, bool isHidden) {
		if (chestId == 0)
			return;
		StartCoroutine(_DropChestAt(position, targetY, chestId, isHidden));
	}

	public MonsterDropData LotteryMonsterChest(int monsterId, int defeatTime, int dropRateIncreasePct = 0) {
		MonsterDropData dropdata = null;
		if (GameSetting.FTR_CUSTOM_MONSTER_DROP && !PlaySceneNode.isEditorPreview) {
			// Custom tables are keyed by MonsterIndex and looked up with the id shifted up by one.
			// Key -1 is the fallback for monsters without their own table.
			monsterId = monsterId + 1;
			Dictionary<int, DropRangeManager> defeatMonsterDropRanges = null;
			// Only defeatTime 1 and 2 have custom tables; any other value draws nothing.
			if (defeatTime == 1) {
				defeatMonsterDropRanges = monsterChestDropType1;
			} else if (defeatTime == 2) {
				defeatMonsterDropRanges = monsterChestDropType2;
			}

			if (defeatMonsterDropRanges != null) {
				DropRangeManager manager = null;
				if (defeatMonsterDropRanges.ContainsKey(monsterId)) {
					manager = defeatMonsterDropRanges[monsterId];
				} else if (defeatMonsterDropRanges.ContainsKey(-1)) {
					manager = defeatMonsterDropRanges[-1];
				}

				if (manager != null) {
					UserData user = UserData.Instance;
					// The user's fixed bonus plus dropRateIncreasePct is the percentage-point
					// bias, and the user's percent-of-percent bonus is the multiplier.
					var range = manager.RandNonZeroBias(user.ChestProbabilityPctBonus + dropRateIncreasePct, user.ChestProbabilityPctPctBonus);
					BattleData.MonsterDropModel data = range.data as BattleData.MonsterDropModel;
					if (data != null) {
						// Copies the chosen model into a new MonsterDropData rather than returning
						// the table's entry.
						dropdata = new MonsterDropData {
							ChestId = data.ChestId,
							MonsterTableDropId = data.MonsterTableDropId,
							Rate = data.Rate
						};
					}
				}
			}
		} else {
			if (monsterTableDropRanges != null && monsterDropRanges != null) {
				if(monsterTableDropRanges.ContainsKey(defeatTime)) {
					// Two-stage draw. defeatTime picks a table entry among its non-zero entries,
					// and that entry's MonsterTableDropId selects the monster drop table for the
					// biased draw.
					var dropRange = monsterTableDropRanges[defeatTime].Rand();
					MonsterTableDropData dropData = (MonsterTableDropData)dropRange.data;
					
					if(dropData != null && monsterDropRanges.ContainsKey(dropData.MonsterTableDropId)) {
						UserData user = UserData.Instance;
						dropdata = (MonsterDropData)monsterDropRanges[dropData.MonsterTableDropId].RandNonZeroBias(user.ChestProbabilityPctBonus + dropRateIncreasePct, user.ChestProbabilityPctPctBonus).data;
					}
				}
			}
		}

		// A result with ChestId 0 counts as no drop, so callers get null instead.
		if (dropdata != null && dropdata.ChestId == 0) {
			dropdata = null;
		}

		return dropdata;
	}

	// drop 1 item for each treasure chest
	private IEnumerator _DropChestAt(Vector3 position, float targetY, int chestId, bool isHidden) {
		CellMap map = CellMap.GetInstance();
		TreasureTriggerObject triggerObject = null;
		// A glitter effect, turned to face the game camera, marks the drop point.
		GameObject glitterPrefab = ExtraResourcesLoader.Load("Prefabs/Effects/UI/edge_particle_glitter_effect") as GameObject;
		GameObject glitterObj = Instantiate(glitterPrefab) as GameObject; 
		glitterObj.transform.parent = PlaySceneNode.BattleManager.sceneRoot;
		glitterObj.transform.rotation = map.playerLogic.camera.transform.rotation;
		CameraBillboard camBillBoard = glitterObj.AddComponent<CameraBillboard>();
		camBillBoard.camera = CellMap.GetInstance().GameCamera.gameObject;

		PlaySceneNode.BattleManager.RemovePendingTreasure(chestId);
		// The chest is created, hidden, and has Collect called before it appears and falls.
		triggerObject = DropChestItem(position, chestId);
		triggerObject.gameObject.SetActive(false);
		triggerObject.transform.rotation = map.playerLogic.camera.transform.rotation;
		CorrectTriggerPosition(triggerObject);
		triggerObject.isHidden = isHidden;
		triggerObject.Collect();

		glitterObj.GetComponent<TransformBillboard>().transformBillBoard = triggerObject.transform;

		float depth;
		Vector2 v2 = map.GetPosition2D(position, out depth);
		// The glitter goes at the same 2D map position with its depth reduced by one.
		depth -= 1;
		Vector3 glitterPos = map.GetPosition3D(v2, (int)depth);
		glitterObj.transform.position = glitterPos;
		float startTime = 0.0f;
		// Waits 0.3 s with the chest hidden before it appears.
		float delayTime = 0.3f;
		while(startTime < delayTime) {
			startTime += Time.deltaTime;
			yield return null;
		}

		triggerObject.gameObject.SetActive(true);

		AABB triggerBox = triggerObject.box;
		float vy = 0.0f;
		float endy = targetY;

		// Free-fall time from rest over the drop height, sqrt(2h/|g|); for example, h 5 and g -10
		// give 1 s. The loop below integrates the same gravity frame by frame.
		float time = Mathf.Sqrt(Mathf.Abs((position.y - targetY) * 2 / World.gravity.y));
		triggerObject.chestAnimator.PlayDroppingAnimation(time);

		bool onGround = false;
		while(!onGround) {
			startTime += Time.deltaTime;
			// startTime still includes the 0.3 s delay, so the glitter is removed about one second
			// after the coroutine began.
			if(startTime > 1) {
				Destroy(glitterObj);
			}
			
			vy += World.gravity.y * Time.deltaTime;
			float y = triggerObject.transform.position.y;
			y += Time.deltaTime * vy;
			// The fall stops at targetY and snaps to it. If targetY is at or above the start, the
			// chest lands on the first frame.
			if(y <= endy) {
				y = endy;
				onGround = true;
			}
			Vector3 pos = triggerObject.transform.position;
			pos.y = y;
			triggerObject.transform.position = pos;

			if(onGround) {
				triggerObject.transform.position = pos;
				triggerObject.InitPosition();
				triggerObject.chestAnimator.PlayLandingAnimation();
			}

			yield return null;
		}

		startTime = 0.0f;
		delayTime = 3f;
		// After landing, waits 3 s and then removes the glitter if it still exists.
		while(startTime < delayTime) {
			startTime += Time.deltaTime;
			yield return null;
		}

		if(glitterObj != null) {
			Destroy(glitterObj);
		}
	}

	public TreasureTriggerObject DropChestItem(Vector3 position, int chestId) {
        TreasureTriggerObject chest = null;

        ChestData data = Database.Instance.GetChestItem(chestId);
        string resPath = data.Resource;

        GameObject obj = PrefabPool.GetInstance().CreateObject(resPath, true);
        Vector3 scale = obj.transform.localScale;
        obj.transform.parent = PlaySceneNode.BattleManager.sceneRoot;
        // Setting parent keeps the world scale by changing localScale, so the prefab's local scale
        // is put back.
        obj.transform.localScale = scale;
        obj.transform.rotation = CellMap.GetInstance().playerLogic.camera.transform.rotation;
        obj.transform.position = position;
        chest = obj.GetComponent<TreasureTriggerObject>();
        chest.TreasureId = chestId;
        chest.map = CellMap.GetInstance();
        chest.Init();
        chest.UpdateBox();

        return chest;
    }

	/// <summary>
	/// Counts direct children of sceneRoot whose name equals name exactly.
	/// </summary>
	public int CountObject(string name) {
		int count = 0;
		for(int i = sceneRoot.childCount - 1; i >= 0; i--) {
			if(sceneRoot.GetChild(i).name == name) {
				count++;
			}
		}
		
		return count;
	}
}
