/*
 * Shows a popup message box with OK and Cancel buttons and an optional close button. ShowMessage
 * loads the popup through the nested loader, then sets the message text, the optional
 * second-button label, close-button visibility, the optional screen id and the click callback.
 * Start later wires each assigned button's click to OnOk or OnCancel, and OnDestroy removes those
 * handlers. Both handlers store the result and pass it to the callback. Buttons are made clickable
 * or not by toggling their box colliders: enabled when the node is ready, disabled by SetHide.
 */
using UnityEngine;

public class MessageBoxViewController : PopupGUINode
{
    /// <summary>
    /// Used only to name popups whose caller gave no name. It increases on each such call, so the
    /// first unnamed popup is named "0" and the next "1".
    /// </summary>
    private static int InstanceId = 0;

    [HideInInspector]
    public bool IsAlwaysOnTop = false;

    public MessageBoxUI.PopupResult DialogResult;
    public UIButton BtnClose = null;
    public UILabel LblMessage = null;
    public UILabel LblBtnCancelName = null;
    public UISprite ContainerBackground;
    public UIButton BtnOk;
    public UIButton BtnCancel;

    /// <summary>
    /// Set by ShowMessage and shared by both buttons; the result argument tells which button was
    /// clicked.
    /// </summary>
    private System.Action<MessageBoxViewController, MessageBoxUI.PopupResult> OnClickEvent = null;

    private void Update()
    {
        if (IsAlwaysOnTop)
        {
            Sydaza.GUIManager.Instance.ShowOnTop(this);
        }
    }

    protected void Start()
    {
        if (BtnOk != null)
        {
            BtnOk.gameObject.SetActive(true);

            UIEventListener.Get(BtnOk.gameObject).onClick += OnOk;

            // With no Cancel button, OK is moved to world x 0 and keeps its y and z. The Cancel
            // branch below does the same for a lone Cancel button.
            if(BtnCancel == null)
            {
                var pos = BtnOk.transform.position;
                BtnOk.transform.position = new Vector3(/*button position x*/0 , pos.y, pos.z);
            }
        }

        if (BtnCancel != null)
        {
            BtnCancel.gameObject.SetActive(true);

            UIEventListener.Get(BtnCancel.gameObject).onClick += OnCancel;

            if(BtnOk == null)
            {
                var pos = BtnCancel.transform.position;
                BtnCancel.transform.position = new Vector3(/*button position x*/0, pos.y, pos.z);
            }
        }
    }

    protected void OnDestroy()
    {
        if (BtnOk != null)
        {
            // Removes the handlers that Start added to the same listeners.
            UIEventListener.Get(BtnOk.gameObject).onClick -= OnOk;
        }


        if (BtnCancel != null)
        {
            UIEventListener.Get(BtnCancel.gameObject).onClick -= OnCancel;
        }
    }

    /// <summary>
    /// 共通のMessageBox実装
    /// </summary>
    /// <param name="viewObjName">ウインドウ表示用ID</param>
    /// <param name="message">表示メッセージ</param>
    /// <param name="customEventButtonName">カスタムイベント時のボタンラベル</param>
    /// <param name="clickEvent">変化時のコールバック(カスタムイベント時設定)</param>
    /// <param name="isShowClose">閉じるボタンの表示タイプ</param>
    /// <param name="screenId">イベントシーン判定用のスクリーンID</param>
    public static MessageBoxViewController ShowMessage(string viewObjName, string message, string customEventButtonName,
                                                       System.Action<MessageBoxViewController, MessageBoxUI.PopupResult> clickEvent, bool isShowClose = true,
                                                       EdgeGUINode.ScreenId screenId = EdgeGUINode.ScreenId.UNKNOWN)
    {
        if (string.IsNullOrEmpty(viewObjName))
        {
            // Used when the name is null or empty: the counter's current value becomes the name,
            // and the counter then increments.
            viewObjName = "" + (InstanceId++);
        }

        var viewController = Sydaza.GUIManager.Instance.LoadPopup<
                                MessageBoxViewController,     // VCの方
                                MessageBoxViewController.UIPrefabLoader
                             >(viewObjName);

        if (viewController.LblMessage != null)
        {
            viewController.LblMessage.text = message;
        }

        // The label keeps its prefab text unless a non-empty name is given.
        if (!string.IsNullOrEmpty(customEventButtonName) && viewController.LblBtnCancelName != null)
        {
            viewController.LblBtnCancelName.text = customEventButtonName;
        }

        viewController.SetCloseButton(isShowClose);
        viewController.OnClickEvent = clickEvent;

        // UNKNOWN is the default value and leaves the loaded node's screen id unchanged.
        if (screenId != EdgeGUINode.ScreenId.UNKNOWN)
        {
            viewController.m_screenId = screenId;
        }

        return viewController;
    }

    protected override void OnNodeReady()
    {
        // Buttons become clickable once the node is ready; SetHide reverses this.
        EnableInteract(true);

        base.OnNodeReady();
    }

    public void SetCloseButton(bool isShow)
    {
        if (ContainerBackground != null)
        {
            // Each visibility state of the close button is paired with its own background sprite.
            // The whole step is skipped when no background is assigned.
            if (isShow)
            {
                ContainerBackground.spriteName = "bg_popup_2";
                BtnClose.gameObject.SetActive(true);
            }
            else
            {
                ContainerBackground.spriteName = "Bg_Popup";
                BtnClose.gameObject.SetActive(false);
            }
        }
    }

    protected void OnOk(GameObject go)
    {
        // The result is stored before the callback runs, so the callback can read DialogResult or
        // use its argument.
        DialogResult = MessageBoxUI.PopupResult.OK;

        if (OnClickEvent != null)
        {
            OnClickEvent.Invoke(this, DialogResult);
        }
    }

    protected void OnCancel(GameObject go)
    {
        DialogResult = MessageBoxUI.PopupResult.Cancel;

        if (OnClickEvent != null)
        {
            OnClickEvent.Invoke(this, DialogResult);
        }
    }

    protected override void OnNodeDisable()
    {
        base.OnNodeDisable();
    }

    public void SetHide()
    {
        // Colliders are turned off before hiding, so the buttons stop taking clicks.
        EnableInteract(false);
        base.Hide();
    }

    private void EnableInteract(bool isEnable)
    {
        EnableButton(BtnOk, isEnable);
        EnableButton(BtnCancel, isEnable);
        EnableButton(BtnClose, isEnable);
    }

    private void EnableButton(UIButton button, bool isEnable)
    {
        if (button != null)
        {
            // A button without a BoxCollider is left as it is.
            var collider = button.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = isEnable;
            }
        }
    }

    public class UIPrefabLoader : Sydaza.PrefabLoader
    {
        protected override Object Load()
        {
            // This is the prefab that LoadPopup in ShowMessage instantiates for every message box.
            return ExtraResourcesLoader.Load("UI/Common/MessageBoxPopupOkOrOtherEvent", false);
        }
    }
}
