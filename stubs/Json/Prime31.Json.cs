// Stand-in for Prime31's Prime31.Json: encode/decode of objects handed to Newtonsoft.Json.
using Newtonsoft.Json;

namespace Prime31
{
    public static class Json
    {
        /// <summary>Writes the object's public fields and properties as JSON.</summary>
        public static string encode(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }

        /// <summary>Reads JSON into a T; malformed or empty text gives default(T) (null for classes).</summary>
        public static T decode<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
                {
                    DateParseHandling = DateParseHandling.None
                });
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }
}
