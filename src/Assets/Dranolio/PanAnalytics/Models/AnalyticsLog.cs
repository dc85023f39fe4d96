namespace Assets.Dranolio.PanAnalytics.Models
{
    /// <summary>
    /// One analytics record: what happened (Type) and when (On, seconds of play counted by PanAnalytics).
    /// </summary>
    public class AnalyticsLog
    {
        public int On;
        public LogTypes Type;

        public AnalyticsLog(int on, LogTypes type)
        {
            On = on;
            Type = type;
        }

        public AnalyticsLog()
        {
        }
    }
}
