// Stands in for the JSONObject plug-in (Defective Studios, global namespace): a JSON tree that parses (over Newtonsoft.Json) and prints; string nodes keep their escaped text, as the plug-in's do.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public bool useInt;
    public long i;
    public bool b;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY || t == Type.OBJECT)
        {
            list = new List<JSONObject>();
        }
        if (t == Type.OBJECT)
        {
            keys = new List<string>();
        }
    }

    public JSONObject(bool value)
    {
        type = Type.BOOL;
        b = value;
    }

    public JSONObject(float value)
    {
        type = Type.NUMBER;
        n = value;
    }

    public JSONObject(long value)
    {
        type = Type.NUMBER;
        i = value;
        n = value;
        useInt = true;
    }

    public JSONObject(Dictionary<string, string> dic) : this(Type.OBJECT)
    {
        foreach (var pair in dic)
        {
            keys.Add(pair.Key);
            list.Add(CreateStringObject(pair.Value));
        }
    }

    public JSONObject(string str)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            return;
        }
        try
        {
            using (var reader = new JsonTextReader(new StringReader(str)) { DateParseHandling = DateParseHandling.None })
            {
                if (reader.Read())
                {
                    Read(reader);
                }
            }
        }
        catch (System.Exception e) when (e is JsonException || e is System.OverflowException)
        {
            UnityEngine.Debug.LogWarning("JSONObject: improper JSON formatting: " + e.Message);
            type = Type.NULL;
            list = null;
            keys = null;
        }
    }

    public static JSONObject Create(string val) => new JSONObject(val);

    public static JSONObject CreateStringObject(string val) => new JSONObject { type = Type.STRING, str = val };

    public bool IsNull => type == Type.NULL;
    public bool IsArray => type == Type.ARRAY;
    public bool IsObject => type == Type.OBJECT;
    public int Count => list == null ? -1 : list.Count;
    public float f => n;

    public JSONObject this[int index] => list != null && list.Count > index ? list[index] : null;

    public JSONObject this[string index]
    {
        get
        {
            var at = keys == null ? -1 : keys.IndexOf(index);
            return at < 0 ? null : list[at];
        }
    }

    public static implicit operator bool(JSONObject o) => o != null;

    public void Add(JSONObject obj)
    {
        if (obj == null)
        {
            return;
        }
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            list ??= new List<JSONObject>();
        }
        list.Add(obj);
    }

    public void Add(string str) => Add(CreateStringObject(str));

    public void Add(int val) => Add(new JSONObject(val));

    public void AddField(string name, bool val) => AddField(name, new JSONObject(val));

    public void AddField(string name, float val) => AddField(name, new JSONObject(val));

    public void AddField(string name, int val) => AddField(name, new JSONObject(val));

    public void AddField(string name, long val) => AddField(name, new JSONObject(val));

    public void AddField(string name, string val) => AddField(name, CreateStringObject(val));

    public void AddField(string name, JSONObject obj)
    {
        obj ??= new JSONObject();
        if (type != Type.OBJECT)
        {
            keys = new List<string>();
            if (type == Type.ARRAY)
            {
                for (var k = 0; k < list.Count; k++)
                {
                    keys.Add(k.ToString(CultureInfo.InvariantCulture));
                }
            }
            else
            {
                list ??= new List<JSONObject>();
            }
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(obj);
    }

    public bool HasField(string name) => keys != null && keys.Contains(name);

    public bool HasFields(params string[] names)
    {
        foreach (var name in names)
        {
            if (!HasField(name))
            {
                return false;
            }
        }
        return true;
    }

    public Dictionary<string, string> ToDictionary()
    {
        if (type != Type.OBJECT)
        {
            UnityEngine.Debug.LogWarning("JSONObject: tried to turn a non-object into a dictionary");
            return null;
        }
        var result = new Dictionary<string, string>();
        for (var k = 0; k < list.Count; k++)
        {
            var val = list[k];
            switch (val.type)
            {
                case Type.STRING:
                    result.Add(keys[k], val.str);
                    break;
                case Type.NUMBER:
                    result.Add(keys[k], val.Number());
                    break;
                case Type.BOOL:
                    result.Add(keys[k], val.b.ToString());
                    break;
                default:
                    UnityEngine.Debug.LogWarning("JSONObject: omitting object " + keys[k] + " in dictionary conversion");
                    break;
            }
        }
        return result;
    }

    public override string ToString() => ToString(false);

    public string ToString(bool pretty)
    {
        var builder = new StringBuilder();
        Print(builder, pretty, 0);
        return builder.ToString();
    }

    private string Number() => useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture);

    private void Print(StringBuilder builder, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING:
                builder.Append('"').Append(str).Append('"');
                break;
            case Type.NUMBER:
                builder.Append(Number());
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
            case Type.ARRAY:
                var isObject = type == Type.OBJECT;
                builder.Append(isObject ? '{' : '[');
                for (var k = 0; k < list.Count; k++)
                {
                    if (k > 0)
                    {
                        builder.Append(',');
                    }
                    if (pretty)
                    {
                        builder.Append('\n').Append('\t', depth + 1);
                    }
                    if (isObject)
                    {
                        builder.Append('"').Append(keys[k]).Append(pretty ? "\" : " : "\":");
                    }
                    list[k].Print(builder, pretty, depth + 1);
                }
                if (pretty && list.Count > 0)
                {
                    builder.Append('\n').Append('\t', depth);
                }
                builder.Append(isObject ? '}' : ']');
                break;
            default:
                builder.Append("null");
                break;
        }
    }

    private static string Escape(string text)
    {
        var quoted = JsonConvert.ToString(text);
        return quoted.Substring(1, quoted.Length - 2);
    }

    private void Read(JsonTextReader reader)
    {
        switch (reader.TokenType)
        {
            case JsonToken.StartObject:
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
                while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                {
                    keys.Add(Escape((string)reader.Value));
                    reader.Read();
                    list.Add(ReadChild(reader));
                }
                break;
            case JsonToken.StartArray:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                {
                    list.Add(ReadChild(reader));
                }
                break;
            case JsonToken.String:
                type = Type.STRING;
                str = Escape((string)reader.Value);
                break;
            case JsonToken.Integer:
                type = Type.NUMBER;
                i = System.Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
                n = i;
                useInt = true;
                break;
            case JsonToken.Float:
                type = Type.NUMBER;
                n = System.Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                break;
            case JsonToken.Boolean:
                type = Type.BOOL;
                b = (bool)reader.Value;
                break;
        }
    }

    private static JSONObject ReadChild(JsonTextReader reader)
    {
        var child = new JSONObject();
        child.Read(reader);
        return child;
    }
}
