// Replacement for the maker's Alsanor.Foundation.Json (a SimpleJSON-like library): JSONNode wraps a Newtonsoft
// JToken, JSON hands (de)serialising on to Json.NET, honouring the library's own JsonIgnore too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Alsanor.Foundation.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnore : Attribute
    {
    }

    public class JSONNode : IEnumerable<JSONNode>
    {
        public readonly JToken Token;

        public JSONNode(JToken token)
        {
            Token = token ?? JValue.CreateNull();
        }

        // A missing key gives null, as a missing value in the document.
        public JSONNode this[string key]
        {
            get { var t = (Token as JObject)?[key]; return t == null ? null : new JSONNode(t); }
        }

        public static explicit operator int(JSONNode node)
        {
            return node.AsInt();
        }

        // A document wrapped as {"data": ...} gives its content; any other node is itself.
        public JSONNode Unwrap()
        {
            return Token is JObject o && o.Count == 1 && o["data"] != null ? new JSONNode(o["data"]) : this;
        }

        public Dictionary<string, JSONNode> AsDictionary(Func<string, bool> keyFilter = null)
        {
            var result = new Dictionary<string, JSONNode>();
            if (Token is JObject o)
            {
                foreach (var p in o.Properties())
                {
                    if (keyFilter == null || keyFilter(p.Name)) result[p.Name] = new JSONNode(p.Value);
                }
            }
            return result;
        }

        public List<JSONNode> AsCollection()
        {
            return this.ToList();
        }

        public List<JSONNode> GetCollection(string key)
        {
            var node = this[key];
            return node == null ? new List<JSONNode>() : node.AsCollection();
        }

        public string AsString()
        {
            if (Token.Type == JTokenType.Null) return null;
            return Token is JValue v ? Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture) : Token.ToString(Formatting.None);
        }

        public int AsInt()
        {
            return Token.Value<int>();
        }

        public string GetString(string key, string defaultValue = null)
        {
            var node = this[key];
            return node == null || node.Token.Type == JTokenType.Null ? defaultValue : node.AsString();
        }

        public bool AsBoolean()
        {
            return Token.Value<bool>();
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            IEnumerable<JToken> children = Token is JObject o ? o.Properties().Select(p => p.Value) : Token as JArray;
            return (children ?? Enumerable.Empty<JToken>()).Select(t => new JSONNode(t)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return Token.ToString(Formatting.None);
        }
    }

    public static class JSON
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new IgnoringResolver()
        };

        public static JSONNode Deserialize(string json)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return new JSONNode(JToken.ReadFrom(reader));
            }
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        // pretty: indent the output with indentSize times indentChar per level.
        public static string Serialize(object value, bool pretty = false, int indentSize = 1, char indentChar = ' ')
        {
            if (value is JSONNode node) value = node.Token;
            var writer = new System.IO.StringWriter();
            using (var json = new JsonTextWriter(writer) { Formatting = pretty ? Formatting.Indented : Formatting.None, Indentation = indentSize, IndentChar = indentChar })
            {
                JsonSerializer.Create(Settings).Serialize(json, value);
            }
            return writer.ToString();
        }

        private class IgnoringResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttribute<JsonIgnore>() != null) property.Ignored = true;
                return property;
            }
        }
    }
}
