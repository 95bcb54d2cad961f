/*
 * Describes a gacha ticket whose sprite is named by its data row. Name, Description and SpriteName
 * are all read through the localized lookup. The sprite info built from SpriteName on first read
 * is cached per instance, and the texture info has no path.
 */
using Edge.Core.Asset;
using UnityEngine;

namespace Edge.Functions.Item
{
    public class ItemGachaTicket : Edge.Core.Item.AbstractItemModel
    {
        /// <summary>
        /// 스프라이트 이름
        /// </summary>
        public readonly string SpriteName;
        public ItemGachaTicket(int equipId, DataEntry data)
            : base(equipId, data)
        {
            Name = data.getLocalizedText("Name");
            Description = data.getLocalizedText("Description");
            // The sprite name is read with the same localized lookup as the name, not with the
            // plain getText that other items use for resource paths.
            SpriteName = data.getLocalizedText("SpriteName");
        }


        public override DropCategory EquipCategory
        {
            get { return DropCategory.GachaTicket; }
        }

        private AssetInfoModel<Sprite> _ImageSpriteInfo;

        public override AssetInfoModel<Sprite> ImageSpriteInfo
        {
            get
            {
                return _ImageSpriteInfo ?? (_ImageSpriteInfo = new AssetInfoModel<Sprite>(SpriteName, false, false));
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
