namespace GooglePlayGames
{
    /// <summary>
    /// A holder for version information.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// The version of the plugin as an integer.
        /// </summary>
        public const int VersionInt = 2321;

        /// <summary>
        /// The version of the plugin as a string.
        /// </summary>
        public const string VersionString = "0.9.11";

        /// <summary>
        /// The minimum version of GMS core that is required by this plugin build.
        /// </summary>
        public const long MinGmsCoreVersionCode = 6111000; // v6.1.11 - v0.9.11.
    }
}
