/*
 * Describes the friend point item, read from a data row without an id of its own. The constructor
 * reads a localized name and description plus a raw Resource path. The sprite info made from that
 * path on first read is reused, and the texture info has no path.
 */
using Edge.Core.Asset;
using UnityEngine;

namespace Edge.Functions.Item
{
    /// <summary>
    /// 친구포인트 아이템은 특수한 케이스로 장착ID가 0으로 고정되어있다.
    /// </summary>
    public class ItemFriendPoint : Edge.Core.Item.AbstractItemModel
    {
        /// <summary>
        /// 이미지 경로
        /// </summary>
        public readonly string ImageResourcePath;

        /// <summary>
        /// Zero is passed to the base as the id for every instance, so the image comes from the
        /// Resource text, not from an id-keyed path.
        /// </summary>
        public ItemFriendPoint(DataEntry data)
            : base(0, data)
        {
            Name = data.getLocalizedText("Name");
            Description = data.getLocalizedText("Description");
            ImageResourcePath = data.getText("Resource");
        }

        public override DropCategory EquipCategory
        {
            get { return DropCategory.FriendPoint; }
        }
        private AssetInfoModel<Sprite> _ImageSpriteInfo;
        public override AssetInfoModel<Sprite> ImageSpriteInfo
        {
            get
            {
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
