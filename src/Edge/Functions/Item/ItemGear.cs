/*
 * Describes gear, shown as a card texture found by EquipId. The constructor reads a localized name
 * and description, and the sprite info has no path. Both info objects are made on first read,
 * cached, and passed true as the last argument, as ItemAvatar does.
 */
using Edge.Core.Asset;
using UnityEngine;

namespace Edge.Functions.Item
{
    public class ItemGear : Edge.Core.Item.AbstractItemModel
    {
        public ItemGear(int equipId, DataEntry data)
            : base(equipId, data)
        {
            Name = data.getLocalizedText("Name");
            Description = data.getLocalizedText("Description");
        }

        public override DropCategory EquipCategory
        {
            get { return DropCategory.Gear; }
        }

        private AssetInfoModel<Sprite> _ImageSpriteInfo;

        public override AssetInfoModel<Sprite> ImageSpriteInfo
        {
            get
            {
                return _ImageSpriteInfo ?? (_ImageSpriteInfo = new AssetInfoModel<Sprite>(null, false, true));
            }
        }

        private AssetInfoModel<Texture> _ImageTextureInfo;

        public override AssetInfoModel<Texture> ImageTextureInfo
        {
            get
            {
                // EquipId 15 gives "Textures/GearCards/15".
                return _ImageTextureInfo ?? (_ImageTextureInfo = new AssetInfoModel<Texture>("Textures/GearCards/" + EquipId, true, true));
            }
        }

    }
}
