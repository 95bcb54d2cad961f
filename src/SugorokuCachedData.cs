/*
 * Keeps one instance, restored lazily from the persistent store under a fixed key or created
 * empty, and records the date the title animation last played so the popup plays it at most once a
 * calendar day.
 */
using System;

public class SugorokuCachedData : PersistantModel
{
    static private SugorokuCachedData _instance;

    public string TitleAnimTime = string.Empty;
    public long AutoShowPopupTime;

    static private string STORE_KEY = "Casino";

    public static SugorokuCachedData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = PersistantModel.restore<SugorokuCachedData>(STORE_KEY);
                if (_instance == null)
                {
                    _instance = new SugorokuCachedData();
                }
            }
            return _instance;
        }
    }

    public bool WasPlayTitleAnimation(DateTime currentDate)
    {
        if (String.IsNullOrEmpty(TitleAnimTime))
            return false;

        // The whole date is compared, so the same calendar day in a different year does not count.
        return DateTime.Parse(TitleAnimTime).Date == currentDate.Date;
    }

    public void SetTitleAnimTime(DateTime currentDate)
    {
        // Stored as a culture-dependent short date string, which WasPlayTitleAnimation reads back
        // with DateTime.Parse in the same current culture.
        TitleAnimTime = currentDate.ToShortDateString();
        save(STORE_KEY);
    }
}
