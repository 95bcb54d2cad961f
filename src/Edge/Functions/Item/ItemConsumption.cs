/*
 * Describes a consumable item whose sprite comes from the data row's Resource text. Name and
 * Description are read localized, while the resource path is read as raw text. The sprite info
 * built from that path on first read is cached, and the texture info has no path.
 */
using UnityEngine;
using Edge.Core.Asset;

namespace Edge.Functions.Item
{
    public class ItemConsumption : Edge.Core.Item.AbstractItemModel
    {
        /// <summary>
        /// 이미지 경로
        /// </summary>
        public readonly string ImageResourcePath;

        public ItemConsumption(int equipId, DataEntry data)
            : base(equipId, data)
        {
            Name = data.getLocalizedText("Name");
            Description = data.getLocalizedText("Description");
            ImageResourcePath = data.getText("Resource");
        }

        public override DropCategory EquipCategory
        {
            get { return DropCategory.Item; }
        }

        private AssetInfoModel<Sprite> _ImageSpriteInfo;
        public override AssetInfoModel<Sprite> ImageSpriteInfo
        {
            get
            {
                // ImageResourcePath is readonly and set in the constructor, so the cached info
                // cannot go out of step with it.
                return _ImageSpriteInfo ?? (_ImageSpriteInfo = new AssetInfoModel<Sprite>(ImageResourcePath, false, false));
            }
        }

        private AssetInfoModel<Texture> _ImageTextureInfo;
        public override AssetInfoModel<Texture> ImageTextureInfo
        {
            get
            {
                return _ImageTextureInfo ?? (_ImageTextureInfo = new AssetInfoModel<Texture>(null, false, false));
            }
        }
    }
}
