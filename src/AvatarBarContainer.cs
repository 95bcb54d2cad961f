/*
 * Fills one page of the avatar bar with one cell per avatar, created from the prefab as children
 * of the grid, and returns the cell for the selected avatar so the caller can track it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarBarContainer : MonoBehaviour {
    public UnityEngine.GameObject PrefabAvatarBarCell;

    public UIGrid UIGridAvatars;

    private UIDragPanelContents dragContent;

    // Use this for initialization
    void Awake() {
        dragContent = gameObject.GetComponent<UIDragPanelContents>();
    }

    void Start() {

    }

    /*
     * Setup list of Avatar to display for each page of avatar bar
    */
    public AvatarBarCell Setup(List<UserAvatar> avatarList, UserAvatar selectedAvatar, UIDraggablePanel dragPanel, System.Action<UnityEngine.GameObject> delegateOnAvatarClick) {
        AvatarBarCell selectedCell = null;
        dragContent.draggablePanel = dragPanel;
        // Matching uses ==, so if no entry equals selectedAvatar the method returns null; prefab
        // instances lacking an AvatarBarCell are skipped.
        foreach (UserAvatar avatar in avatarList) {
            GameObject avatarGO = NGUITools.AddChild(UIGridAvatars.gameObject, PrefabAvatarBarCell);
            AvatarBarCell avatarCell = avatarGO.GetComponent<AvatarBarCell>();
            if (avatarCell != null) {
                avatarCell.Setup(avatar, dragPanel, delegateOnAvatarClick, avatar == selectedAvatar);
                if (avatar == selectedAvatar) {
                    selectedCell = avatarCell;
                }
            }
        }
        // Forces the grid to lay out the new children right away.
        UIGridAvatars.repositionNow = true;
        UIGridAvatars.Reposition();
        return selectedCell;
    }
}
