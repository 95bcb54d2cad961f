using UnityEngine;

/// <summary>Makes the battle's objects from their prefabs (named after the prefab), active or not.</summary>
public class PrefabPool
{
	private static PrefabPool instance;

	public static PrefabPool GetInstance()
	{
		if (instance == null) {
			instance = new PrefabPool();
		}
		return instance;
	}

	public GameObject CreateObject(string path, bool active)
	{
		GameObject prefab = (GameObject)ExtraResourcesLoader.Load(path);
		GameObject obj = (GameObject)Object.Instantiate(prefab);
		obj.name = prefab.name;
		obj.SetActive(active);
		return obj;
	}
}
