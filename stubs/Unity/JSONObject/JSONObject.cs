// Stand-in for the JSONObject Unity asset (asset not available here): a JSON tree that keeps strings raw, as sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject : IEnumerable
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public long i;
    public bool b;
    bool useInt;

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY || t == Type.OBJECT) list = new List<JSONObject>();
        if (t == Type.OBJECT) keys = new List<string>();
    }

    /// <summary>
    /// Loose unless strict: text after the top-level value is ignored. Invalid text gives a NULL object.
    /// maxDepth and storeExcessLevels are not applied (callers pass -2, no limit, and false).
    /// </summary>
    public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        int p = 0;
        try
        {
            Read(text, ref p, this);
            Skip(text, ref p);
            if (strict && p < text.Length) throw new FormatException();
        }
        catch (Exception)
        {
            type = Type.NULL;
            list = null;
            keys = null;
            str = null;
        }
    }

    public static JSONObject CreateStringObject(string val) => new JSONObject { type = Type.STRING, str = val };
    public static JSONObject Create(long val) => new JSONObject { type = Type.NUMBER, i = val, n = val, useInt = true };
    public static JSONObject Create(float val) => new JSONObject { type = Type.NUMBER, n = val, i = (long)val };
    public static JSONObject Create(bool val) => new JSONObject { type = Type.BOOL, b = val };

    /// <summary>Null when this is not an object or has no such key.</summary>
    public JSONObject this[string key]
    {
        get
        {
            int k = keys == null ? -1 : keys.IndexOf(key);
            return k < 0 ? null : list[k];
        }
    }

    public JSONObject this[int index] => list != null && index < list.Count ? list[index] : null;

    /// <summary>-1 for a value that is not an array or object.</summary>
    public int Count => list == null ? -1 : list.Count;

    public bool HasField(string key) => keys != null && keys.Contains(key);

    public void AddField(string key, string val) => AddField(key, CreateStringObject(val));
    public void AddField(string key, long val) => AddField(key, Create(val));
    public void AddField(string key, float val) => AddField(key, Create(val));
    public void AddField(string key, bool val) => AddField(key, Create(val));

    /// <summary>Turns anything that is not an object into an empty object first.</summary>
    public void AddField(string key, JSONObject obj)
    {
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }
        keys.Add(key);
        list.Add(obj);
    }

    public void Add(long val) => Add(Create(val));

    /// <summary>Turns anything that is not an array into an empty array first.</summary>
    public void Add(JSONObject obj)
    {
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
            keys = null;
        }
        list.Add(obj);
    }

    public string Print(bool pretty = false)
    {
        var sb = new StringBuilder();
        Write(sb, pretty, 0);
        return sb.ToString();
    }

    public override string ToString() => Print();

    public IEnumerator GetEnumerator() => (list ?? new List<JSONObject>()).GetEnumerator();

    void Write(StringBuilder sb, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING: sb.Append('"').Append(str).Append('"'); break;
            case Type.NUMBER: sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString(CultureInfo.InvariantCulture)); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool obj = type == Type.OBJECT;
                sb.Append(obj ? '{' : '[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    if (pretty) sb.Append('\n').Append('\t', depth + 1);
                    if (obj) sb.Append('"').Append(keys[k]).Append(pretty ? "\": " : "\":");
                    list[k].Write(sb, pretty, depth + 1);
                }
                if (pretty && list.Count > 0) sb.Append('\n').Append('\t', depth);
                sb.Append(obj ? '}' : ']');
                break;
            default: sb.Append("null"); break;
        }
    }

    // The parser throws on bad text (the constructor turns that into a NULL object).
    static void Read(string s, ref int p, JSONObject o)
    {
        Skip(s, ref p);
        char c = s[p];
        if (c == '{' || c == '[')
        {
            bool obj = c == '{';
            char close = obj ? '}' : ']';
            o.type = obj ? Type.OBJECT : Type.ARRAY;
            o.list = new List<JSONObject>();
            if (obj) o.keys = new List<string>();
            p++;
            Skip(s, ref p);
            if (s[p] == close) { p++; return; }
            while (true)
            {
                if (obj)
                {
                    Skip(s, ref p);
                    o.keys.Add(ReadString(s, ref p));
                    Skip(s, ref p);
                    if (s[p++] != ':') throw new FormatException();
                }
                var v = new JSONObject();
                Read(s, ref p, v);
                o.list.Add(v);
                Skip(s, ref p);
                c = s[p++];
                if (c == close) return;
                if (c != ',') throw new FormatException();
            }
        }
        if (c == '"')
        {
            o.type = Type.STRING;
            o.str = ReadString(s, ref p);
        }
        else if (Word(s, ref p, "true")) { o.type = Type.BOOL; o.b = true; }
        else if (Word(s, ref p, "false")) o.type = Type.BOOL;
        else if (!Word(s, ref p, "null"))
        {
            int start = p;
            while (p < s.Length && "+-.eE0123456789".IndexOf(s[p]) >= 0) p++;
            string t = s.Substring(start, p - start);
            o.type = Type.NUMBER;
            o.useInt = t.IndexOfAny(new[] { '.', 'e', 'E' }) < 0;
            if (o.useInt) o.n = o.i = long.Parse(t, CultureInfo.InvariantCulture);
            else o.i = (long)(o.n = float.Parse(t, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>The raw text between the quotes; escapes are skipped over, not decoded.</summary>
    static string ReadString(string s, ref int p)
    {
        if (s[p] != '"') throw new FormatException();
        int start = ++p;
        while (s[p] != '"') p += s[p] == '\\' ? 2 : 1;
        return s.Substring(start, p++ - start);
    }

    static bool Word(string s, ref int p, string w)
    {
        if (string.CompareOrdinal(s, p, w, 0, w.Length) != 0) return false;
        p += w.Length;
        return true;
    }

    static void Skip(string s, ref int p)
    {
        while (p < s.Length && char.IsWhiteSpace(s[p])) p++;
    }
}
