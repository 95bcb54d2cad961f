/*
 * Describes an evolution material whose picture is a texture rather than a sprite. The constructor
 * reads a localized name and leaves the description empty. The sprite info has no path, while the
 * texture info, built once on first read, points to a folder keyed by EquipId.
 */
using Edge.Core.Asset;
using UnityEngine;

namespace Edge.Functions.Item
{
    public class ItemEvolutionMaterial : Edge.Core.Item.AbstractItemModel
    {
        public ItemEvolutionMaterial(int equipId, DataEntry data)
            : base(equipId, data)
        {
            Name = data.getLocalizedText("Name");
            Description = string.Empty;
        }

        public override DropCategory EquipCategory
        {
            get { return DropCategory.Evolution; }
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
                // For EquipId 42 the path becomes "Textures/EvolutionItems/42", built once and
                // then reused.
                return _ImageTextureInfo ??
                       (_ImageTextureInfo = new AssetInfoModel<Texture>("Textures/EvolutionItems/" + EquipId, true, false));
            }
        }
    }
}
