/*
 * Describes an avatar drop. It reports the Avatar category and builds its image info lazily: the
 * sprite path is keyed by EquipId, and the texture has no path. Each info object is made on first
 * read and then reused by the instance.
 */
using UnityEngine;
using Edge.Core.Asset;

namespace Edge.Functions.Item
{
    public class ItemAvatar : Edge.Core.Item.AbstractItemModel
    {
        /// <summary>
        /// Sets nothing beyond what the base constructor takes from equipId and data.
        /// </summary>
        public ItemAvatar(int equipId, DataEntry data)
            : base(equipId, data)
        {
            
        }

        public override DropCategory EquipCategory
        {
            get { return DropCategory.Avatar; }
        }

        private AssetInfoModel<Sprite> _ImageSpriteInfo;

        public override AssetInfoModel<Sprite> ImageSpriteInfo
        {
            get
            {
                // For EquipId 1203 the path becomes "Textures/AvatarPortraits/1203".
                return _ImageSpriteInfo ?? (_ImageSpriteInfo = new AssetInfoModel<Sprite>("Textures/AvatarPortraits/" + EquipId, true, true));
            }
        }

        private AssetInfoModel<Texture> _ImageTextureInfo;

        public override AssetInfoModel<Texture> ImageTextureInfo
        {
            get
            {
                return _ImageTextureInfo ?? (_ImageTextureInfo = new AssetInfoModel<Texture>(null, false, true));
            }
        }
    }
}
