/*
 * Analytics log of type Progress carrying one progress value, stamped with the in-app second count
 * passed as on.
 */
using System;

namespace Assets.Dranolio.PanAnalytics.Models
{
    public class ProgressLog : AnalyticsLog
    {
        public ProgressLog(int on, int progress)
            : base(on, LogTypes.Progress)
        {
            Progress = progress;
        }

        public ProgressLog()
        {
        }

        public int Progress;
    }
}
