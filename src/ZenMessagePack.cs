using System;
using System.Buffers;
using System.IO;
using MessagePack;
using MessagePack.Resolvers;

/// <summary>
/// MessagePack for the socket payloads. Objects go by their public field and property names
/// (contractless).
/// </summary>
public static class ZenMessagePack
{
    static readonly MessagePackSerializerOptions options = MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);

    public static MemoryStream SerializeObject(object obj)
    {
        return new MemoryStream(MessagePackSerializer.Serialize(obj.GetType(), obj, options));
    }

    /// <summary>
    /// Maps become OBJECT, arrays ARRAY, nil a NULL object. Strings are kept as their plain text,
    /// without JSON escapes. An empty payload gives a NULL object.
    /// </summary>
    public static JSONObject DeserializeObject(byte[] data)
    {
        if (data == null || data.Length == 0) return new JSONObject();
        var reader = new MessagePackReader(data);
        return Read(ref reader);
    }

    /// <summary>
    /// Typed read of a MessagePack payload; keys without a matching member are ignored. An empty
    /// payload gives default.
    /// </summary>
    public static T DeserializeObject<T>(byte[] data, WarpContentTypeCode contentType)
    {
        if (data == null || data.Length == 0) return default(T);
        return MessagePackSerializer.Deserialize<T>(data, options);
    }

    static JSONObject Read(ref MessagePackReader reader)
    {
        switch (reader.NextMessagePackType)
        {
            case MessagePackType.Map:
                {
                    var obj = new JSONObject(JSONObject.Type.OBJECT);
                    int count = reader.ReadMapHeader();
                    for (int k = 0; k < count; k++)
                    {
                        string key = reader.NextMessagePackType == MessagePackType.String ? reader.ReadString() : Read(ref reader).Print();
                        obj.AddField(key, Read(ref reader));
                    }
                    return obj;
                }
            case MessagePackType.Array:
                {
                    var arr = new JSONObject(JSONObject.Type.ARRAY);
                    int count = reader.ReadArrayHeader();
                    for (int k = 0; k < count; k++)
                    {
                        arr.Add(Read(ref reader));
                    }
                    return arr;
                }
            case MessagePackType.Integer:
                return JSONObject.Create(reader.ReadInt64());
            case MessagePackType.Float:
                return JSONObject.Create((float)reader.ReadDouble());
            case MessagePackType.Boolean:
                return JSONObject.Create(reader.ReadBoolean());
            case MessagePackType.String:
                return JSONObject.CreateStringObject(reader.ReadString());
            case MessagePackType.Binary:
                return JSONObject.CreateStringObject(Convert.ToBase64String(reader.ReadBytes().Value.ToArray()));
            default:
                // nil, and extensions, which these payloads do not use
                reader.Skip();
                return new JSONObject();
        }
    }
}
