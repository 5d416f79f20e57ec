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
        T t = o as T;
        return t;
    }

    static public List<T> DeserializeJsonToList<T>(string json) where T : class
    {
        JsonSerializer serializer = new JsonSerializer();
        StringReader sr = new StringReader(json);
        object o = serializer.Deserialize(new JsonTextReader(sr), typeof(List<T>));
        List<T> list = o as List<T>;
        return list;
    }

    static public Dictionary<T1, T2> DeserializeJsonToDictionary<T1, T2>(string json)
    {
        var jsonSerializer = new JsonSerializer();
        StringReader s = new StringReader(json);
        object o = jsonSerializer.Deserialize(new JsonTextReader(s), typeof(Dictionary<T1, T2>));
        var d = o as Dictionary<T1, T2>;
        return d;
    }

    static public T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
    {
        return JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
    }


}
