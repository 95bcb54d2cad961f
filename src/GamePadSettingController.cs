/*
 * Gamepad settings screen: Start copies the button type, move type and direction from InGameGUI
 * and InputFlick into the checkboxes and slider, and the handlers write choices back to those same
 * static values. Rotate speed is saved to PlayerPrefs instead.
 */
using Sydaza;
using UnityEngine;

public class GamePadSettingController : StackControllerGenerics
{
    public class GamePadSettingControllerPrefabLoader : PrefabLoader
    {
        protected override UnityEngine.Object Load()
        {
            return ExtraResourcesLoader.Load("UI/Others/OtherGamePadSettings", false);
        }
    }

    public const string GUI_NAME = "GamePadSettingController";

    public UICheckbox ChkboxTypeA;

    public UICheckbox ChkboxTypeB;

    public UICheckbox ChkboxTypeC;

    public UISlider UiSliderTypeB;
    public UISlider UiSliderSpeed;

    public UICheckbox ChkboxType1;

    public UICheckbox ChkboxType2;

    public UICheckbox ChkboxType3;

    public GameObject ObjTypeB;
    public UILabel SpeedLabel;

    private void Start()
    {
        ChkboxTypeA.isChecked = InGameGUI.ControllerButtonType == 0;
        ChkboxTypeB.isChecked = InGameGUI.ControllerButtonType == 1;
        ChkboxTypeC.isChecked = InGameGUI.ControllerButtonType == 2;
        // Inverts OnSliderChangeTypeB: a stored direction of 26 gives (26 - 1) / 50 = 0.5, while a
        // stored 0 shows as the slider minimum.
        UiSliderTypeB.sliderValue = (((InputFlick.GamePadDirection == 0f) ? 0f : ((InputFlick.GamePadDirection - 1f) / 50f)));
        ChkboxType1.isChecked = InGameGUI.ControllerMoveType == 0;
        ChkboxType2.isChecked = InGameGUI.ControllerMoveType == 1;
        ChkboxType3.isChecked = InGameGUI.ControllerMoveType == 2;
    }

    private void OnTypeA()
    {
        OnTypeCommonSwipeCtr(0);
    }

    private void OnTypeB()
    {
        OnTypeCommonSwipeCtr(1);
    }

    private void OnTypeC()
    {
        OnTypeCommonSwipeCtr(2);
    }

    /// <summary>
    /// Sets every box from the one index so only the chosen box stays checked; any value other than
    /// 0, 1 or 2 stores the type but leaves all three unchecked. It also plays the home BGM.
    /// </summary>
    private void OnTypeCommonSwipeCtr(int clickType)
    {
        InGameGUI.ControllerButtonType = clickType;
        ChkboxTypeA.isChecked = clickType == 0;
        ChkboxTypeB.isChecked = clickType == 1;
        ChkboxTypeC.isChecked = clickType == 2;
        MonoSingleton<CriSoundManager>.Instance.PlayBGM(CriSoundManager.BGM.home_01_bgm.ToString());
    }

    private void OnSliderChangeTypeB(float input)
    {
        // Maps the 0 to 1 slider onto 1 to 51, so 0.5 stores 26.
        InputFlick.GamePadDirection = input * 50 + 1;
    }

    private void OnSliderChangeSpeed(float input)
    {
        // Maps the slider onto speeds 1 to 3; 0.25 gives 1.5, shown on the label and saved at once
        // under "rotateSpeed".
        float speed = input * 2 + 1;
        SpeedLabel.text = "" + speed;
        PlayerPrefs.SetFloat("rotateSpeed", speed);
        PlayerPrefs.Save();
    }

    private void OnType1()
    {
        OnTypeCommonMoveCtr(0);
    }

    private void OnType2()
    {
        OnTypeCommonMoveCtr(1);
    }

    private void OnType3()
    {
        OnTypeCommonMoveCtr(2);
    }

    /// <summary>
    /// Same pattern as OnTypeCommonSwipeCtr, for move-type boxes 1 to 3 with indices 0 to 2.
    /// </summary>
    private void OnTypeCommonMoveCtr(int clickType)
    {
        InGameGUI.ControllerMoveType = clickType;
        ChkboxType1.isChecked = clickType == 0;
        ChkboxType2.isChecked = clickType == 1;
        ChkboxType3.isChecked = clickType == 2;
        MonoSingleton<CriSoundManager>.Instance.PlayBGM(CriSoundManager.BGM.home_01_bgm.ToString());
    }
}
