using System;
using System.Collections;
using Sydaza;
using UnityEngine;

/// <summary>
/// The game's flow between its states, a persistent manager. The one placed in the bootstrap scene
/// (bootOnStart) runs the boot flow: the texts, then the home screen.
/// </summary>
public class GameFlowManager : MonoBehaviour
{
	private const string RESOURCE_REVISION_KEY = "GameFlowManager.ResourceRevision";
	private const string LOCALIZATION_REVISION_KEY = "GameFlowManager.LocalizationRevision";
	private const string MASTER_DATA_REVISION_KEY = "GameFlowManager.MasterDataRevision";

	private static GameFlowManager instance;

	public bool bootOnStart;

	public static GameFlowManager Instance
	{
		get {
			if (instance == null) { instance = GameManagers.Instance.AddPersistentObject<GameFlowManager>(); }
			return instance;
		}
	}

	/// <summary>Revisions of the downloadable files, asked with each download so that caches renew.</summary>
	public string ResourceRevision { get { return PlayerPrefs.GetString(RESOURCE_REVISION_KEY); } }
	public string LocalizationRevision { get { return PlayerPrefs.GetString(LOCALIZATION_REVISION_KEY); } }
	public string MasterDataRevision { get { return PlayerPrefs.GetString(MASTER_DATA_REVISION_KEY); } }

	public static void DeleteRevisionCaches()
	{
		PlayerPrefs.DeleteKey(RESOURCE_REVISION_KEY);
		PlayerPrefs.DeleteKey(LOCALIZATION_REVISION_KEY);
		PlayerPrefs.DeleteKey(MASTER_DATA_REVISION_KEY);
		PlayerPrefs.Save();
	}

	void Awake()
	{
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		if (bootOnStart) { StartCoroutine(Boot()); }
	}

	private IEnumerator Boot()
	{
		// One frame for the bootstrap scene to show the loading view.
		yield return null;
		GameManagers.Instance.AddPersistentObject<Localizer>();
		ChangeGameState(Constants.GAME_STATE.HOME);
	}

	public void ChangeGameState(Constants.GAME_STATE state)
	{
		switch (state) {
			case Constants.GAME_STATE.HOME:
				SceneManager.Instance.LoadScene("home");
				break;
		}
	}

	public static void WaitSomeTimeThenCallback(MonoBehaviour owner, Action callback, float seconds)
	{
		owner.StartCoroutine(WaitThenCall(callback, seconds));
	}

	private static IEnumerator WaitThenCall(Action callback, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}
}
