// Stand-in for the global JSONObject/JSONArray/JSONValue JSON API (Parse, GetArray, indexers, .Str/.Obj): parsing handed to Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>A parsed JSON object. Parse gives null for text that is not a JSON object.</summary>
public class JSONObject
{
    private readonly JObject _object;

    private JSONObject(JObject obj)
    {
        _object = obj;
    }

    public static JSONObject Parse(string jsonString)
    {
        if (string.IsNullOrEmpty(jsonString))
        {
            return null;
        }

        try
        {
            using (var reader = new JsonTextReader(new StringReader(jsonString.TrimStart('\uFEFF'))))
            {
                reader.DateParseHandling = DateParseHandling.None;
                var token = JToken.ReadFrom(reader);
                var obj = token as JObject;
                return obj != null ? new JSONObject(obj) : null;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>The value under the key, or null if the key is missing.</summary>
    public JSONValue this[string key]
    {
        get
        {
            JToken token;
            return _object.TryGetValue(key, out token) ? new JSONValue(token) : null;
        }
    }

    /// <summary>The array under the key, or null if the key is missing or not an array.</summary>
    public JSONArray GetArray(string key)
    {
        JToken token;
        if (_object.TryGetValue(key, out token) && token is JArray array)
        {
            return new JSONArray(array);
        }
        return null;
    }

    internal static JSONObject Wrap(JObject obj)
    {
        return new JSONObject(obj);
    }

    public override string ToString()
    {
        return _object.ToString(Formatting.None);
    }
}

/// <summary>A JSON array.</summary>
public class JSONArray
{
    private readonly JArray _array;

    internal JSONArray(JArray array)
    {
        _array = array;
    }

    public int Length
    {
        get { return _array.Count; }
    }

    public JSONValue this[int index]
    {
        get { return new JSONValue(_array[index]); }
    }

    public override string ToString()
    {
        return _array.ToString(Formatting.None);
    }
}

/// <summary>One JSON value: Str for a string, Obj for an object (null for other kinds).</summary>
public class JSONValue
{
    private readonly JToken _token;

    internal JSONValue(JToken token)
    {
        _token = token;
    }

    public string Str
    {
        get { return _token.Type == JTokenType.String ? (string)_token : null; }
    }

    public JSONObject Obj
    {
        get { return _token is JObject obj ? JSONObject.Wrap(obj) : null; }
    }

    public override string ToString()
    {
        return _token.ToString(Formatting.None);
    }
}
