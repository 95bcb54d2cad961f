/*
 * Popup that shows an item's image, name and description. Show loads it through the GUI manager
 * with the loader type, then fills it with SetItem.
 */
using UnityEngine;
using Sydaza;
using Edge.Core.Item;

public class ItemDetailsPopup : PopupGUINode {

    private const string POPUP_NAME = "ItemDetailsPopup";

    private const float SKILL_HEIGHT = 40;
    private const float SKILL_WIDTH = 190;
    public Edge.UI.ItemImageViewController ItemImageView;
    public GameObject closeButon;

    public UILabel Title;
    public UILabel Description;

    void Start () {
       
    }

    public static void Show(AbstractItemModel item) {
        // The loader class below supplies the prefab for this name.
        var popup = GUIManager.Instance.LoadPopup<ItemDetailsPopup, ItemDetailsPopupLoader>(POPUP_NAME);
        popup.SetItem(item);
    }

    public void SetItem(AbstractItemModel item) {
        ItemImageView.SetItem(item);
        Title.text = item.Name;
        Description.text = item.Description;
    }

    public override void Close() {
        base.Close();
    }

    protected override void OnNodeReady() {
        base.OnNodeReady();

        // Wired here, once the node is ready; assigning onClick replaces any earlier handler on
        // the button.
        UIEventListener.Get(closeButon).onClick = (go) => { Close(); };
    }
}
