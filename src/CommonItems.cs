/*
 * Fills a prefab item slot with the icon for one drop reward. ShowItemIcon casts the category code
 * to DropCategory and finds the slot's fixed child objects. It hides the icon, gear card and
 * evolution widgets, then turns on and fills the one that matches the category. Gems, gold and
 * friend points use a named sprite, while gear and evolution items pull data or textures by id.
 * Gacha tickets use an optional ticket frame, and the same slot passed in is returned.
 */
using UnityEngine;

public class CommonItems : MonoBehaviour {
    public bool HorizontalFlag = false;

   public GameObject ShowItemIcon(int category, int id, GameObject itemGameObject) {
        // Each Find followed by .gameObject needs that child to exist under the slot, or the call
        // throws; only FrameTicket may be absent.
        GameObject itemIconGameObject = itemGameObject.transform.Find("Item").gameObject;
        GameObject iconGameObject = itemIconGameObject.transform.Find("Icon").gameObject;
        GameObject bgGameObject = itemIconGameObject.transform.Find("Bg").gameObject;
        // The frame sprite is the nested Bg/Bg child, which serves as the size reference when
        // icons are fitted.
        bgGameObject = bgGameObject.transform.Find("Bg").gameObject;
        GameObject gearGameObject = itemIconGameObject.transform.Find("GearCard").gameObject;
        GameObject evolutionGameObject = itemIconGameObject.transform.Find("EvolutionItem").gameObject;
        Transform ticketStockTransform = itemIconGameObject.transform.Find("FrameTicket");
        GameObject ticketStockGameObject = null;
        if (null != ticketStockTransform) {
            ticketStockGameObject = itemIconGameObject.transform.Find("FrameTicket/TicketItem").gameObject;
        }
       
        // Hiding these three widgets first stops a reused slot from showing an icon left by an
        // earlier call; the ticket frame is not part of this reset.
        iconGameObject.SetActive(false);
        gearGameObject.SetActive(false);
        evolutionGameObject.SetActive(false);
        
        UISprite sprite = iconGameObject.GetComponent<UISprite>();
        switch ((DropCategory)category) {
        case DropCategory.Gem:
            iconGameObject.SetActive(true);
            sprite.spriteName = "gem_2";
            // Scales the icon to the background frame with a 0.75 factor, the same factor every
            // fitted icon here uses.
            GUIHelper.MakeWidgetFitFrame(sprite, bgGameObject.GetComponent<UISprite>(), 0.75f);
            break;
        case DropCategory.Gold:
            iconGameObject.SetActive(true);
            sprite.spriteName = "gold_1";
            GUIHelper.MakeWidgetFitFrame(sprite, bgGameObject.GetComponent<UISprite>(), 0.75f);
            break;
        case DropCategory.Gear:
            gearGameObject.SetActive(true);
            GearCard gearCard = gearGameObject.GetComponent<GearCard>();
            GearData gearData = Database.Instance.getGearData(id);
            gearCard.SetGearData(gearData);
            break;
        case DropCategory.FriendPoint:
            iconGameObject.SetActive(true);
            sprite.spriteName = "Icon_Smile";
            GUIHelper.MakeWidgetFitFrame(sprite, bgGameObject.GetComponent<UISprite>(), 0.75f);
            break;
        case DropCategory.Evolution:
            evolutionGameObject.SetActive(true);
            UITexture evolutionSprite = evolutionGameObject.GetComponent<UITexture>();
            evolutionSprite.mainTexture = EvolutionItemProperties.GetIconTexture(id);
            GUIHelper.MakeWidgetFitFrame(evolutionSprite, bgGameObject.GetComponent<UISprite>(), 0.75f);
            break;
        // Reuses the EvolutionItem texture widget; for id 12 the texture loaded is
        // Textures/ItemExchangeMaterials/12.
        case DropCategory.ExchangeMaterial:
            evolutionGameObject.SetActive(true);
            UITexture exMaterialSprite = evolutionGameObject.GetComponent<UITexture>();
            exMaterialSprite.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/ItemExchangeMaterials/" + id);
            GUIHelper.MakeWidgetFitFrame(exMaterialSprite, bgGameObject.GetComponent<UISprite>(), 0.75f);
            break;
        case DropCategory.GachaTicket:
            if (null != ticketStockGameObject)
            {
                ticketStockTransform.gameObject.SetActive(true);
                TicketData ticketData = Database.Instance.GetTicketData(id);
                // When no ticket data is found, the frame is still shown, but its sprite keeps
                // whatever name it already had.
                if(null != ticketData)
                {
                    UISprite ticketStoreSprite = ticketStockGameObject.GetComponent<UISprite>();
                    ticketStoreSprite.spriteName = ticketData.SpriteName;
                }
            }
            break;
        default:
            iconGameObject.SetActive(false);
            break;
        }

        return itemGameObject;
    }
}
