using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dordevel.Ads
{
    // MiniJSON-style reader: Dictionary<string, object>, List<object>, long, double, string, bool or null; null on bad input.
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
                return ToObject(JToken.ReadFrom(reader));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JTokenType.Array:
                    return token.Select(ToObject).ToList();
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
