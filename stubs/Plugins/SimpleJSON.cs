// Stands in for the SimpleJSON plug-in (JSON.Parse and JSONNode): a plain stand-in that parses
// with System.Text.Json into its own node tree. A missing key or index, and text that is no JSON,
// give an empty node, never null and never an exception.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return new JSONNode();
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text)) return JSONNode.From(doc.RootElement);
            }
            catch (JsonException) { return new JSONNode(); }
        }
    }

    public class JSONNode
    {
        private enum Kind { Empty, Object, Array, String, Number, Bool, Null }

        private Kind kind;
        private string text;                          // a string's text, a number as written, "true"/"false"
        private List<string> keys;                    // an object's keys in order
        private Dictionary<string, JSONNode> fields;  // an object's members (the last of a repeated key)
        private List<JSONNode> items;                 // an array's items

        internal static JSONNode From(JsonElement e)
        {
            var n = new JSONNode();
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    n.kind = Kind.Object; n.keys = new List<string>(); n.fields = new Dictionary<string, JSONNode>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        if (!n.fields.ContainsKey(p.Name)) n.keys.Add(p.Name);
                        n.fields[p.Name] = From(p.Value);
                    }
                    break;
                case JsonValueKind.Array:
                    n.kind = Kind.Array; n.items = new List<JSONNode>();
                    foreach (JsonElement item in e.EnumerateArray()) n.items.Add(From(item));
                    break;
                case JsonValueKind.String: n.kind = Kind.String; n.text = e.GetString(); break;
                case JsonValueKind.Number: n.kind = Kind.Number; n.text = e.GetRawText(); break;
                case JsonValueKind.True: n.kind = Kind.Bool; n.text = "true"; break;
                case JsonValueKind.False: n.kind = Kind.Bool; n.text = "false"; break;
                default: n.kind = Kind.Null; break;
            }
            return n;
        }

        public JSONNode this[string key]
        {
            get { return kind == Kind.Object && key != null && fields.TryGetValue(key, out JSONNode n) ? n : new JSONNode(); }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) return new JSONNode();
                return kind == Kind.Array ? items[index] : fields[keys[index]];
            }
        }

        public int Count
        {
            get { return kind == Kind.Array ? items.Count : kind == Kind.Object ? keys.Count : 0; }
        }

        public string Value
        {
            get { return kind == Kind.String || kind == Kind.Number || kind == Kind.Bool ? text : ""; }
        }

        public bool AsBool
        {
            get
            {
                if (kind == Kind.Bool || kind == Kind.String) return bool.TryParse(text.Trim(), out bool b) && b;
                if (kind == Kind.Number) return AsDouble() != 0;
                return false;
            }
        }

        public int AsInt
        {
            get
            {
                double d = AsDouble();
                return d >= int.MaxValue ? int.MaxValue : d <= int.MinValue ? int.MinValue : (int)d;
            }
        }

        private double AsDouble()
        {
            if (kind != Kind.Number && kind != Kind.String) return 0;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        }

        // The JSON text: a string keeps its quotes, a bool prints true or false, containers are compact.
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (kind)
            {
                case Kind.Object:
                    sb.Append('{');
                    for (int i = 0; i < keys.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Quote(sb, keys[i]);
                        sb.Append(':');
                        fields[keys[i]].Write(sb);
                    }
                    sb.Append('}');
                    break;
                case Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        items[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case Kind.String: Quote(sb, text); break;
                case Kind.Number:
                case Kind.Bool: sb.Append(text); break;
                case Kind.Null: sb.Append("null"); break;
            }
        }

        private static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s)
        {
            var n = new JSONNode();
            if (s == null) n.kind = Kind.Null;
            else { n.kind = Kind.String; n.text = s; }
            return n;
        }

        public static implicit operator string(JSONNode n) { return n == null ? null : n.Value; }

        public static implicit operator int(JSONNode n) { return n == null ? 0 : n.AsInt; }
    }
}
