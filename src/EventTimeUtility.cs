/*
 * Decides whether an event area condition applies at a given moment. One check compares only the
 * time of day against a window, and the other matches a weekday number.
 */
using System;

public static class EventTimeUtility
{
    public static bool checkDateTimeValid(QuestEventArea.QuestEventAreaCondition condition, DateTime curDateTime)
    {
        // Only TimeOfDay is compared, so the dates in AppearTimeFrom and AppearTimeTo are ignored,
        // and a window whose From is later than its To never returns true.
        if (curDateTime.TimeOfDay > condition.AppearTimeTo.TimeOfDay)
        {
            return false;
        }
        if (curDateTime.TimeOfDay >= condition.AppearTimeFrom.TimeOfDay && curDateTime.TimeOfDay <= condition.AppearTimeTo.TimeOfDay)
        {
            return true;
        }
        if (curDateTime.TimeOfDay < condition.AppearTimeFrom.TimeOfDay)
        {
            return false;
        }
        return false;
    }

    public static bool checkIsToday(QuestEventArea.QuestEventAreaCondition areaCondition, DateTime curDate)
    {
        // AppearValue counts Sunday as 1 while DayOfWeek counts it as 0, so AppearValue 2 minus 1
        // matches Monday.
        if (areaCondition.AppearValue-1 == (int)curDate.DayOfWeek)
        {
            return true;
        }
        return false;

    }
}
