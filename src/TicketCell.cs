/*
 * Fills one ticket row from SetData: it sets the title, the sprite, a localized ticket count and
 * the date text, and it shrinks the title label's scale as the title gets longer.
 */
using UnityEngine;

public class TicketCell : MonoBehaviour
{
    public UILabel Title;
    public UISprite Ticket;
    public UILabel NumberOfTicket;
    public UILabel DateTimeLimitText;

    public void SetData(string title, string spriteName, int numberOfTicket, string fromto)
    {
        Title.text = title;
        Vector3 scale = Title.transform.localScale;
        // The title scale steps down with length: 8 or fewer characters gives 26, exactly 9 gives
        // 22, and 10 or more gives 20. The z scale keeps its previous value.
        if (title.Length <= 8)
        {
            scale.x = 26;
            scale.y = 26;
        }
        else if (title.Length == 9)
        {
            scale.x = 22;
            scale.y = 22;
        }
        else if (title.Length >= 10)
        {
            scale.x = 20;
            scale.y = 20;
        }
        Title.transform.localScale = scale;
        Ticket.spriteName = spriteName;
        // The localized template receives the ticket count as format argument 0.
        NumberOfTicket.text = string.Format(Localization.instance.Get("SUMMON_POPUP_NUMBER_OF_TICKET_TXT"), numberOfTicket);
        DateTimeLimitText.text = fromto;
    }
}
