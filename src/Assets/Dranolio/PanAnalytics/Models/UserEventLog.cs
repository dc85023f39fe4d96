/*
 * Analytics log of type UserEvent recording an event name and how many times it occurred, stamped
 * with the in-app second count passed as on.
 */
using System.Collections.Generic;

namespace Assets.Dranolio.PanAnalytics.Models
{
    public class UserEventLog : AnalyticsLog
    {
        public string EventName;
        public int Count;

        public UserEventLog(int on, string eventName, int count, Dictionary<string, object> parameters = null)
            : base(on, LogTypes.UserEvent)
        {
            EventName = eventName;
            Count = count;
        }

        public UserEventLog()
        {
        }
    }
}
