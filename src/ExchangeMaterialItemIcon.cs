/*
 * Shows one required material as an icon with needed and owned counts. When the user owns fewer
 * than needed, the needed count turns red and an overlay is shown. Set picks the icon by drop
 * category and then calls UpdateValue, which can also be called alone to change only the counts.
 * NoValue fills both labels with placeholders instead.
 */
using Edge.Core.Item;
using UnityEngine;

public class ExchangeMaterialItemIcon : MonoBehaviour {
	public UITexture IconTexture;
	public UISprite IconSprite;
	public UISprite IconBackground;
	public UISprite UISpriteRarity;
	public UILabel NeedLabel;
	public UILabel HaveLabel;
	public GameObject GONotEnough;
	public GameObject GOOverlayNotEnough;

	public AbstractItemModel Item;

	public void NoValue() {
		string NeedText = Sydaza.Localizer.Instance.Get("GEAR_EVOLVE_NEEDED_COL_TXT", null);
		string HaveText = Sydaza.Localizer.Instance.Get("GEAR_EVOLVE_OWNED_COL_TXT", null);
		// Both count labels use a localised format, with "--" in place of a number.
		NeedLabel.text = string.Format(NeedText, "--");
		HaveLabel.text = string.Format(HaveText, "--");
	}

	public void UpdateValue(int need, int have)
	{
		string NeedText = Sydaza.Localizer.Instance.Get("GEAR_EVOLVE_NEEDED_COL_TXT", null);
		string HaveText = Sydaza.Localizer.Instance.Get("GEAR_EVOLVE_OWNED_COL_TXT", null);
		NeedLabel.text = string.Format(NeedText, need);
		HaveLabel.text = string.Format(HaveText, have);

		// The red is 220/255. For example, need 5 and have 3 gives red text with the overlay on,
		// while need 3 and have 3 stays white.
		Color redColor = new Color(220.0f/255.0f, 0f, 0f);

		// The colour and overlay are set on every update, so a reused icon shows no shortage it no
		// longer has.
		NeedLabel.color = (need > have? redColor: Color.white);

		// The overlay is optional and is skipped when it is not assigned.
		if (GOOverlayNotEnough != null) {
			GOOverlayNotEnough.SetActive(need > have);
		}
	}

	public void Set(DropCategory category, int id, int need, int have)
	{
		switch (category)
		{
		case DropCategory.Gem:
			IconSprite.gameObject.SetActive(true);
			IconSprite.spriteName = "gem_2";
			IconSprite.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(IconSprite, IconBackground, 0.75f);
			break;
		case DropCategory.Gold:
			IconSprite.gameObject.SetActive(true);
			IconSprite.spriteName = "gold_1";
			IconSprite.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(IconSprite, IconBackground, 0.75f);
			break;
		case DropCategory.FriendPoint:
			IconSprite.gameObject.SetActive(true);
			IconSprite.spriteName = "Icon_Smile";
			IconSprite.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(IconSprite, IconBackground, 0.75f);
			break;
		case DropCategory.Evolution:
			IconTexture.gameObject.SetActive(true);
			IconTexture.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/EvolutionItems/" + id);
			IconTexture.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(IconTexture, IconBackground, 0.75f);
			break;
		case DropCategory.ExchangeMaterial:
			IconTexture.gameObject.SetActive(true);
			IconTexture.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/ItemExchangeMaterials/" + id);
			IconTexture.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(IconTexture, IconBackground, 0.75f);
			break;
		case DropCategory.Gear:
			IconTexture.gameObject.SetActive(true);
		
			var gearData = Database.Instance.getGearData(id);
			// The gear texture is set only when GetGearCard invokes the callback. Unlike the other
			// cases, it gets no pixel-perfect sizing or frame fitting.
			gearData.GetGearCard(delegate(Texture texture) {
				IconTexture.mainTexture = texture;
              
            });
			break;

		}
		UpdateValue(need, have);
	}
}
