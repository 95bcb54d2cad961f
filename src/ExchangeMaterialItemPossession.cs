/*
 * Holds the widget references and item model for one material tile, which ExchangeMaterialItemCell
 * fills and reads on click.
 */
using Edge.Core.Item;
using UnityEngine;

public class ExchangeMaterialItemPossession : MonoBehaviour {
	public UISprite UISpriteIcon;
	public UISprite UISpriteBg;
	public GearCard GearCard;
	public UITexture UITextureEvolution;
	public UILabel UILabelPossessionNum;
	public UISprite UISpriteRarity;
	public GameObject ImageItemFrame;

	public AbstractItemModel Item;
}
