/*
 * Analytics log of type Referrer holding a referrer and a sub-referrer, which default to "Organic"
 * and "na" when the caller omits them, stamped with on.
 */
using Assets.Dranolio.PanAnalytics;

namespace Assets.Dranolio.PanAnalytics.Models
{
    public class ReferrerLog : AnalyticsLog
    {
        public ReferrerLog(int on, string referrer = "Organic", string referrerSub = "na")
            : base(on, LogTypes.Referrer)
        {
            Ref = referrer;
            RefSub = referrerSub;
        }

        public ReferrerLog()
        {
        }

        public string Ref;
        public string RefSub;
    }
}
