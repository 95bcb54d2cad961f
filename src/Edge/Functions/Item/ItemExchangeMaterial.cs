/*
 * Describes an exchange material with a localized name and description and an image given as a
 * texture. Its sprite info carries no path. The texture info is created on first read from a path
 * keyed by EquipId, and the same object is returned afterward.
 */
using Edge.Core.Asset;
using UnityEngine;

namespace Edge.Functions.Item
{
    public class ItemExchangeMaterial : Edge.Core.Item.AbstractItemModel
    {
        public ItemExchangeMaterial(int equipId, DataEntry data)
            : base(equipId, data)
        {
            Name = data.getLocalizedText("Name");
            Description = data.getLocalizedText("Description");
        }
        public override DropCategory EquipCategory
        {
            get { return DropCategory.ExchangeMaterial; }
        }

        private AssetInfoModel<Sprite> _ImageSpriteInfo;

        public override AssetInfoModel<Sprite> ImageSpriteInfo
        {
            get
            {
                return _ImageSpriteInfo ?? (_ImageSpriteInfo = new AssetInfoModel<Sprite>(null, false, false));
            }
        }

        private AssetInfoModel<Texture> _ImageTextureInfo;

        public override AssetInfoModel<Texture> ImageTextureInfo
        {
            get
            {
                // For EquipId 7 this yields "Textures/ItemExchangeMaterials/7"; later reads return
                // the cached object without rebuilding the path.
                return _ImageTextureInfo ??
                       (_ImageTextureInfo = new AssetInfoModel<Texture>("Textures/ItemExchangeMaterials/" + EquipId, true, false));
            }
        }
    }
}
