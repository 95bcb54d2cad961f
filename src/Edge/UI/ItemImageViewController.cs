/*
 * Shows an item's picture in one of three widgets, chosen from the item's sprite or texture info.
 * When that art has no frame of its own, it turns on the frame and its background and shrinks the
 * image to fit inside them. Sprite info takes precedence over texture info.
 */
using UnityEngine;
using Edge.Core.Item;

namespace Edge.UI {
    public class ItemImageViewController : MonoBehaviour {
        public UITexture ImageTexture;
        public UISprite ImageSprite;
        public SpriteRenderer ImageSpriteRendere;
        public UISprite Frame;
        public UISprite FrameBg;


        public void SetItem(AbstractItemModel item) {
            bool needScale = false;
            Component obj = null;
            // Texture info is checked only when sprite info is disabled. If neither is enabled,
            // nothing is activated, and needScale stays false, so the null obj is never touched.
            if (item.ImageSpriteInfo.IsEnable) {
                // A loaded asset goes to the SpriteRenderer. Otherwise Path is used as a sprite
                // name on the UISprite, which is then sized to the frame.
                if (item.ImageSpriteInfo.IsNeedLoad) {
                    ImageSpriteRendere.gameObject.SetActive(true);
                    ImageSpriteRendere.sprite = item.ImageSpriteInfo.Asset as Sprite;
                    obj = ImageSpriteRendere;
                } else {
                    ImageSprite.gameObject.SetActive(true);
                    ImageSprite.spriteName = item.ImageSpriteInfo.Path;
                    GUIHelper.MakeWidgetFitFrame(ImageSprite, Frame);
                    obj = ImageSprite;
                }
                needScale = !item.ImageSpriteInfo.HasFrame;
            } else if (item.ImageTextureInfo.IsEnable) {
                ImageTexture.gameObject.SetActive(true);
                obj = ImageTexture;
                if (item.ImageTextureInfo.IsNeedLoad) {
                    ImageTexture.mainTexture = item.ImageTextureInfo.Asset as Texture;
                } else {
                }
                needScale = !item.ImageTextureInfo.HasFrame;
            }
            if (needScale) {
                Frame.gameObject.SetActive(true);
                FrameBg.gameObject.SetActive(true);
                Vector3 scale = obj.transform.localScale;
                // Only x and y are multiplied by 0.7 of the current scale, so a 1×1 image becomes
                // 0.7×0.7 and z is kept.
                obj.transform.localScale = new Vector3(scale.x * 0.7f, scale.y * 0.7f, scale.z);
            }
        }
    }
}
