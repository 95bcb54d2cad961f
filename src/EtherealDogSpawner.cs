/*
 * Places a series of creatures at offsets from its own position, snapped to valid standing spots,
 * and spawns each one when the elapsed unpaused time reaches its scheduled time. It keeps the
 * player's rotation locked and returns itself to the effect pool once every creature has spawned
 * and Kill has been called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EtherealDogSpawner : MonoBehaviour
{
	[Serializable]
	public class EtherealDogInfo
	{
		public Vector3 offset;
		public float time;
	}

	public EtherealDogInfo[] etherealDogInfos;
	Vector3[] etherealDogPositions;
	int numEtherealDogs;
	int currentEtherealDog;
	float currentTime;

	CellMap map;

	public string prefabName;
	public string animExtraName;
	public float lifeTime;
	public float speed;
	public int facing;

	public Player player = null;
	public ActiveSkill activeSkill;
	public UserDeck weaponData = null;

	bool needKill = false;

	void Start()
	{
		player.LockRotate();
		numEtherealDogs = etherealDogInfos.Length;
		currentEtherealDog = 0;
		currentTime = 0f;
		map = CellMap.GetInstance();

		this.GetComponent<CameraBillboard>().camera = map.GameCamera.gameObject;
		needKill = false;

		Vector3 mid = Vector3.zero;
		Vector3 pos = transform.position;
		etherealDogPositions = new Vector3[numEtherealDogs];
		// Offset y is vertical, z runs along the camera direction, and x runs against the move
		// direction, scaled by facing. For example, facing 1 and offset.x 2 put the spot 2 units
		// behind.
		for (int i = 0; i < numEtherealDogs; i++)
		{
			Vector3 offset = etherealDogInfos[i].offset;
			Vector3 currPos = pos;
			currPos.y += offset.y;
			currPos += map.GetCamDir() * offset.z;
			currPos -= map.GetMoveDir() * offset.x * facing;
			etherealDogPositions[i] = CellMap.GetInstance().SnapToValidStandPosition(currPos, 0, player.transform.position, player.GetMovement().GetWidth());
			mid += etherealDogPositions[i];
		}
		mid /= (float)numEtherealDogs;

		// The spawner itself moves to the average of the spawn positions.
		this.transform.position = mid;
	}

	public void Kill()
	{
		needKill = true;
	}

	void Update()
	{
		if (map.IsPaused)
		{
			return;
		}
		currentTime += Time.deltaTime;

		// The schedule is walked in order, so several creatures can spawn in one frame, and an
		// entry never spawns before the entries ahead of it.
		while (currentEtherealDog < numEtherealDogs)
		{
			EtherealDogInfo info = etherealDogInfos[currentEtherealDog];
			if (currentTime < info.time)
			{
				break;
			}

			StartCoroutine(SpawnEtherealDog(etherealDogPositions[currentEtherealDog]));
			currentEtherealDog++;
		}

		// If Kill comes early, destruction waits until the last creature has spawned.
		if (currentEtherealDog == numEtherealDogs && needKill)
		{
			player.UnlockRotate();
			EffectPool.GetInstance().DestroyEffect(gameObject.name, gameObject);
		}
	}

	public IEnumerator SpawnEtherealDog(Vector3 pos)
	{
		yield return new WaitForEndOfFrame();

		// Skill, weapon and lifeTime are copied onto the creature after it is spawned; lifeTime
		// becomes its maxLife.
		EtherealDog etherealDog = PlaySceneNode.BattleManager.SpawnSummonMonster(prefabName, animExtraName, pos, speed) as EtherealDog;
		etherealDog.activeSkill = activeSkill;
		etherealDog.weaponData = weaponData;
		etherealDog.maxLife = lifeTime;
	}
}
