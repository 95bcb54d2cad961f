using Sydaza;

/// <summary>Loads the gift box screen's prefab.</summary>
public class GiftBoxLoader : PrefabLoader
{
	override protected UnityEngine.Object Load()
	{
		return ExtraResourcesLoader.Load("UI/GiftBox/GiftBoxUI");
	}
}
