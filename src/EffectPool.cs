using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's effects (Effects/&lt;name&gt;): instances named after their prefab, under sceneRoot;
/// DestroyEffect puts one back, inactive, to be taken again.
/// </summary>
public class EffectPool : MonoBehaviour
{
	private static EffectPool instance;

	public Transform sceneRoot;

	private readonly Dictionary<string, GameObject> m_prefabs = new Dictionary<string, GameObject>();
	private readonly Dictionary<string, Stack<GameObject>> m_free = new Dictionary<string, Stack<GameObject>>();
	private readonly List<GameObject> m_autoDestroy = new List<GameObject>();
	private readonly List<GameObject> m_resetChildPosition = new List<GameObject>();

	public static EffectPool GetInstance() { return instance; }

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	private GameObject Prefab(string name)
	{
		GameObject prefab;
		if (!m_prefabs.TryGetValue(name, out prefab)) {
			m_prefabs[name] = prefab = Resources.Load("Effects/" + name) as GameObject;
		}
		return prefab;
	}

	public GameObject CreateEffect(string name)
	{
		return CreateEffect(name, Vector3.zero, Quaternion.identity);
	}

	public GameObject CreateEffect(string name, Vector3 position, Quaternion rotation)
	{
		return CreateEffect(name, position, rotation, Prefab(name).transform.localScale, false);
	}

	/// <summary>autoDestroy: the effect goes back by itself when its animation ends.</summary>
	public GameObject CreateEffect(string name, Vector3 position, Quaternion rotation, Vector3 scale, bool autoDestroy)
	{
		Stack<GameObject> free;
		GameObject effect;
		if (m_free.TryGetValue(name, out free) && free.Count > 0) {
			effect = free.Pop();
		} else {
			effect = (GameObject)Instantiate(Prefab(name));
			effect.name = name;
		}
		effect.transform.parent = sceneRoot;
		effect.transform.position = position;
		effect.transform.rotation = rotation;
		effect.transform.localScale = scale;
		effect.SetActive(true);
		if (autoDestroy) {
			m_autoDestroy.Add(effect);
		}
		return effect;
	}

	/// <summary>An effect of a prefab that a skill holds, pooled under the prefab's name.</summary>
	public GameObject CreateEffect(GameObject prefab, Vector3 position, Quaternion rotation, Vector3 scale)
	{
		if (!m_prefabs.ContainsKey(prefab.name)) {
			m_prefabs[prefab.name] = prefab;
		}
		return CreateEffect(prefab.name, position, rotation, scale, false);
	}

	/// <summary>Whether an instance of the effect waits in the pool.</summary>
	public bool HasFree(string name)
	{
		Stack<GameObject> free;
		return m_free.TryGetValue(name, out free) && free.Count > 0;
	}

	/// <summary>Child 0's local position goes back to the prefab's when the effect returns.</summary>
	public void AddToResetChildPositionList(GameObject effect)
	{
		m_resetChildPosition.Add(effect);
	}

	public void DestroyEffect(string name, GameObject effect)
	{
		if (!effect.activeSelf) {
			return;
		}
		effect.SetActive(false);
		m_autoDestroy.Remove(effect);
		if (m_resetChildPosition.Remove(effect)) {
			effect.transform.GetChild(0).localPosition = Prefab(name).transform.GetChild(0).localPosition;
		}
		Stack<GameObject> free;
		if (!m_free.TryGetValue(name, out free)) {
			m_free[name] = free = new Stack<GameObject>();
		}
		free.Push(effect);
	}

	void Update()
	{
		foreach (GameObject effect in m_autoDestroy.ToArray()) {
			Animator animator = effect.GetComponent<Animator>();
			if (animator == null || animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				DestroyEffect(effect.name, effect);
			}
		}
	}
}
