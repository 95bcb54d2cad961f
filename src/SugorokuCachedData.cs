using System;

/// <summary>
/// Per-device state for the popup, saved under STORE_KEY and loaded lazily the first time Instance
/// is read.
/// </summary>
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

        // Only the day of the year is compared, so the same calendar day in a different year also
        // counts as already played.
        return DateTime.Parse(TitleAnimTime).DayOfYear == currentDate.DayOfYear;
    }

    public void SetTitleAnimTime(DateTime currentDate)
    {
        TitleAnimTime = currentDate.ToShortDateString();
        save(STORE_KEY);
    }
}
