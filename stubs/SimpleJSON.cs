// Small replacement for the SimpleJSON library (not served here): the members WithdrawHandeler
// calls, handing the JSON work to System.Text.Json.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        protected readonly JsonNode node;

        protected JSONNode(JsonNode node)
        {
            this.node = node;
        }

        public JSONNode this[string key] => new JSONNode(node is JsonObject jsonObject ? jsonObject[key] : null);

        public void Add(string key, string value)
        {
            ((JsonObject)node).Add(key, value);
        }

        public static JSONNode Parse(string json)
        {
            return new JSONNode(JsonNode.Parse(json));
        }

        public override string ToString()
        {
            return node?.ToJsonString() ?? string.Empty;
        }

        /// <summary>A number or a string node equals the number it reads as.</summary>
        public static bool operator ==(JSONNode a, int b)
        {
            return a?.node is JsonValue value && value.ToString() == b.ToString();
        }

        public static bool operator !=(JSONNode a, int b)
        {
            return !(a == b);
        }
    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JsonObject())
        {
        }
    }
}
