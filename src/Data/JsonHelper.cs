/*
 * Thin static wrappers over Newtonsoft.Json that turn objects into JSON text and turn JSON back
 * into a typed object, a list, a dictionary or an anonymous-type shape.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public class JsonHelper
{

    public static string SerializeObject(object o)
    {
        return JsonConvert.SerializeObject(o);
    }

    public static T DeserializeJsonToObject<T>(string json) where T : class
    {
        JsonSerializer serializer = new JsonSerializer();
        StringReader sr = new StringReader(json);
        object o = serializer.Deserialize(new JsonTextReader(sr), typeof(T));
        // The as cast gives null instead of throwing when the result is not a T, as when the JSON
        // is the literal null.
        return o as T;
    }

    static public List<T> DeserializeJsonToList<T>(string json) where T : class
    {
        JsonSerializer serializer = new JsonSerializer();
        StringReader sr = new StringReader(json);
        object o = serializer.Deserialize(new JsonTextReader(sr), typeof(List<T>));
        return o as List<T>;
    }

    static public Dictionary<T1, T2> DeserializeJsonToDictionary<T1, T2>(string json)
    {
        var jsonSerializer = new JsonSerializer();
        StringReader s = new StringReader(json);
        object o = jsonSerializer.Deserialize(new JsonTextReader(s), typeof(Dictionary<T1, T2>));
        return o as Dictionary<T1, T2>;
    }

    /// <summary>
    /// The passed object only supplies the shape to fill; its values are not read.
    /// </summary>
    static public T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
    {
        return JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
    }


}
