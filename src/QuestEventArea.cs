/*
 * Quest area carrying appearance conditions, each naming an area, an appearance type, an integer
 * value and a From–To time window that the event time checks read.
 */
using System;
using System.Collections.Generic;

public class QuestEventArea : QuestArea
{
    public class QuestEventAreaCondition
    {
        public enum EventAreaConditionAppearType
        {
            Regular = 0,
            AreaClear = 1,
            Time = 2,
            Day = 3,
            DateTime = 4,
            Random = 5,
            StageClear = 6

        }

        public enum EventAreaConditionDayOfWeek
        {
            Sunday = 1,
            Monday = 2,
            Tuesday = 3,
            Wednesday = 4,
            Thurday = 5,
            Friday = 6,
            Saturday = 7
        }
        public int AreaId;
        public EventAreaConditionAppearType AppearType;
        /// <summary>
        /// checkIsToday reads this as 1 for Sunday through 7 for Saturday, the same numbering as
        /// EventAreaConditionDayOfWeek.
        /// </summary>
        public int AppearValue;
        public DateTime AppearTimeFrom;
        public DateTime AppearTimeTo;
    }

    public List<QuestEventAreaCondition> AreaConditions;

    public QuestEventArea(DataEntry entry) :
        base(entry)
    {
        // Keeps the entry and starts with an empty field list.
        m_master = entry;

        this.Fields = new List<QuestField>();
    }
}
