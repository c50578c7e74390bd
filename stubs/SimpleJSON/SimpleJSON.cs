// Stand-in for Bunny83's SimpleJSON (not served here): JSON.Parse hands the text to System.Text.Json and wraps its nodes with SimpleJSON's reading rules (a missing key gives a node that == null, with Value "" and Count 0).
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        private static readonly JsonDocumentOptions s_options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        // null for an empty text, as SimpleJSON
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            return JSONNode.Wrap(JsonNode.Parse(aJSON, null, s_options));
        }
    }

    public abstract class JSONNode
    {
        /// <summary>
        /// These indexers and Value can only be read here; SimpleJSON also lets them be assigned,
        /// and assigning through a missing key adds it.
        /// </summary>
        public virtual JSONNode this[string aKey] { get { return null; } }
        public virtual JSONNode this[int aIndex] { get { return null; } }
        public virtual string Value { get { return ""; } }
        public virtual int Count { get { return 0; } }

        internal static JSONNode Wrap(JsonNode node)
        {
            if (node == null) return new JSONNull();
            if (node is JsonObject) return new JSONObject((JsonObject)node);
            if (node is JsonArray) return new JSONArray((JsonArray)node);
            return new JSONValue(node.AsValue());
        }

        #region SimpleJSON's null rule: a JSON null and a missing entry equal null
        private static bool IsNull(object o) { return ReferenceEquals(o, null) || o is JSONNull || o is JSONLazyCreator; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool bNullA = IsNull(a), bNullB = IsNull(b);
            if (bNullA && bNullB) return true;
            return !bNullA && a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        /// <summary>
        /// Equality is by reference only, so node == "abc" is false even for a string node holding
        /// "abc"; SimpleJSON's string and number nodes also equal a matching string or number.
        /// </summary>
        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
        public override int GetHashCode() { return base.GetHashCode(); }
        #endregion
    }

    public class JSONObject : JSONNode
    {
        private readonly JsonObject m_pObject;

        internal JSONObject(JsonObject obj) { m_pObject = obj; }

        public override JSONNode this[string aKey]
        {
            get
            {
                JsonNode node;
                if (aKey != null && m_pObject.TryGetPropertyValue(aKey, out node)) return Wrap(node);
                return new JSONLazyCreator();
            }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_pObject.Count) return null;
                return Wrap(m_pObject.ElementAt(aIndex).Value);
            }
        }

        public override int Count { get { return m_pObject.Count; } }
        public override string ToString() { return m_pObject.ToJsonString(); }
    }

    public class JSONArray : JSONNode
    {
        private readonly JsonArray m_pArray;

        internal JSONArray(JsonArray array) { m_pArray = array; }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_pArray.Count) return new JSONLazyCreator();
                return Wrap(m_pArray[aIndex]);
            }
        }

        public override int Count { get { return m_pArray.Count; } }
        public override string ToString() { return m_pArray.ToJsonString(); }
    }

    // a string, number or bool; a number's Value is its text as SimpleJSON prints the double, a bool's "true"/"false"
    public class JSONValue : JSONNode
    {
        private readonly JsonValue m_pValue;

        internal JSONValue(JsonValue value) { m_pValue = value; }

        public override string Value
        {
            get
            {
                JsonElement e = m_pValue.GetValue<JsonElement>();
                switch (e.ValueKind)
                {
                    case JsonValueKind.String: return e.GetString();
                    case JsonValueKind.Number: return e.GetDouble().ToString(CultureInfo.InvariantCulture);
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    default: return e.GetRawText();
                }
            }
        }

        public override string ToString() { return m_pValue.ToJsonString(); }
    }

    public class JSONNull : JSONNode
    {
        public override string Value { get { return "null"; } }
        public override string ToString() { return "null"; }
    }

    // what reading a missing key or index gives: reads as empty all the way down
    public class JSONLazyCreator : JSONNode
    {
        public override JSONNode this[string aKey] { get { return new JSONLazyCreator(); } }
        public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(); } }
        public override string ToString() { return ""; }
    }
}
