namespace Sydaza {
    /// <summary>
    /// Told by a GUICamera, before it renders, that the depths of its layer need restacking.
    /// </summary>
    public interface GUIRenderListener {
        void OnGUICameraUpdateDepth(int layer);
    }
}
