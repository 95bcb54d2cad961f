using System;
using System.Collections;
using System.Linq;
using Sydaza;
using UnityEngine;

/// <summary>
/// The game's flow between its states, a persistent manager. The one placed in the bootstrap scene
/// (bootOnStart) runs the boot flow: master data and texts, the resource download (its progress on
/// the loading view) and the full sound list, the player's data from the API server, then the home
/// screen. An error is
/// shown and its OK tries again.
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
		Localizer localizer = GameManagers.Instance.AddPersistentObject<Localizer>();
		ExtraResourcesLoader.Init();
		ExtraResourcesLoader.SetVersionTag(Edge.Core.Application.ClientResourceConfig.GetInstance().BuildVersion);
		yield return StartCoroutine(ExtraResourcesLoader.DownloadMasterDataFile());
		yield return StartCoroutine(ExtraResourcesLoader.DownloadLocalizationFiles());
		Database.Reload();
		// The downloaded texts replace the built-in ones.
		localizer.Language = localizer.Language;
		yield return StartCoroutine(DownloadResources());
		MonoSingleton<CriSoundManager>.Instance.Load();
		yield return StartCoroutine(LoadPlayer());
		ChangeGameState(Constants.GAME_STATE.HOME);
	}

	private IEnumerator LoadPlayer()
	{
		while (true) {
			RemoteFeatureAnswerStatus result = null;
			RemoteWrapper.PerformRequest(new UserInfoRemote.GetUserInfoRequest(), null, (status, info) => {
				if (status.success) { UserData.Instance.Load(info); }
				result = status;
			});
			while (result == null) { yield return null; }
			if (result.success) { yield break; }
			yield return StartCoroutine(ShowErrorAndWait(Localizer.Instance.Get("CONNECTION_ERROR", (int)result.code)));
		}
	}

	private IEnumerator ShowErrorAndWait(string message)
	{
		bool closed = false;
		MessageBoxUI.ShowMessage(message, MessageBoxUI.Style.OkOnly).onClose = () => closed = true;
		while (!closed) { yield return null; }
	}

	/// <summary>Downloads the first resource group until it succeeds; an error asks to retry.</summary>
	private IEnumerator DownloadResources()
	{
		while (true) {
			int error = -1;
			ExtraResourcesLoader.DownloadResources(1, result => error = result);
			while (error < 0) {
				int required = ExtraResourcesLoader.CurrentRequiredDownloadSize();
				if (required > 0) {
					int percent = 100 * ExtraResourcesLoader.CurrentProgressiveDownloadedSize() / required;
					LoadingViewController.Show(Localizer.Instance.Get("DOWNLOADING", percent));
				}
				yield return null;
			}
			if (error == ExtraResourcesLoader.ERROR_NONE) { yield break; }
			yield return StartCoroutine(ShowErrorAndWait(Localizer.Instance.Get("DOWNLOAD_ERROR", error)));
		}
	}

	public void ChangeGameState(Constants.GAME_STATE state)
	{
		switch (state) {
			case Constants.GAME_STATE.HOME:
				SceneManager.Instance.LoadScene("home");
				break;
			case Constants.GAME_STATE.PLAY:
				SceneManager.Instance.LoadScene("play");
				break;
			case Constants.GAME_STATE.GIFTBOX:
				SceneManager.Instance.LoadScene("giftbox");
				break;
			case Constants.GAME_STATE.EQUIPMENT:
				SceneManager.Instance.LoadScene("equipment");
				break;
		}
	}

	/// <summary>Sends the current avatar's decks to the server; success or failure is called back (either may be null).</summary>
	public void SyncUpdateDecks(Action success, Action fail)
	{
		UserAvatar avatar = UserData.Instance.CurrentAvatar;
		var send = new UserInfoRemote.UpdateDecksSendType { AvatarId = avatar.GetId(), Decks = new System.Collections.Generic.List<UserInfoRemote.Deck>() };
		foreach (UserDeck deck in avatar.m_arrayDeck) {
			if (deck == null) continue;
			send.Decks.Add(new UserInfoRemote.Deck { AvatarId = avatar.GetId(), Slot = (int)deck.SlotType,
				MainUserGearId = deck.MainGear != null ? deck.MainGear.UserGearId : 0,
				SubUserGearIds = deck.AllGears.Skip(1).Select(g => g != null ? g.UserGearId : 0).ToArray() });
		}
		RemoteWrapper.PerformRequest(new UserInfoRemote.UpdateDecksRequest(), send, (status, answer) => {
			Action done = status.success ? success : fail;
			if (done != null) { done(); }
		});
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
