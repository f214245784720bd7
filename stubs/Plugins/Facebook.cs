// Stands in for the Facebook SDK for Unity: Facebook.Unity (FB), Facebook.Unity.Settings (FacebookSettings)
// and Facebook.MiniJSON (Json). Nobody logs in; no app is set up; Json is a real parser (System.Text.Json).
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn { get { return false; } }
    }
}

namespace Facebook.Unity.Settings
{
    public class FacebookSettings
    {
        // The SDK's app id when none is set up.
        public static string AppId { get { return "0"; } }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // As MiniJSON: objects are Dictionary<string, object>, arrays List<object>, integers long, other numbers
        // double; null for null or invalid text.
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Value(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Value(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = Value(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(Value(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l))
                        return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
