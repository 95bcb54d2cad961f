/*
 * Supplies the Sugoroku board popup prefab from the extra resources.
 */
using UnityEngine;
using System;

public class SugorokuPopupLoader : Sydaza.PrefabLoader
{
    protected override UnityEngine.Object Load()
    {
        return ExtraResourcesLoader.Load("UI/Sugoroku/SugorokuPopup");
    }
}
