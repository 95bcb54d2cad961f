/// <summary>Texts the screens build: item amounts and NGUI colour codes.</summary>
public static class StringHelper
{
	public static string FormatItem(int num, string name)
	{
		return string.Format("{0} x{1}", name, num);
	}

	/// <summary>An amount of a drop category, named by its DROP_CATEGORY_ text.</summary>
	public static string FormatItem(int num, DropCategory category)
	{
		return FormatItem(num, Sydaza.Localizer.Instance.Get("DROP_CATEGORY_" + category.ToString().ToUpper()));
	}

	public static string FormatWithColor(int value, string hexColor)
	{
		return FormatWithColor(value.ToString(), hexColor);
	}

	public static string FormatWithColor(string text, string hexColor)
	{
		return "[" + hexColor + "]" + text + "[-]";
	}
}
