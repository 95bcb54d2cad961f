/*
 * Loads the home GUI prefab from extra resources.
 */
using UnityEngine;
using Sydaza;

public class HomeGUILoader : PrefabLoader
{
    override protected Object Load()
    {
        return ExtraResourcesLoader.Load("UI/Home/HomeGUI");
    }
}
