using UnityEngine;

/// <summary>
/// Runs the tutorial while one is placed; Instance is null when none is. The tutorial has ended once
/// the player's tutorial status reaches END_STATUS.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public const int END_STATUS = 9000;

	public static TutorialManager Instance { get; private set; }

	void Awake() { Instance = this; }

	void OnDestroy() { if (Instance == this) Instance = null; }

	public bool GetTutorialEndState() { return UserData.Instance.Model.TutorialStatus >= END_STATUS; }
}
