// Stand-in for OneSignal's OneSignalPush.MiniJSON.Json: Deserialize/Serialize handed to Newtonsoft.Json (see MiniJsonCore).
namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        /// <summary>Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, bool, string or null.</summary>
        public static object Deserialize(string json)
        {
            return MiniJsonCore.Deserialize(json);
        }

        public static string Serialize(object obj)
        {
            return MiniJsonCore.Serialize(obj);
        }
    }
}
