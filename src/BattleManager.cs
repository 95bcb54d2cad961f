using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Spawns the battle's characters under sceneRoot: the player (the current avatar with its MAINSLOT
/// deck) at the level's player cell, and the level's monsters (Monsters/&lt;ResourceId&gt;) at theirs.
/// </summary>
public class BattleManager : MonoBehaviour
{
	public Transform sceneRoot;
	public Player player;
	public List<Monster> monsters = new List<Monster>();
	public DropItemManager dropItemManager;
	/// <summary>The contents of the chests collected in this battle.</summary>
	public List<ChestDropData> treasures = new List<ChestDropData>();
	/// <summary>Chests rolled and not dropped yet.</summary>
	public List<int> pendingTreasures = new List<int>();

	private MapData m_mapData;
	private float m_startTime;

	public void StartBattle(BattleData battle)
	{
		CellMap map = CellMap.GetInstance();
		MapData mapData = m_mapData = battle.GetCurrentMapData();
		m_startTime = Time.time;
		using (Stream stream = mapData.GetStream()) {
			map.Load(stream);
		}
		UserAvatar avatar = UserData.Instance.CurrentAvatar;
		player = Spawn<Player>(ExtraResourcesLoader.Load("Battle/Player"), map.level.player);
		player.Init(avatar, avatar.m_arrayDeck[(int)BackpackItem.EquipSlotType.MAINSLOT]);
		map.player = (PlayerMovement)player.movement;
		map.playerLogic = player;
		player.camera = map.GameCamera;
		foreach (CellMap.LevelMonster entry in map.level.monsters) {
			MonsterModel model = new MonsterModel { MonsterId = entry.MonsterId, Level = entry.Level };
			// Set up at the origin, where the prefab's world and local transforms agree, then placed.
			Monster monster = Spawn<Monster>(ExtraResourcesLoader.Load("Monsters/" + model.Data.ResourceId), null);
			monster.Init(model);
			monster.InitExtraVariables(entry.Extra);
			map.AddCharacter(monster, entry.cell);
			monsters.Add(monster);
		}
		dropItemManager = GetComponent<DropItemManager>();
		dropItemManager.Init(GetComponent<PlaySceneNode>(), battle, null);
	}

	/// <summary>A monster died: the chest it drops (defeated within the map's Time: table 1, else 2) falls to its feet.</summary>
	public void OnMonsterDead(Monster monster)
	{
		int defeatTime = Time.time - m_startTime <= m_mapData.Time ? 1 : 2;
		MonsterDropData drop = dropItemManager.LotteryMonsterChest(monsters.IndexOf(monster), defeatTime);
		if (drop != null) {
			pendingTreasures.Add(drop.ChestId);
		}
		Vector2 center = monster.movement.GetPosition() + new Vector2(0, monster.movement.GetHeight() / 2);
		dropItemManager.DropChestAt(new Vector3(center.x, center.y, monster.transform.position.z), monster.movement.GetPosition().y, drop);
	}

	public void RemovePendingTreasure(int chestId)
	{
		pendingTreasures.Remove(chestId);
	}

	/// <summary>A summon (Summons/&lt;prefabName&gt;) at pos on the map, with its clips' hit windows and speed, set up.</summary>
	public SummonMonster SpawnSummonMonster(string prefabName, string animExtraName, Vector3 pos, float speed)
	{
		GameObject go = (GameObject)Instantiate(ExtraResourcesLoader.Load("Summons/" + prefabName), pos, Quaternion.identity);
		go.name = prefabName;
		go.transform.parent = sceneRoot;
		SummonMonster summon = go.GetComponent<SummonMonster>();
		summon.animExtraName = animExtraName;
		summon.speed = speed;
		CellMap.GetInstance().AddSummon(summon, pos);
		summon.Init();
		return summon;
	}

	private T Spawn<T>(Object prefab, int[] cell) where T : Character
	{
		GameObject go = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		go.name = prefab.name;
		go.transform.parent = sceneRoot;
		T character = go.GetComponent<T>();
		if (cell != null) {
			CellMap.GetInstance().AddCharacter(character, cell);
		}
		return character;
	}
}
