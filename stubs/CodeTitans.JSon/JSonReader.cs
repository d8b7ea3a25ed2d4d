// Stand-in for the CodeTitans JSON library (JSonReader, IJSonObject; not available here): parses with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace CodeTitans.JSon
{
    /// <summary>A parsed JSON value: object, array, string, number, bool or null.</summary>
    public interface IJSonObject
    {
        IJSonObject this[string name] { get; }
        IJSonObject this[int index] { get; }
        bool Contains(string name);
        ICollection<string> Names { get; }
        IEnumerable<IJSonObject> ArrayItems { get; }
        int Count { get; }
        bool IsArray { get; }
        string StringValue { get; }
        int Int32Value { get; }
        float SingleValue { get; }
        double DoubleValue { get; }
    }

    /// <summary>Thrown when the text is not valid JSON.</summary>
    public class JSonReaderException : Exception
    {
        public JSonReaderException(string message, Exception inner) : base(message, inner) { }
    }

    public class JSonReader
    {
        /// <summary>Parses the JSON text; throws JSonReaderException when it is malformed.</summary>
        public IJSonObject ReadAsJSonObject(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text ?? string.Empty))
                    return new JSonObject(doc.RootElement.Clone());
            }
            catch (JsonException e)
            {
                throw new JSonReaderException("Invalid JSON text: " + e.Message, e);
            }
        }
    }

    internal class JSonObject : IJSonObject
    {
        private readonly JsonElement e;

        public JSonObject(JsonElement element) { e = element; }

        /// <summary>Value of the member; a missing member throws KeyNotFoundException.</summary>
        public IJSonObject this[string name]
        {
            get
            {
                JsonElement v;
                if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(name, out v))
                    throw new KeyNotFoundException("JSON member not found: " + name);
                return new JSonObject(v);
            }
        }

        public IJSonObject this[int index] { get { return new JSonObject(e[index]); } }

        public bool Contains(string name)
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out v);
        }

        public ICollection<string> Names
        {
            get
            {
                List<string> names = new List<string>();
                if (e.ValueKind == JsonValueKind.Object)
                    foreach (JsonProperty p in e.EnumerateObject())
                        names.Add(p.Name);
                return names;
            }
        }

        public IEnumerable<IJSonObject> ArrayItems
        {
            get
            {
                List<IJSonObject> items = new List<IJSonObject>();
                foreach (JsonElement v in e.EnumerateArray())
                    items.Add(new JSonObject(v));
                return items;
            }
        }

        /// <summary>Number of array items or object members (0 for a plain value).</summary>
        public int Count
        {
            get
            {
                if (e.ValueKind == JsonValueKind.Array) return e.GetArrayLength();
                if (e.ValueKind == JsonValueKind.Object) return Names.Count;
                return 0;
            }
        }

        public bool IsArray { get { return e.ValueKind == JsonValueKind.Array; } }

        /// <summary>A string's value, a null's null, anything else its JSON text (so a number gives "12").</summary>
        public string StringValue
        {
            get
            {
                if (e.ValueKind == JsonValueKind.String) return e.GetString();
                if (e.ValueKind == JsonValueKind.Null) return null;
                return e.GetRawText();
            }
        }

        // Numbers read from a number or from a numeric string ("123"); anything else throws.
        public int Int32Value { get { return e.ValueKind == JsonValueKind.String ? int.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetInt32(); } }
        public float SingleValue { get { return (float)DoubleValue; } }
        public double DoubleValue { get { return e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(); } }

        /// <summary>The JSON text of this value.</summary>
        public override string ToString() { return e.GetRawText(); }
    }
}
