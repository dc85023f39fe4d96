/*
 * Kinds of analytics record; GameEventLog and PaymentLog set GameEvent and Payment themselves.
 */
namespace Assets.Dranolio.PanAnalytics.Models
{
    public enum LogTypes
    {
        SessionStart,
        SessionEnd,
        UserStart,
        UserEvent,
        Referrer,
        Progress,
        Payment,
        GameEvent
    }
}
