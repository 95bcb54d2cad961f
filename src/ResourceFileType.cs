/// <summary>
/// How a downloadable resource is stored: a raw file or an asset bundle, compressed by the engine
/// or with CLZF2.
/// </summary>
public enum ResourceFileType
{
	RAW = 0,
	NON_COMPRESSED_BUNDLE = 1,
	COMPRESSED_BUNDLE = 2,
	CLZF2_COMPRESSED_BUNDLE = 3,
	CLZF2_NON_COMPRESSED_BUNDLE = 4,
}

/// <summary>
/// The texture format whose resources the device downloads; indexes
/// ExtraResourcesLoader.TEXTURE_FORMAT_OVERRIDES_DIRECTORY_TAG.
/// </summary>
public enum ETextureFormatOverride
{
	None = 0,
	PVR,
	ETC,
	ATC,
	DXT,
	ASTC,
}
