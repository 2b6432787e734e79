// Stand-in for the MiniJSON script, handed on to Newtonsoft.Json: objects decode to Hashtable,
// arrays to ArrayList, numbers to double; text that does not parse decodes to null.
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
    public static string jsonEncode(object json) => JsonConvert.SerializeObject(json);

    public static object jsonDecode(string json)
    {
        try { return Convert(JToken.Parse(json)); }
        catch (JsonException) { return null; }
    }

    static object Convert(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var table = new Hashtable();
                foreach (JProperty p in ((JObject)token).Properties()) table[p.Name] = Convert(p.Value);
                return table;
            case JTokenType.Array:
                var list = new ArrayList();
                foreach (JToken t in (JArray)token) list.Add(Convert(t));
                return list;
            case JTokenType.Integer:
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Boolean:
                return token.Value<bool>();
            case JTokenType.Null:
                return null;
            default:
                return token.Value<string>();
        }
    }
}
