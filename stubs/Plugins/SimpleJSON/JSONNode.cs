// Replacement for the SimpleJSON plugin: a read-only JSON node over System.Text.Json, with the members the scripts use.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        private static readonly JSONNode Missing = new JSONNode();
        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly JsonElement element;
        private readonly bool missing;

        private JSONNode()
        {
            missing = true;
        }

        private JSONNode(JsonElement element)
        {
            this.element = element;
        }

        // Empty text gives null, as in SimpleJSON.
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return new JSONNode(document.RootElement.Clone());
            }
        }

        private JsonValueKind Kind
        {
            get { return missing ? JsonValueKind.Undefined : element.ValueKind; }
        }

        // A missing key yields a "missing" node; indexing it again yields another.
        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child;
                if (Kind == JsonValueKind.Object && element.TryGetProperty(aKey, out child))
                {
                    return new JSONNode(child);
                }
                return Missing;
            }
        }

        // Arrays by position; objects by the position of their members, as in SimpleJSON.
        public JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= Count)
                {
                    return Missing;
                }
                if (Kind == JsonValueKind.Array)
                {
                    return new JSONNode(element[aIndex]);
                }
                int i = 0;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    if (i++ == aIndex)
                    {
                        return new JSONNode(property.Value);
                    }
                }
                return Missing;
            }
        }

        public int Count
        {
            get
            {
                switch (Kind)
                {
                    case JsonValueKind.Array:
                        return element.GetArrayLength();
                    case JsonValueKind.Object:
                        int count = 0;
                        foreach (JsonProperty property in element.EnumerateObject())
                        {
                            count++;
                        }
                        return count;
                    default:
                        return 0;
                }
            }
        }

        // The text of a string, number or boolean; empty for anything else.
        public string Value
        {
            get
            {
                switch (Kind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Number:
                        return element.GetRawText();
                    case JsonValueKind.True:
                        return "true";
                    case JsonValueKind.False:
                        return "false";
                    default:
                        return "";
                }
            }
        }

        // Numbers may be written as numbers or as strings; anything unreadable is 0.
        public double AsDouble
        {
            get
            {
                switch (Kind)
                {
                    case JsonValueKind.Number:
                        return element.GetDouble();
                    case JsonValueKind.String:
                        double d;
                        return double.TryParse(element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
                    case JsonValueKind.True:
                        return 1;
                    default:
                        return 0;
                }
            }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        // True for a missing key and for JSON null.
        public bool IsNull()
        {
            return Kind == JsonValueKind.Undefined || Kind == JsonValueKind.Null;
        }

        // Compact JSON; empty for a missing key.
        public override string ToString()
        {
            return missing ? "" : JsonSerializer.Serialize(element, WriteOptions);
        }

        // Null for a missing key or JSON null, else the value text.
        public static implicit operator string(JSONNode d)
        {
            return ReferenceEquals(d, null) || d.IsNull() ? null : d.Value;
        }

        // A missing key or JSON null equals null, "null" and ""; a value equals the string of its text.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            string text = b as string;
            JSONNode node = b as JSONNode;
            if (ReferenceEquals(a, null) || a.IsNull())
            {
                return b == null || text == "null" || text == "" || (!ReferenceEquals(node, null) && node.IsNull());
            }
            if (text != null)
            {
                JsonValueKind kind = a.Kind;
                return kind != JsonValueKind.Object && kind != JsonValueKind.Array && a.Value == text;
            }
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return IsNull() ? 0 : ToString().GetHashCode();
        }
    }
}
