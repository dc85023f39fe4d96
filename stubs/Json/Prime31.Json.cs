// Stand-in for Prime31's Prime31.Json: encode/decode of objects handed to Newtonsoft.Json.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Prime31
{
    public static class Json
    {
        /// <summary>Writes the object's public fields and properties as JSON.</summary>
        public static string encode(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }

        /// <summary>
        /// Reads JSON into a T, each object as the class encode wrote it from; malformed or empty text gives default(T)
        /// (null for classes).
        /// </summary>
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
                    DateParseHandling = DateParseHandling.None,
                    Converters = { new DerivedClassConverter() }
                });
            }
            catch (JsonException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Reads an object declared as a class that others derive from as the one of them (or itself) whose members
        /// hold all the object's keys with the fewest left over: encode writes no type names, only the fields.
        /// </summary>
        private sealed class DerivedClassConverter : JsonConverter
        {
            private static readonly ConcurrentDictionary<Type, Type[]> s_Derived = new ConcurrentDictionary<Type, Type[]>();

            public override bool CanWrite
            {
                get { return false; }
            }

            public override bool CanConvert(Type objectType)
            {
                return Derived(objectType).Length > 0;
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                JObject json = JObject.Load(reader);
                Type best = objectType;
                int fewest = int.MaxValue;
                foreach (Type type in Derived(objectType).Append(objectType))
                {
                    var contract = serializer.ContractResolver.ResolveContract(type) as JsonObjectContract;
                    if (contract == null || !json.Properties().All(p => contract.Properties.GetClosestMatchProperty(p.Name) != null)) continue;
                    if (contract.Properties.Count < fewest)
                    {
                        best = type;
                        fewest = contract.Properties.Count;
                    }
                }
                object value = Activator.CreateInstance(best, true);
                serializer.Populate(json.CreateReader(), value);
                return value;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            private static Type[] Derived(Type type)
            {
                return s_Derived.GetOrAdd(type, t => !t.IsClass || t.IsSealed || t == typeof(object) || t.Assembly.IsDynamic
                    || typeof(System.Collections.IEnumerable).IsAssignableFrom(t)
                    ? Type.EmptyTypes
                    : t.Assembly.GetTypes().Where(d => d.IsSubclassOf(t) && !d.IsAbstract && d.GetConstructor(Type.EmptyTypes) != null).ToArray());
            }
        }
    }
}
