/*
 * Holds one exchange entry: the materials it consumes, the reward it gives, a stock counter and an
 * optional time window whose bounds are divided by 1000 before conversion. The derived properties
 * compare each required material against the user's counts from UserData, report stock and window
 * state, and work out how many exchanges the held materials allow. GetTimeLeftString uses
 * ElapsedSinceFrom to show the time left until the next reset-cycle boundary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemExchangeDetailModel {
    public int ExchangeEventId;
    public int ExchangeId;
    public int Order;
    public int ResetType;
    public int ResetCycle;
    public int ExchangeNum;				// total items can be exchanged
    public int RemainCount;            // The number of this item that is still available to trade.
    public long From;
    public long To;

    public List<ItemExchangeMaterialRequireModel> ExchangeItems = new List<ItemExchangeMaterialRequireModel>();
    public ItemExchangeRewardModel Reward = new ItemExchangeRewardModel();

    public bool IsAvailable {
        get {
            return ExchangeItems.Count > 0;
        }
    }

    /// <summary>
    /// Returns true as soon as any material falls short, so an empty list counts as having enough.
    /// </summary>
    public bool IsNotEnoughMaterials {
        get {
            foreach(ItemExchangeMaterialRequireModel material in this.ExchangeItems) {
                if (!material.IsEnoughResource) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// A zero ExchangeNum is never out of stock, whatever RemainCount holds.
    /// </summary>
    public bool IsOutOfStock {
        get {
            return this.ExchangeNum > 0 && this.RemainCount == 0;
        }
    }

    /// <summary>
    /// The window applies only when both ends are positive, so a zero on either side means no time
    /// limit.
    /// </summary>
    public bool IsLimit {
        get {
            return this.From > 0 && this.To > 0;
        }
    }

    /// <summary>
    /// Time elapsed since From; TimeSpan.MinValue marks no limit or being outside the window.
    /// </summary>
    public TimeSpan ElapsedSinceFrom {
        get {
            if (!this.IsLimit) {
                return TimeSpan.MinValue;
            }

            DateTime now = Utility.CurrentTime();
            DateTime from = Utility.UnixTimeToUTCNoOffset(this.From / 1000);
            DateTime to = Utility.UnixTimeToUTCNoOffset(this.To / 1000);

            // Both bounds are exclusive, so a time exactly at From or To counts as outside the
            // window.
            if (now > from && now < to) {
                return now - from;
            }
            else {
                return TimeSpan.MinValue;
            }
        }
    }

    public string GetTimeLeftString() {
        string dayText = Localization.instance.Get("DAY");
        string hourText = Localization.instance.Get("HOUR");
        string minuteText = Localization.instance.Get("MINUTE");

        // Each read of ElapsedSinceFrom asks for the current time again. With no limit, or outside
        // the window, the result is zero days.
        if (this.ElapsedSinceFrom == TimeSpan.MinValue) {
            return 0 + dayText;
        }

        // ResetCycle must be nonzero here. For example, a cycle of 7 with 9 days elapsed gives
        // block 2, so 5 days are shown.
        int timeLeftDayBlock = this.ElapsedSinceFrom.Days % this.ResetCycle;
        // On a cycle's first day after hours have passed, the display drops to hours, e.g. 10
        // hours elapsed shows 13. At 23 hours with 40 minutes elapsed it shows 20 minutes.
        if (timeLeftDayBlock == 0 && this.ElapsedSinceFrom.Hours > 0) {
            int hoursLeft = 23 - this.ElapsedSinceFrom.Hours;
            if (hoursLeft == 0 && this.ElapsedSinceFrom.Minutes > 0) {
                return (60 - this.ElapsedSinceFrom.Minutes) + minuteText;
            }
            else {
                return hoursLeft + hourText;
            }
        }
        else {
            return this.ResetCycle - timeLeftDayBlock + dayText;
        }
    }

    public int LimitTimeDayLeft {
        get {
            return 1;
        }
    }

    /// <summary>
    /// The first sufficient material sets the cap, and each later one can only lower it. Any short
    /// material gives zero, and so does an empty list. For example, holding 10 of a need-3 item and
    /// 5 of a need-2 item gives min(3, 2) = 2. NeedItemNum must be nonzero.
    /// </summary>
    public int MaxExchangeNumAvailble {
        get {
            int exchangeCap = 0;
            for (int i = 0; i < this.ExchangeItems.Count; ++i) {
                ItemExchangeMaterialRequireModel itemExchangeReq = this.ExchangeItems[i];

                int hasItemNum = UserData.Instance.CountExchangeItem(itemExchangeReq.NeedItemEquipCategory, itemExchangeReq.NeedItemEquipId);

                if (hasItemNum >= itemExchangeReq.NeedItemNum) {
                    int materialCnt = hasItemNum / itemExchangeReq.NeedItemNum;

                    if (exchangeCap == 0) {
                        exchangeCap = materialCnt;
                    }
                    else {
                        exchangeCap = Mathf.Min(exchangeCap, materialCnt);
                    }
                }
                else {
                    exchangeCap = 0;
                    break;
                }
            }
            return exchangeCap;
        }
    }

    /// <summary>
    /// Gives the number already exchanged, e.g. ExchangeNum 5 with RemainCount 2 gives 3.
    /// </summary>
    public int Count {
        get {
            return this.ExchangeNum - this.RemainCount;
        }
    }
}
