using System.Collections.Generic;
using UnityEngine;

/// <summary>Something on the battle map that the player meets: its bound, around its object's position.</summary>
public class TriggerObject : MonoBehaviour
{
	public Bounds bound;
}

/// <summary>
/// A treasure chest on the map: its chest id, its box on the map (UpdateBox), and its ChestAnimator
/// (a child). Collect() hands the chest's content to the battle's treasures.
/// </summary>
public class TreasureTriggerObject : TriggerObject
{
	public int TreasureId;
	public CellMap map;
	public bool isHidden;
	public ChestAnimator chestAnimator;
	public AABB box;
	public bool isCollected;
	public Vector3 landedPosition;

	public void Init()
	{
		isCollected = false;
		isHidden = false;
		chestAnimator = GetComponentInChildren<ChestAnimator>();
		chestAnimator.parent = this;
	}

	/// <summary>The box of the bound at the object's position on the map, on the layer of its depth.</summary>
	public void UpdateBox()
	{
		float depth;
		Vector2 center = map.GetPosition2D(transform.position + bound.center, out depth);
		Vector2 extents = new Vector2(bound.extents.x, bound.extents.y);
		box = new AABB { min = center - extents, max = center + extents, layer = Mathf.RoundToInt(depth) };
	}

	/// <summary>The chest has landed: its position and box are where it stands now.</summary>
	public void InitPosition()
	{
		landedPosition = transform.position;
		UpdateBox();
	}

	public void Collect()
	{
		if (isCollected) {
			return;
		}
		isCollected = true;
		ChestDropData content = DropItemManager.Instance.LotteryChestItem(TreasureId);
		if (content != null) {
			PlaySceneNode.BattleManager.treasures.Add(content);
		}
	}
}

/// <summary>A pickup lying on the map (an item or a gear).</summary>
public class CollectableTriggerObject : TriggerObject
{
}

/// <summary>The map editor's key-value properties of an object.</summary>
public class CustomProperties : MonoBehaviour
{
	public List<SerializablePairStringString> properties = new List<SerializablePairStringString>();

	public string GetProperty(string key)
	{
		foreach (SerializablePairStringString pair in properties) {
			if (pair.key == key) {
				return pair.value;
			}
		}
		return null;
	}
}
