// Stand-in for the SRF plugin's MiniJSON helper, handed on to Newtonsoft.Json: objects decode to
// Dictionary<string, object>, arrays to List<object>, whole numbers to int (long when too large),
// other numbers to float. Text that is not JSON decodes to null; text outside ASCII encodes as \u escapes.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SRF
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try { return Decode(JToken.Parse(json)); }
            catch (JsonException) { return null; }
        }

        public static string Serialize(object obj) { return JsonConvert.SerializeObject(obj, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii }); }

        static object Decode(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Decode(p.Value));
                case JTokenType.Array: return token.Select(Decode).ToList();
                case JTokenType.Integer: var n = (long)token; return n >= int.MinValue && n <= int.MaxValue ? (object)(int)n : n;
                case JTokenType.Float: return (float)token;
                default: return ((JValue)token).Value;
            }
        }
    }
}
