/*
 * Persists the configuration and game data singletons as JSON strings in PlayerPrefs under keys
 * from Define, and reads them back into typed objects, lists or dictionaries. Load_Configure
 * writes default configuration on first run, so later loads find a key. Save_Game stamps the save
 * time from Game_Timer before serializing.
 */
using Newtonsoft.Json;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Save_Load_Manager
{
    //单例
    private static Save_Load_Manager instance;

    public static Save_Load_Manager Ins()
    {
        if (instance == null)
        {
            instance = new Save_Load_Manager();
        }
        return instance;
    }

    //设置存档
    public void Save_Configure()
    {
        saveObject(Define.CONFIGURE_NAME, Configure_Data.Ins());
    }
    //加载存档
    public void Load_Configure()
    {
        if (PlayerPrefs.HasKey(Define.CONFIGURE_NAME))
        {
            // The stored JSON is turned into a separate Configure_Data, which is then handed to
            // the singleton's override_data.
            Configure_Data.Ins().override_data(GetObject<Configure_Data>(Define.CONFIGURE_NAME));
        }
        else
        {
            // With no stored key, fresh defaults are created and saved at once, so the next launch
            // takes the branch above.
            Configure_Data.Ins().new_data();
            Save_Configure();
        }
    }

    //设置存档
    public void Save_Game()
    {
        //获取游戏暂停时间后更新时间戳
        if (Game_Timer.Has_Update_Time)
            Game_Data.Ins().Last_Save_Time = Game_Timer.GameTimer;

        saveObject(Define.SAVE_NAME, Game_Data.Ins());
    }
    //加载存档
    public void Load_Game()
    {
        // There is no HasKey check here, unlike Load_Configure, so a missing save key gives the
        // deserializer an empty string.
        Game_Data.Ins().Override_Data(GetObject<Game_Data>(Define.SAVE_NAME));
        GC.Collect();
    }

    //清理所有存档信息
    public void Clean_All()
    {
        // DeleteAll removes every PlayerPrefs key of the app, configuration and game save alike.
        PlayerPrefs.DeleteAll();
    }
    private void saveObject(string key, object obj)
    {
        // Writing goes through JsonHelper while the Get methods read with a default Newtonsoft
        // JsonSerializer, so stored text has to be readable by both.
        string value = JsonHelper.SerializeObject(obj);
        PlayerPrefs.SetString(key, value);
    }
    public T GetObject<T>(string key) where T : class
    {
        // A missing key reads as an empty string, and the final `as T` yields null when the result
        // is not a T.
        string value = PlayerPrefs.GetString(key, "");
        JsonSerializer serializer = new JsonSerializer();
        TextReader reader = new StringReader(value);
        object obj = serializer.Deserialize(new JsonTextReader(reader), typeof(T));
        return obj as T;
    }

    public List<T> GetList<T>(string key)
    {
        string value = PlayerPrefs.GetString(key, "");
        JsonSerializer serializer = new JsonSerializer();
        TextReader reader = new StringReader(value);
        object obj = serializer.Deserialize(new JsonTextReader(reader), typeof(List<T>));
        return obj as List<T>;
    }

    public Dictionary<T1, T2> GetDictionary<T1, T2>(string key)
    {
        string value = PlayerPrefs.GetString(key, "");
        JsonSerializer serializer = new JsonSerializer();
        TextReader reader = new StringReader(value);
        object obj = serializer.Deserialize(new JsonTextReader(reader), typeof(Dictionary<T1, T2>));
        return obj as Dictionary<T1, T2>;
    }
}
