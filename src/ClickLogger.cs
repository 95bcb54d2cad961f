/*
 * Reports each click on this object to EdgeAnalytics, tagged with the inspector-set buttonId.
 */
using UnityEngine;

public class ClickLogger : MonoBehaviour {
    public UIButton.ButtonId buttonId;

    private void OnClick() {
        EdgeAnalytics.ButtonClick(buttonId);
    }
}
