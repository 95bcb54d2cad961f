using UnityEngine;

/// <summary>
/// The social features' manager of the game's manager set; GameManagers makes it with Create.
/// </summary>
public class SocialManager : MonoBehaviour {
	public static SocialManager Create() {
		SocialManager mgr = FindObjectOfType(typeof(SocialManager)) as SocialManager;
		if (mgr == null) { mgr = new GameObject(typeof(SocialManager).ToString()).AddComponent<SocialManager>(); }
		return mgr;
	}
}
