/*
 * Spawns a timed sequence of pillar effects from one spot, then returns itself to the effect pool.
 * Start caches the position and derives the mirroring from facing. Update adds unpaused frame time
 * and spawns, in array order, every entry that is due. The loop stops at the first entry not yet
 * due, so a later entry with an earlier time waits for the ones before it.
 */
using UnityEngine;

public class WaterPillarSpawner : MonoBehaviour
{
	[System.Serializable]
	public class WaterPillarInfo
	{
		public GameObject prefab;
		public Vector2 offset;
		public float time;
	}
	
	public WaterPillarInfo[] waterPillarInfos;
	public int facing;
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;
	
	private int numWaterPillars;
	private int currentWaterPillar;
	private float currentTime;
	
	private CellMap map;
	private Vector3 position;
	private Quaternion hitEffectRotation;
	private Vector3 pillarScale;
	
	void Start ()
	{
		numWaterPillars = waterPillarInfos.Length;
		currentWaterPillar = 0;
		currentTime = 0.0f;
		position = transform.position;
		map = CellMap.GetInstance();
		hitEffectRotation = player.transform.rotation;
		// Only a negative facing turns the hit effect around, while the scale below mirrors for
		// any facing that is not positive.
		if (facing < 0)
		{
			hitEffectRotation *= Quaternion.Euler(0.0f, 180.0f, 0.0f);
		}
		
		pillarScale = facing > 0 ? Vector3.one : new Vector3(-1.0f, 1.0f, 1.0f);
	}
	
	void Update ()
	{
		if (map.IsPaused)
		{
			return ;
		}
		
		currentTime += Time.deltaTime;
		
		while (currentWaterPillar < numWaterPillars)
		{
			WaterPillarInfo waterPillarInfo = waterPillarInfos[currentWaterPillar];
			if (currentTime < waterPillarInfo.time)
			{
				break;
			}
			
			GameObject goWaterPillar = EffectPool.GetInstance().CreateEffect(waterPillarInfo.prefab, position, Quaternion.identity, pillarScale);
			WaterPillar waterPillar = goWaterPillar.GetComponent<WaterPillar>();
			// For example, offset.x = 1.5 with facing = -1 gives xOffset = -1.5.
			waterPillar.xOffset = waterPillarInfo.offset.x * facing;
			waterPillar.yOffset = waterPillarInfo.offset.y;
			waterPillar.player = player;
			waterPillar.weaponData = weaponData;
			waterPillar.activeSkill = activeSkill;
			waterPillar.hitEffectRotation = hitEffectRotation;
			
			++currentWaterPillar;
		}
		
		// With an empty array, this runs on the first unpaused frame.
		if (currentWaterPillar == numWaterPillars)
		{
			EffectPool.GetInstance().DestroyEffect(gameObject.name, gameObject);
		}
	}
}
