/*
 * Supplies the item details popup prefab from a fixed resource path.
 */
using UnityEngine;

public class ItemDetailsPopupLoader : Sydaza.PrefabLoader {
    protected override UnityEngine.Object Load() {
        return ExtraResourcesLoader.Load("UI/Common/ItemDetailsPopup");
    }
}
