/*
 * An analytics game event: its constructor tags it LogTypes.GameEvent and stores the event id with
 * its named parameter values.
 */
using System.Collections.Generic;

namespace Assets.Dranolio.PanAnalytics.Models
{
    public class GameEventLog : AnalyticsLog
    {
        public GameEventLog(int on, string eventId, Dictionary<string, object> parameters)
            : base(on, LogTypes.GameEvent)
        {
            EventId = eventId;
            Parameters = parameters;
        }

        /// <summary>
        /// Leaves Type at its default, SessionStart.
        /// </summary>
        public GameEventLog()
        {
        }

        public string EventId;
        public Dictionary<string, object> Parameters;
    }
}
