/*
 * Displays one avatar in a draggable avatar bar and reports clicks on it. Awake caches the
 * collider and drag component, so Setup must run after Awake. Setup fills the icon, level text and
 * type sprite and stores the click callback, and Start routes clicks to onAvatarClick, which marks
 * the cell selected before calling that callback.
 */
using UnityEngine;

public class AvatarBarCell : MonoBehaviour {
    public UnityEngine.GameObject GOSelectedSticker;
    public UITexture UITextureAvatarIcon;
    public UILabel UILabelAvatarLevel;
    public UILabel UILabelLevelTitle;
    public UISprite UISpriteAvatarType;

    private BoxCollider collider;
    private UIDragPanelContents dragContent;
    public UserAvatar Avatar;
    private System.Action<UnityEngine.GameObject> delegateOnAvatarClick;

    private Color redColor = new Color(238f / 255, 9f / 255, 7f / 255);

    void Awake() {
        collider = gameObject.GetComponent<BoxCollider>();
        dragContent = gameObject.GetComponent<UIDragPanelContents>();
    }

    void Start() {
        UIEventListener.Get(gameObject).onClick = onAvatarClick;
    }

    public void Setup(UserAvatar avatar, UIDraggablePanel dragPanel, System.Action<UnityEngine.GameObject> delegateOnAvatarClick, bool isSelected = false) {
        Avatar = avatar;
        dragContent.draggablePanel = dragPanel;
        setSelected(isSelected);

        avatar.GetIconTexture((texture) => {
            UITextureAvatarIcon.mainTexture = texture;
        });
        UILabelAvatarLevel.text = string.Format("{0}/{1}", avatar.Level, avatar.MaxLevel);
        // Only a maxed avatar turns the level labels red; e.g. level 40 of 40 shows "40/40" in
        // red.
        if (avatar.Level == avatar.MaxLevel) {
            UILabelAvatarLevel.color = redColor;
            UILabelLevelTitle.color = redColor;
        }
        UISpriteAvatarType.spriteName = (avatar.AvatarType).ToString();

        this.delegateOnAvatarClick = delegateOnAvatarClick;
    }

    public void setSelected(bool isSelected) {
        GOSelectedSticker.SetActive(isSelected);
        // Disabling the collider stops a selected cell from receiving further clicks until it is
        // deselected.
        collider.enabled = !isSelected;
        UITextureAvatarIcon.color = isSelected ? Color.gray : Color.white;
    } 

    private void onAvatarClick(UnityEngine.GameObject button) {
        setSelected(true);
        if (delegateOnAvatarClick != null) {
            delegateOnAvatarClick(button);
        }
    }
}
