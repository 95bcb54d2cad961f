using UnityEngine;
using System;

public class SugorokuRewardContentPopupLoader : Sydaza.PrefabLoader
{
    /// <summary>
    /// Supplies the Sugoroku reward content popup prefab from the extra resources.
    /// </summary>
    protected override UnityEngine.Object Load()
    {
        return ExtraResourcesLoader.Load("UI/Sugoroku/SugorokuRewardContentPopup");
    }
}
