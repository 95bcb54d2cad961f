/*
 * Toggles sign in to the achievements service, on Android only. The sprite shows whether the
 * service is enabled. A click signs out or starts a sign in and then updates the sprite.
 */
using Edge.Core.SocialGameService;
using UnityEngine;

public class GoogleButton : MonoBehaviour
{
    public UISprite buttonImage;

    public void Show()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The button appears once Init calls back, whatever its result; OnEnable then chooses
            // the sprite.
            SocialGameAchievementContext.Init((bool isEnable) =>
            {
                gameObject.SetActive(true);
            });
        }
    }

    void OnEnable()
    {
        if (SocialGameAchievementContext.IsEnabled)
        {
            buttonImage.spriteName = "btn_g-normal";
        }
        else
        {
            buttonImage.spriteName = "btn_g-disabled";
        }
    }

    void OnClick()
    {
        if (SocialGameAchievementContext.IsEnabled)
        {
            SocialGameAchievementContext.SignOut();
            OnEnable();
        }
        else
        {
            SocialGameAchievementContext.SignIn((bool isEnable) =>
            {
                OnEnable();
            });
        }
    }
}
