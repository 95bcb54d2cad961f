/*
 * Abstract base for item models: the public constructor stores an id and a master-data entry,
 * subclasses set Name and Description, and each subclass must supply its drop category and sprite
 * and texture asset info.
 */
using Edge.Core.Asset;
using UnityEngine;

namespace Edge.Core.Item
{
    /// <summary>
    /// アイテムの抽象基底クラス。
    /// </summary>

    public abstract class AbstractItemModel
    {
        public int EquipId { get; protected set; }

        public string Name { get; protected set; }

        public string Description { get; protected set; }

        protected DataEntry Data;

        public abstract DropCategory EquipCategory { get; }
        public abstract AssetInfoModel<Sprite> ImageSpriteInfo { get; }
        public abstract AssetInfoModel<Texture> ImageTextureInfo { get; }

        /// <summary>
        /// Being private, this constructor makes each subclass pass an id and entry through the
        /// constructor below.
        /// </summary>
        private AbstractItemModel() { }

        public AbstractItemModel(int equipId, DataEntry data)
        {
            Data = data;
            this.EquipId = equipId;
        }
    }
}
