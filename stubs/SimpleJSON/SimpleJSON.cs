// A replacement of the SimpleJSON library, written from its callers in src/ (SaveGame, Character,
// QuestManager, UICrafting, UIVending, GunbuckCounterTextSource, UIQuestSelector, LocalizableText).
// Only what they use is here. Values are kept as strings, as the callers expect
// (SaveGame stores gunbucks as "5"). The binary tags come from src/SimpleJSON/JSONBinaryTag.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    /// <summary>Any JSON value: an object (JSONClass), an array (JSONArray) or a value (JSONData).</summary>
    public abstract class JSONNode
    {
        // ---- tree access ----

        /// <summary>Child by key. A missing key gives a node that is == null and that creates the
        /// key (as an object) in this node when something is assigned into it.</summary>
        public virtual JSONNode this[string key]
        {
            get { return new JSONLazy(this, key); }
            set { }
        }

        /// <summary>Number of children (0 for values and missing nodes).</summary>
        public virtual int Count { get { return 0; } }

        /// <summary>Adds (or replaces) a child; only objects and arrays keep it.</summary>
        public virtual void Add(string key, JSONNode item) { }

        /// <summary>Removes a child by key; does nothing if absent.</summary>
        public virtual void Remove(string key) { }

        // The text of a value node; null for a missing node or a JSON null, "" for objects and arrays.
        internal virtual string Value { get { return ""; } }

        // True for the missing-key node and for a JSON null: these compare equal to null.
        internal virtual bool IsNull { get { return false; } }

        // ---- conversions ----

        public int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                double d;
                if (!double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || double.IsNaN(d)) return 0;
                return d >= int.MaxValue ? int.MaxValue : d <= int.MinValue ? int.MinValue : (int)d;
            }
        }

        public float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
        }

        /// <summary>This node as an array; an empty array if it is not one.</summary>
        public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }

        /// <summary>This node as an object; an empty object if it is not one.</summary>
        public JSONClass AsObject { get { return this as JSONClass ?? new JSONClass(); } }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }

        public static implicit operator string(JSONNode n) { return ReferenceEquals(n, null) ? null : n.Value; }

        // ---- equality: a missing node equals null ----

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            JSONNode bn = b as JSONNode;
            bool bNull = ReferenceEquals(b, null) || (!ReferenceEquals(bn, null) && bn.IsNull);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj) { return this == obj; }

        public override int GetHashCode() { return base.GetHashCode(); }

        // ---- text ----

        /// <summary>Compact JSON text: a value is quoted and escaped ("abc" gives "\"abc\""),
        /// objects and arrays are JSON text, a missing node is "".</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, -1);
            return sb.ToString();
        }

        // Appends this node's JSON; indent < 0 is compact, otherwise the current indent level.
        internal abstract void Write(StringBuilder sb, int indent);

        internal static void Quote(StringBuilder sb, string s)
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

        internal static void NewLine(StringBuilder sb, int indent)
        {
            if (indent < 0) return;
            sb.Append('\n').Append(' ', indent * 2);
        }

        public static JSONNode Parse(string json) { return new JSONParser(json).ParseDocument(); }

        public static JSONNode LoadFromTextFile(string path) { return Parse(File.ReadAllText(path, Encoding.UTF8)); }

        /// <summary>Writes indented JSON text, creating the folder if it does not exist.</summary>
        public void SaveToTextFile(string path)
        {
            CreateFolderFor(path);
            StringBuilder sb = new StringBuilder();
            Write(sb, 0);
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        // ---- binary ----

        internal abstract void Serialize(BinaryWriter w);

        internal static JSONNode Deserialize(BinaryReader r)
        {
            JSONBinaryTag tag = (JSONBinaryTag)r.ReadByte();
            switch (tag)
            {
                case JSONBinaryTag.Array:
                {
                    JSONArray a = new JSONArray();
                    for (int n = r.ReadInt32(); n > 0; n--) a.Add(null, Deserialize(r));
                    return a;
                }
                case JSONBinaryTag.Class:
                {
                    JSONClass o = new JSONClass();
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        string key = r.ReadString();
                        o.Add(key, Deserialize(r));
                    }
                    return o;
                }
                case JSONBinaryTag.Value: return new JSONData(r.ReadString());
                case JSONBinaryTag.IntValue: return new JSONData(r.ReadInt32().ToString(CultureInfo.InvariantCulture));
                case JSONBinaryTag.DoubleValue: return new JSONData(r.ReadDouble().ToString("R", CultureInfo.InvariantCulture));
                case JSONBinaryTag.BoolValue: return new JSONData(r.ReadBoolean() ? "true" : "false");
                case JSONBinaryTag.FloatValue: return new JSONData(r.ReadSingle().ToString("R", CultureInfo.InvariantCulture));
                default: throw new FormatException("SimpleJSON: unknown binary tag " + (int)tag);
            }
        }

        public static JSONNode LoadFromFile(string path)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(path), Encoding.UTF8))
                return Deserialize(r);
        }

        /// <summary>Writes the tree in the tagged binary form, creating the folder if needed.</summary>
        public void SaveToFile(string path)
        {
            CreateFolderFor(path);
            using (BinaryWriter w = new BinaryWriter(File.Create(path), Encoding.UTF8))
                Serialize(w);
        }

        static void CreateFolderFor(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        }
    }

    /// <summary>An object: keys in insertion order.</summary>
    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly Dictionary<string, JSONNode> m_items = new Dictionary<string, JSONNode>();
        readonly List<string> m_keys = new List<string>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode n;
                return key != null && m_items.TryGetValue(key, out n) ? n : new JSONLazy(this, key);
            }
            set { Add(key, value); }
        }

        public override int Count { get { return m_keys.Count; } }

        public override void Add(string key, JSONNode item)
        {
            if (key == null) key = Guid.NewGuid().ToString();
            if (ReferenceEquals(item, null)) item = new JSONData(null);
            if (!m_items.ContainsKey(key)) m_keys.Add(key);
            m_items[key] = item;
        }

        public override void Remove(string key)
        {
            if (key != null && m_items.Remove(key)) m_keys.Remove(key);
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (string k in m_keys.ToArray()) yield return new KeyValuePair<string, JSONNode>(k, m_items[k]);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal override void Write(StringBuilder sb, int indent)
        {
            sb.Append('{');
            int inner = indent < 0 ? -1 : indent + 1;
            for (int i = 0; i < m_keys.Count; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, inner);
                Quote(sb, m_keys[i]);
                sb.Append(indent < 0 ? ":" : ": ");
                m_items[m_keys[i]].Write(sb, inner);
            }
            if (m_keys.Count > 0) NewLine(sb, indent);
            sb.Append('}');
        }

        internal override void Serialize(BinaryWriter w)
        {
            w.Write((byte)JSONBinaryTag.Class);
            w.Write(m_keys.Count);
            foreach (string k in m_keys)
            {
                w.Write(k);
                m_items[k].Serialize(w);
            }
        }
    }

    /// <summary>An array; foreach yields its elements as JSONNode (or string, via the implicit cast).</summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        readonly List<JSONNode> m_list = new List<JSONNode>();

        public override int Count { get { return m_list.Count; } }

        /// <summary>Appends the item; the key is ignored.</summary>
        public override void Add(string key, JSONNode item)
        {
            m_list.Add(ReferenceEquals(item, null) ? new JSONData(null) : item);
        }

        public IEnumerator<JSONNode> GetEnumerator() { return ((IEnumerable<JSONNode>)m_list.ToArray()).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal override void Write(StringBuilder sb, int indent)
        {
            sb.Append('[');
            int inner = indent < 0 ? -1 : indent + 1;
            for (int i = 0; i < m_list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, inner);
                m_list[i].Write(sb, inner);
            }
            if (m_list.Count > 0) NewLine(sb, indent);
            sb.Append(']');
        }

        internal override void Serialize(BinaryWriter w)
        {
            w.Write((byte)JSONBinaryTag.Array);
            w.Write(m_list.Count);
            foreach (JSONNode n in m_list) n.Serialize(w);
        }
    }

    /// <summary>A value, kept as its text (numbers and booleans too). A JSON null has a null text.</summary>
    public class JSONData : JSONNode
    {
        readonly string m_value;

        public JSONData(string value) { m_value = value; }

        internal override string Value { get { return m_value; } }

        internal override bool IsNull { get { return m_value == null; } }

        internal override void Write(StringBuilder sb, int indent)
        {
            if (m_value == null) sb.Append("null");
            else Quote(sb, m_value);
        }

        internal override void Serialize(BinaryWriter w)
        {
            w.Write((byte)JSONBinaryTag.Value);
            w.Write(m_value ?? "");
        }
    }

    // What reading a missing key gives: == null, null string, Count 0, ToString "". Assigning into
    // it (missing["k"] = v, or Add) creates an object under its key in its parent, which may itself
    // be a missing node; after that it stands for the created object.
    sealed class JSONLazy : JSONNode
    {
        readonly JSONNode m_parent;
        readonly string m_key;
        JSONClass m_created;

        public JSONLazy(JSONNode parent, string key) { m_parent = parent; m_key = key; }

        JSONClass Create()
        {
            if (m_created != null) return m_created;
            m_created = m_parent[m_key] as JSONClass; // someone else may have made it meanwhile
            if (ReferenceEquals(m_created, null))
            {
                m_created = new JSONClass();
                m_parent[m_key] = m_created;
            }
            return m_created;
        }

        public override JSONNode this[string key]
        {
            get { return m_created != null ? m_created[key] : new JSONLazy(this, key); }
            set { Create()[key] = value; }
        }

        public override int Count { get { return m_created != null ? m_created.Count : 0; } }

        public override void Add(string key, JSONNode item) { Create().Add(key, item); }

        public override void Remove(string key) { if (m_created != null) m_created.Remove(key); }

        internal override string Value { get { return m_created != null ? "" : null; } }

        internal override bool IsNull { get { return m_created == null; } }

        internal override void Write(StringBuilder sb, int indent) { if (m_created != null) m_created.Write(sb, indent); }

        internal override void Serialize(BinaryWriter w)
        {
            if (m_created != null) m_created.Serialize(w);
            else { w.Write((byte)JSONBinaryTag.Class); w.Write(0); }
        }
    }

    // Recursive-descent parser for standard JSON text.
    sealed class JSONParser
    {
        readonly string m_s;
        int m_pos;

        public JSONParser(string s) { m_s = s ?? ""; }

        public JSONNode ParseDocument()
        {
            if (m_s.Length > 0 && m_s[0] == '\uFEFF') m_pos = 1;
            JSONNode n = ParseValue();
            SkipSpace();
            if (m_pos < m_s.Length) throw Error("unexpected text after the value");
            return n;
        }

        Exception Error(string what) { return new FormatException("SimpleJSON: " + what + " at position " + m_pos); }

        void SkipSpace()
        {
            while (m_pos < m_s.Length && char.IsWhiteSpace(m_s[m_pos])) m_pos++;
        }

        char Peek()
        {
            SkipSpace();
            if (m_pos >= m_s.Length) throw Error("unexpected end of text");
            return m_s[m_pos];
        }

        void Expect(char c)
        {
            if (Peek() != c) throw Error("expected '" + c + "'");
            m_pos++;
        }

        JSONNode ParseValue()
        {
            char c = Peek();
            if (c == '{')
            {
                m_pos++;
                JSONClass o = new JSONClass();
                if (Peek() == '}') { m_pos++; return o; }
                while (true)
                {
                    if (Peek() != '"') throw Error("expected a key");
                    string key = ParseString();
                    Expect(':');
                    o.Add(key, ParseValue());
                    if (Peek() == ',') { m_pos++; continue; }
                    Expect('}');
                    return o;
                }
            }
            if (c == '[')
            {
                m_pos++;
                JSONArray a = new JSONArray();
                if (Peek() == ']') { m_pos++; return a; }
                while (true)
                {
                    a.Add(null, ParseValue());
                    if (Peek() == ',') { m_pos++; continue; }
                    Expect(']');
                    return a;
                }
            }
            if (c == '"') return new JSONData(ParseString());
            if (Word("true")) return new JSONData("true");
            if (Word("false")) return new JSONData("false");
            if (Word("null")) return new JSONData(null);
            int start = m_pos;
            while (m_pos < m_s.Length && "+-0123456789.eE".IndexOf(m_s[m_pos]) >= 0) m_pos++;
            double unused;
            string num = m_s.Substring(start, m_pos - start);
            if (num.Length == 0 || !double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out unused))
                throw Error("unexpected character '" + c + "'");
            return new JSONData(num);
        }

        bool Word(string w)
        {
            if (string.CompareOrdinal(m_s, m_pos, w, 0, w.Length) != 0) return false;
            m_pos += w.Length;
            return true;
        }

        string ParseString()
        {
            m_pos++; // opening quote
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (m_pos >= m_s.Length) throw Error("unterminated string");
                char c = m_s[m_pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (m_pos >= m_s.Length) throw Error("unterminated string");
                char e = m_s[m_pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        int code = 0;
                        for (int i = 0; i < 4; i++, m_pos++)
                        {
                            if (m_pos >= m_s.Length || !Uri.IsHexDigit(m_s[m_pos])) throw Error("bad \\u escape");
                            code = code * 16 + Convert.ToInt32(m_s[m_pos].ToString(), 16);
                        }
                        sb.Append((char)code);
                        break;
                    default: sb.Append(e); break; // \" \\ \/ and anything else stand for themselves
                }
            }
        }
    }
}
