/*
 * Turns a cycle model and a Unix time in seconds into home-icon state: whether the cycle is
 * running, time left to the next free reset, the remaining free count and the free flag. Setting
 * Model caches its three timestamps divided by 1000 (milliseconds to seconds), or zeroes them on
 * null. The read-only properties compare those cached values with Now, which nothing here
 * refreshes, so the caller must keep it current and in seconds.
 */
using UserInfoRemote.Sugoroku;

namespace Edge.Functions.Sugoroku
{
    public class SugorokuHomeIconViewModel
    {
        private long FromDate;
        private long ToDate;
        private long NextFreeResetDate;
        private CycleModel _Model;
        public long Now;

        public SugorokuHomeIconViewModel()
        {
        }

        public SugorokuHomeIconViewModel(CycleModel model, long unixNow)
        {
            this.Now = unixNow;
            this.Model = model;
        }

        public CycleModel Model
        {
            get
            {
                return this._Model;
            }
            set
            {
                this._Model = value;
                if (value == null)
                {
                    FromDate = 0;
                    ToDate = 0;
                    NextFreeResetDate = 0;
                }
                else
                {
                    FromDate = value.FromDate / 1000;
                    ToDate = value.ToDate / 1000;
                    NextFreeResetDate = value.NextFreeResetDate / 1000;
                }
            }
        }

        public bool IsViewable
        {
            get
            {
                if (Model == null)
                {
                    return false;
                }

                return (Model != null && FromDate <= Now && ToDate >= Now);
            }
        }

        public string NextFreeResetTimeText
        {
            get {
                // Whole minutes, truncated toward zero, plus 2: a reset 150 s away gives 2+2=4,
                // shown as "00:04"; once the reset is 120 s or more in the past the value drops to
                // 0 or below and "--" is shown.
                long remainMinute = (NextFreeResetDate - Now) / 60 + 2;
                return remainMinute <= 0 ? "--" : string.Format("{0:00}:{1:00}", (int)remainMinute / 60, remainMinute % 60);
            }
        }

        public string RemainFreeNumText
        {
            get { return Model == null ?  "0" : this.Model.RemainFreeNum.ToString(); }
        }

        public bool IsFree
        {
            get { return Model == null ? false : this.Model.IsFree; }
        }
    }
}
