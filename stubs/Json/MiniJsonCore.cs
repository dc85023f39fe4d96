// Stand-in for the MiniJSON parser/writer shared by the MiniJSON, Facebook and OneSignal copies: hands the work to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// MiniJSON's value model on top of Newtonsoft.Json: objects become Dictionary&lt;string, object&gt;, arrays
/// List&lt;object&gt;, whole numbers long, other numbers double, plus bool, string and null.
/// Malformed text gives null, as MiniJSON does.
/// </summary>
internal static class MiniJsonCore
{
    public static object Deserialize(string json)
    {
        if (json == null)
        {
            return null;
        }

        try
        {
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                var token = JToken.ReadFrom(reader);
                return ToPlain(token);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string Serialize(object value)
    {
        return JsonConvert.SerializeObject(value, Formatting.None);
    }

    internal static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var dict = new Dictionary<string, object>();
                foreach (var property in ((JObject)token).Properties())
                {
                    dict[property.Name] = ToPlain(property.Value);
                }
                return dict;
            case JTokenType.Array:
                var list = new List<object>();
                foreach (var item in (JArray)token)
                {
                    list.Add(ToPlain(item));
                }
                return list;
            case JTokenType.Integer:
                var raw = ((JValue)token).Value;
                if (raw is BigInteger big)
                {
                    return (double)big;
                }
                return Convert.ToInt64(raw);
            case JTokenType.Float:
                return Convert.ToDouble(((JValue)token).Value);
            case JTokenType.Boolean:
                return (bool)((JValue)token).Value;
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return ((JValue)token).Value?.ToString();
        }
    }
}
