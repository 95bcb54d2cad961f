/*
 * Shows a popup with a countdown to the next free play and two buttons, loaded from a prefab by
 * the loader class; Show stores the reset time, fills the labels and wires the buttons, then
 * Update refreshes the countdown every frame.
 */
using UnityEngine;
using Sydaza;

public class SugorokuConsumeGemPopupLoader : PrefabLoader
{
	protected override Object Load ()
	{
		return ExtraResourcesLoader.Load ("UI/Sugoroku/SugorokuConsumeGemPopup", false);
	}
}

public class SugorokuConsumeGemPopup : PopupGUINode {

	public GameObject closeButton;
	public GameObject onceMoreButton;

	public UILabel timeLabel;
	public UILabel contentLabel;

	private long m_resetDate;

	void Update()
	{
		UpdateTimer ();
	}

	private void UpdateTimer()
	{
		long currentTime = (long)Utility.CurrentTimeStamp ();
		// Whole minutes left plus 2, e.g. 3599 seconds gives 59 + 2 = 61, shown as "01:01"
		// (hours:minutes).
		long intervalTime = (m_resetDate - currentTime) / 60L + 2;
		string timeString = string.Empty;
		if (intervalTime > 0) {
			timeString = string.Format ("{0:00}:{1:00}", (int)intervalTime / 60, (int)intervalTime % 60);
		} else {
			timeString = "--";
		}

		timeLabel.text = string.Format (Localizer.Instance.Get ("SUGOROKU_UNTIL_FREE_PLAY_TXT", null), timeString);
	}
		
	public void Show(long time, string content, System.Action onceMoreAction)
	{
		// Divided by 1000, so callers pass milliseconds.
		m_resetDate = time / 1000L;
		UpdateTimer ();
		contentLabel.text = content;
		// Hides before running the action.
		UIEventListener.Get (onceMoreButton).onClick = go => {
			Hide ();
			onceMoreAction ();
		};
		UIEventListener.Get (closeButton).onClick = go => {
			Hide ();
		};
	}

}
