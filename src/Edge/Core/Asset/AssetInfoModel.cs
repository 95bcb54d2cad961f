using UnityEngine;

namespace Edge.Core.Asset
{
    public class AssetInfoModel<TAsset>
        where TAsset : UnityEngine.Object
    {
        /// <summary>
        /// Path から取得する Asset を使用する有効状態であるか。初期値は false。
        /// </summary>
        public readonly bool IsEnable;
        /// <summary>
        /// Asset のパス。
        /// </summary>
        public readonly string Path;
        /// <summary>
        /// 描画順等を Zabuton 側が制御し、Zabuton.Drawable にて Asset の読み込みが必要な場合に true。
        /// </summary>
        public readonly bool IsNeedLoad;
        /// <summary>
        /// フレーム画像を利用した Asset であるか。
        /// </summary>
        public readonly bool HasFrame;

        private TAsset _Asset = null;

        private AssetInfoModel() { }

        public AssetInfoModel(string path, bool isNeedLoad = false, bool hasFrame = false)
        {
            // An empty or null path marks the asset disabled, though Asset still attempts a load
            // with that path.
            this.IsEnable = string.IsNullOrEmpty(path) == false;
            this.Path = path;
            this.IsNeedLoad = isNeedLoad;
            this.HasFrame = hasFrame;
        }

        public TAsset Asset
        {
            // Loads on first access and caches the result; if loading yields null, every later
            // access tries again.
            get { return (this._Asset == null) ? this._Asset = ExtraResourcesLoader.Load<TAsset>(this.Path) : _Asset; }
        }
    }
}
