using UnityEngine;
using System;

public class SugorokuReceiveRewardPopupLoader : Sydaza.PrefabLoader
{
    /// <summary>
    /// Supplies the Sugoroku reward popup prefab from the extra resources.
    /// </summary>
    protected override UnityEngine.Object Load()
    {
        return ExtraResourcesLoader.Load("UI/Sugoroku/SugorokuRewardPopup");
    }
}
