/*
 * A JSON object whose Add overloads let it be filled with collection-initializer syntax. Each
 * overload forwards to AddField. ToStream turns the object into compact JSON text and serializes
 * that string with ZenMessagePack.
 */
using UnityEngine;

/// <summary>
/// Same as JSONObject but has collection initializer
/// </summary>
public class ZenDictionary : JSONObject
{
    public ZenDictionary() : base(JSONObject.Type.OBJECT)
    {
    }

    public System.IO.MemoryStream ToStream()
    {
        // Print(false) produces unindented JSON text, and that string is what gets packed.
        return ZenMessagePack.SerializeObject(Print(false));
    }

    public void Add(string key, string value)
    {
        AddField(key, value);
    }

    public void Add(string key, int value)
    {
        AddField(key, value);
    }

    public void Add(string key, long value)
    {
        AddField(key, value);
    }

    public void Add(string key, double value)
    {
        // The value is narrowed to float, so doubles lose precision; for example, 0.1 becomes
        // 0.100000001.
        Add(key, (float)value);
    }

    public void Add(string key, float value)
    {
        AddField(key, value);
    }

    public void Add(string key, bool value)
    {
        AddField(key, value);
    }

    /// <summary>
    /// Each int becomes an element of a nested JSON array. A null array throws when the foreach
    /// starts.
    /// </summary>
    public void Add(string key, int[] value)
    {
        var jsArr = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var item in value)
        {
            jsArr.Add(item);
        }
        AddField(key, jsArr);
    }
}
