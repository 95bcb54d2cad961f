/*
 * Defines two item models, one for gems and one for gold, that differ only in their drop category.
 * Each is built from a data entry: it reads a localized name and description and a resource path.
 * It passes 0 and the entry to the base constructor. The sprite and texture asset infos are each
 * created on first access and then cached in a private field.
 */
using LitJson;
using Edge.Core.Asset;
using Edge.Core.Item;

namespace Edge.Functions.Item
{
	public class ItemGem : AbstractItemModel
	{
		public ItemGem(DataEntry data) : base(0, data)
		{
			Name = data.getLocalizedText("Name");
			Description = data.getLocalizedText("Description");
			// Read with getText rather than getLocalizedText, so the path is the same in every
			// language.
			ImageResourcePath  = data.getText("Resource");
		}

		public readonly string ImageResourcePath;
		public override DropCategory EquipCategory { get { return DropCategory.Gem; } }

		private AssetInfoModel<UnityEngine.Sprite> _ImageSpriteInfo = null;
		private AssetInfoModel<UnityEngine.Texture> _ImageTextureInfo = null;
		/// <summary>
		/// Built on the first get and reused afterwards, so every caller shares one sprite info for
		/// this item.
		/// </summary>
		public override AssetInfoModel<UnityEngine.Sprite> ImageSpriteInfo { get { return _ImageSpriteInfo ?? (_ImageSpriteInfo = new AssetInfoModel<UnityEngine.Sprite>(ImageResourcePath)); } }
		/// <summary>
		/// The texture info is always built with a null path, so no texture is tied to the Resource
		/// entry.
		/// </summary>
		public override AssetInfoModel<UnityEngine.Texture> ImageTextureInfo { get { return _ImageTextureInfo ?? (_ImageTextureInfo = new AssetInfoModel<UnityEngine.Texture>(null)); } }
	}

	public class ItemGold : AbstractItemModel
	{
		public ItemGold(DataEntry data) : base(0, data)
		{
			Name = data.getLocalizedText("Name");
			Description = data.getLocalizedText("Description");
			ImageResourcePath  = data.getText("Resource");
		}

		public readonly string ImageResourcePath;
		/// <summary>
		/// Same lazy pattern as ItemGem; only the returned category differs.
		/// </summary>
		public override DropCategory EquipCategory { get { return DropCategory.Gold; } }

		private AssetInfoModel<UnityEngine.Sprite> _ImageSpriteInfo = null;
		private AssetInfoModel<UnityEngine.Texture> _ImageTextureInfo = null;
		public override AssetInfoModel<UnityEngine.Sprite> ImageSpriteInfo { get { return _ImageSpriteInfo ?? (_ImageSpriteInfo = new AssetInfoModel<UnityEngine.Sprite>(ImageResourcePath)); } }
		public override AssetInfoModel<UnityEngine.Texture> ImageTextureInfo { get { return _ImageTextureInfo ?? (_ImageTextureInfo = new AssetInfoModel<UnityEngine.Texture>(null)); } }
    }
}
