/*
 * Wraps System.Text.Json in a forgiving, read-only JSON tree. Parse clones the root element so
 * nodes stay usable after the JsonDocument is disposed. Reading a missing key, an out-of-range
 * index or a non-container gives a node with no element instead of throwing, so chains like
 * node["a"][0]["b"] need no checks. Value, AsInt and the string conversion then read such empty
 * nodes as "" or 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Calmezo.SimpleJSON
{
    /// <summary>
    /// A parsed JSON value. Reading a key or index that is not there gives an empty node, whose
    /// Value is "".
    /// </summary>
    public class JSONNode
    {
        /// <summary>
        /// Null means the value is missing. A JSON null is a present element of kind Null, which
        /// Value also reads as "".
        /// </summary>
        private readonly JsonElement? element;

        internal JSONNode(JsonElement? element)
        {
            this.element = element;
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                // Only objects are searched; on an array, a scalar or an empty node, every key
                // gives an empty node.
                if (element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(key, out child))
                {
                    return new JSONNode(child);
                }
                return new JSONNode(null);
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                // A negative or past-the-end index, or a node that is not an array, gives an empty
                // node.
                if (element?.ValueKind == JsonValueKind.Array && index >= 0 && index < element.Value.GetArrayLength())
                {
                    return new JSONNode(element.Value[index]);
                }
                return new JSONNode(null);
            }
        }

        public int Count
        {
            get
            {
                if (element?.ValueKind == JsonValueKind.Array)
                {
                    return element.Value.GetArrayLength();
                }
                if (element?.ValueKind == JsonValueKind.Object)
                {
                    // Counts an object's properties by enumerating them. Scalars and empty nodes
                    // count 0.
                    return element.Value.EnumerateObject().Count();
                }
                return 0;
            }
        }

        /// <summary>A string as it is, any other value as its JSON text, a missing one as "".</summary>
        public string Value
        {
            get
            {
                if (element == null || element.Value.ValueKind == JsonValueKind.Null)
                {
                    return "";
                }
                // A string gives its text without quotes; anything else gives its raw JSON: 12 →
                // "12", true → "true".
                return element.Value.ValueKind == JsonValueKind.String ? element.Value.GetString() : element.Value.GetRawText();
            }
        }

        public int AsInt
        {
            get
            {
                double value;
                // Parses Value as a double and truncates it: 3.9 → 3, the string "42" → 42, and
                // true, "abc" or a missing value → 0.
                return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? (int)value : 0;
            }
        }

        public static implicit operator string(JSONNode node)
        {
            // A null reference converts to null, while an empty node converts to "".
            return node == null ? null : node.Value;
        }

        public override string ToString()
        {
            // Unlike Value, this keeps a string's quotes, and a JSON null prints as "null".
            return element == null ? "" : element.Value.GetRawText();
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            // Invalid text makes Parse throw. Clone is needed because the document is disposed
            // when the using block ends.
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return new JSONNode(document.RootElement.Clone());
            }
        }
    }
}

namespace SimpleJSON
{
    /// <summary>Desafiado.cs imports this namespace; the parser the game uses is Calmezo.SimpleJSON.</summary>
    internal static class Unused { }
}

namespace CalmezoMisc
{
    /// <summary>Roleta.cs imports this namespace and uses nothing from it.</summary>
    internal static class Unused { }
}
