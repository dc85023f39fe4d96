using System;
using System.Collections.Generic;

namespace Assets.Dranolio.PanAnalytics.Models
{
    /// <summary>
    /// The logs sent to the analytics server in one request.
    /// </summary>
    public class AnalyticsLogPackage
    {
        public List<AnalyticsLog> Logs;
        /// <summary>
        /// The id the server gave this user; 0 until it has given one.
        /// </summary>
        public int UserId;
        /// <summary>
        /// Play seconds when the package was queued, plus the time it waited offline.
        /// </summary>
        public int On;
        /// <summary>
        /// When the package was stored offline (UTC), null if it never was.
        /// </summary>
        public DateTime? COn;
        /// <summary>
        /// Sent only while the user has no id.
        /// </summary>
        public DeviceDetails DeviceInfo;

        public AnalyticsLogPackage(List<AnalyticsLog> logs, int userId, DeviceDetails deviceInfo)
        {
            Logs = logs;
            UserId = userId;
            DeviceInfo = deviceInfo;
        }

        public AnalyticsLogPackage()
        {
        }
    }
}
