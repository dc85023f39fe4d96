namespace Assets.Dranolio.PanAnalytics.Models
{
    /// <summary>
    /// The analytics server's answer: whether it took the package, and the user's id.
    /// </summary>
    public class AnalyticsResponse
    {
        public bool Success;
        public int UserId;
    }
}
