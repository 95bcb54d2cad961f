/*
 * Describes a chest drop whose icon depends only on its rank. The constructor reads the name as
 * plain text, leaves the description empty and casts the numeric Rank field to ChestRank. On first
 * read, the sprite info asks ChestData for that rank's icon name and keeps the result.
 */
using UnityEngine;
using Edge.Core.Asset;

namespace Edge.Functions.Item
{
    public class ItemChest : Edge.Core.Item.AbstractItemModel
    {
        /// <summary>
        /// 상자 등급
        /// </summary>
        public readonly ChestData.ChestRank Rank;

        public ItemChest(int equipId, DataEntry data)
            : base(equipId, data)
        {
            Name = data.getText("Name");
            Description = string.Empty;
            // The enum cast does not check range, so a Rank number with no ChestRank member is
            // stored unchanged.
            Rank = (ChestData.ChestRank)data.getNumber("Rank");
        }

        public override DropCategory EquipCategory
        {
            get { return DropCategory.Chest; }
        }

        private AssetInfoModel<Sprite> _ImageSpriteInfo;
        public override AssetInfoModel<Sprite> ImageSpriteInfo
        {
            get
            {
                // Rank is readonly, so the cached icon name stays consistent with it.
                return _ImageSpriteInfo ?? (_ImageSpriteInfo = new AssetInfoModel<Sprite>(ChestData.GetIconSpriteName(Rank), false, false));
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
