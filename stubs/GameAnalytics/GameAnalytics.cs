// Stand-in for the GameAnalytics SDK: the scripts only import its namespace, so it holds just the SDK's entry class, empty.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
    }
}
