using UnityEngine;

/// <summary>
/// Asset holding the idle animation name used on the menu screen.
/// </summary>
public class PlayerMenuSpecificInfo : ScriptableObject {
    //  Idle animation name displays only one of selected items
    public string idleAnimName;
}
