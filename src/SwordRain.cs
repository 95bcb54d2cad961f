/*
 * Spawns projectiles at random points inside a box for a limited time, then gives itself back to
 * the EffectPool. Start turns the local box into a sorted world box and fixes the rotation. Update
 * counts time only while the map is not paused and fires a projectile whenever the random rest
 * time runs out. SpawnProjectile takes a pooled effect, registers it with the CellMap and fills
 * its SwordRainProjectile with the player, skill, weapon data and a random angle.
 */
using UnityEngine;

public class SwordRain : MonoBehaviour {
	
	public GameObject projectilePrefab;
	
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;
	
	private CellMap map;
	
	public float lifeTime;
	
	public float minRestTime;
	public float maxRestTime;
	
	public float minRotAngle;
	public float maxRotAngle;
	
	public Vector3 minPos;
	public Vector3 maxPos;
	
	private float curTime;
	private float curRestTime;
	private float restTime;
	
	public float warmupTime;
	public float spawnTime;
	
	private Quaternion rotation;
	
	private bool hasLocalPos;
	private Vector3 localMinPos;
	private Vector3 localMaxPos;
	
	private void Start() {
		map = CellMap.GetInstance();
		
		curTime = 0.0f;
		
		// The spawn box is given in local space and converted to world space once, then each axis
		// is sorted so Random.Range always gets min before max.
		// A pooled rain starts again from its local box.
		if (!hasLocalPos) {
			hasLocalPos = true;
			localMinPos = minPos;
			localMaxPos = maxPos;
		}
		minPos = gameObject.transform.TransformPoint(localMinPos);
		maxPos = gameObject.transform.TransformPoint(localMaxPos);
		
		if (minPos.x > maxPos.x) {
			float tmp = minPos.x;
			minPos.x = maxPos.x;
			maxPos.x = tmp;
		}
		if (minPos.y > maxPos.y) {
			float tmp = minPos.y;
			minPos.y = maxPos.y;
			maxPos.y = tmp;
		}
		if (minPos.z > maxPos.z) {
			float tmp = minPos.z;
			minPos.z = maxPos.z;
			maxPos.z = tmp;
		}
		
		rotation = gameObject.transform.rotation;
		
		curRestTime = 0.0f;
		// The first spawn waits warmupTime; later gaps are random between minRestTime and
		// maxRestTime.
		restTime = warmupTime;
	}
	
	private void Update() {
		if (map.IsPaused) return;
		
		curTime += Time.deltaTime;
		
		curRestTime += Time.deltaTime;
		if (curRestTime >= restTime) {
			// Spawning stops after warmupTime plus spawnTime while the rest timer keeps running
			// until lifeTime, e.g. warmup 0.5 and spawn 2 allow spawns up to 2.5 seconds.
			if (curTime <= spawnTime + warmupTime)
				SpawnProjectile();
			curRestTime = 0.0f;
			restTime = Random.Range(minRestTime, maxRestTime);
		}
		
		if (curTime >= lifeTime) {
			// The object is handed to the pool with its name instead of being destroyed.
			EffectPool.GetInstance().DestroyEffect(gameObject.name, gameObject);
		}
	}
	
	private void SpawnProjectile() {
		Vector3 pos = new Vector3(
			Random.Range(minPos.x, maxPos.x),
			Random.Range(minPos.y, maxPos.y),
			Random.Range(minPos.z, maxPos.z));
		
		GameObject projObj = EffectPool.GetInstance().CreateEffect(projectilePrefab, pos, rotation, Vector3.one);
		ProjectileMovement proj = CellMap.GetInstance().AddProjectile(projObj);
		// The projectile's logic object must be a SwordRainProjectile, since the as cast gives
		// null otherwise and the field writes below depend on it.
		SwordRainProjectile srProj = proj.logicObject as SwordRainProjectile;
		srProj.player = player;
		srProj.activeSkill = activeSkill;
		srProj.weaponData = weaponData;
		srProj.targetCategory = 4;
		srProj.map = map;
		srProj.angle = Random.Range(minRotAngle, maxRotAngle);
	}
}
