// Stand-in for the SimpleJSON script: parses JSON text into a tree of JSONNode (objects, arrays, values).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[int index] => null;
        public virtual JSONNode this[string key] => null;
        public virtual int Count => 0;
        public virtual IEnumerable<string> Keys => Array.Empty<string>();
        public virtual string Value => "";
        public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (int)d : 0;
        public override string ToString() => Value;
    }

    public class JSONObject : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> Items = new Dictionary<string, JSONNode>();
        /// <summary>
        /// A missing key gives plain null here, so chained lookups such as node["a"]["b"] throw
        /// NullReferenceException. SimpleJSON instead returns a lazy placeholder node that compares
        /// equal to null and reads as an empty value.
        /// </summary>
        public override JSONNode this[string key] => Items.TryGetValue(key, out var node) ? node : null;
        public override int Count => Items.Count;
        public override IEnumerable<string> Keys => Items.Keys;
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> Items = new List<JSONNode>();
        /// <summary>
        /// An index outside the list gives null here too, where SimpleJSON returns the same lazy
        /// placeholder.
        /// </summary>
        public override JSONNode this[int index] => index >= 0 && index < Items.Count ? Items[index] : null;
        public override int Count => Items.Count;
    }

    // A string, number, true, false or null, kept as its text.
    public class JSONValue : JSONNode
    {
        readonly string _value;
        public JSONValue(string value) { _value = value; }
        public override string Value => _value;
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            int i = 0;
            var node = ParseValue(json, ref i);
            SkipSpace(json, ref i);
            if (i < json.Length) throw new FormatException("JSON: unexpected text at " + i);
            return node;
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static void Expect(string s, ref int i, char c)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length || s[i] != c) throw new FormatException("JSON: expected '" + c + "' at " + i);
            i++;
        }

        static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            switch (s[i])
            {
                case '{':
                    var obj = new JSONObject();
                    i++;
                    SkipSpace(s, ref i);
                    if (s[i] == '}') { i++; return obj; }
                    while (true)
                    {
                        SkipSpace(s, ref i);
                        string key = ParseString(s, ref i);
                        Expect(s, ref i, ':');
                        obj.Items[key] = ParseValue(s, ref i);
                        SkipSpace(s, ref i);
                        if (i < s.Length && s[i] == ',') { i++; continue; }
                        Expect(s, ref i, '}');
                        return obj;
                    }
                case '[':
                    var arr = new JSONArray();
                    i++;
                    SkipSpace(s, ref i);
                    if (s[i] == ']') { i++; return arr; }
                    while (true)
                    {
                        arr.Items.Add(ParseValue(s, ref i));
                        SkipSpace(s, ref i);
                        if (i < s.Length && s[i] == ',') { i++; continue; }
                        Expect(s, ref i, ']');
                        return arr;
                    }
                case '"':
                    return new JSONValue(ParseString(s, ref i));
                default:
                    int start = i;
                    while (i < s.Length && s[i] != ',' && s[i] != '}' && s[i] != ']' && !char.IsWhiteSpace(s[i])) i++;
                    if (i == start) throw new FormatException("JSON: unexpected '" + s[i] + "' at " + i);
                    return new JSONValue(s.Substring(start, i - start));
            }
        }

        static string ParseString(string s, ref int i)
        {
            if (s[i] != '"') throw new FormatException("JSON: expected string at " + i);
            i++;
            var sb = new StringBuilder();
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                    default: sb.Append(c); break;
                }
            }
            i++;
            return sb.ToString();
        }
    }
}
