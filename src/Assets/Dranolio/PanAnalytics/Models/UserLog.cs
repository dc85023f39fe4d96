/*
 * Analytics log of type UserStart that records a user name, stamped with the in-app second count
 * on.
 */
namespace Assets.Dranolio.PanAnalytics.Models
{
    public class UserLog : AnalyticsLog
    {
        public UserLog(int on, string userName)
            : base(on, LogTypes.UserStart)
        {
            UserName = userName;
        }

        public UserLog()
        {
        }

        public string UserName;
    }
}
