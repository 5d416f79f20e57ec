/*
 * Holds the game's data tables, keyed by each row's Index, behind a lazily created singleton. The
 * first Ins call builds an instance whose init loads the Data/data JSON resource and replaces the
 * static instance with the deserialized object, so Ins returns that object. save_to_jason writes
 * the current singleton back as JSON under the project's Resources folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rule;
using UnityEngine;

public class Sys_Data
{
	private static Sys_Data instance;

	private bool is_inited;

	public Dictionary<string, Monster_Data> Monster = new Dictionary<string, Monster_Data>();

	public Dictionary<string, Skill_Data> Skill = new Dictionary<string, Skill_Data>();

	public Dictionary<string, Stage_Data> Stage = new Dictionary<string, Stage_Data>();

	public Dictionary<string, float> Shop_Weight = new Dictionary<string, float>();

	public Dictionary<string, float> AD_Chest_Weight = new Dictionary<string, float>();

	public static Sys_Data Ins()
	{
		if (instance == null)
		{
			instance = new Sys_Data();
			// init reassigns instance during this call, so the object returned below is the
			// deserialized one, not the one just created.
			instance.init();
		}
		return instance;
	}

	private void init()
	{
		if (!is_inited)
		{
			is_inited = true;
			load_data_from_jason();
		}
	}

	private void init_define_data()
	{
		Define.tag = get_enum_map<Define.Tag>();
	}

	private Dictionary<string, T> get_enum_map<T>()
	{
		Dictionary<string, T> dictionary = new Dictionary<string, T>();
		Array values = Enum.GetValues(typeof(T));
		foreach (T item in values)
		{
			dictionary.Add(item.ToString(), item);
		}
		return dictionary;
	}

	private T prase_string_to_data<T>(List<string> data_string) where T : Csv_Data, new()
	{
		T val = new T();
		val.parse_with_string(data_string);
		return val;
	}

	private void read_new_data<T>(string path, ref Dictionary<string, T> the_list) where T : Csv_Data, new()
	{
		List<List<string>> list = Csv_Reader.read_csv(path);
		// Row 0 is the header that sets the column indexes. Data rows start at 1, and a repeated
		// Index makes Add throw.
		Csv_Data.init_value_index(list[0]);
		for (int i = 1; i < list.Count; i++)
		{
			T val = prase_string_to_data<T>(list[i]);
			the_list.Add(val.Index, val);
		}
	}

	public void load_data_from_jason()
	{
		string s = Resources.Load("Data/data").ToString();
		JsonSerializer jsonSerializer = new JsonSerializer();
		StringReader textReader = new StringReader(s);
		instance = jsonSerializer.Deserialize(new JsonTextReader(textReader), typeof(Sys_Data)) as Sys_Data;
	}

	public void save_to_jason()
	{
		string contents = JsonHelper.SerializeObject(Ins());
		File.WriteAllText(Application.dataPath + "/Resources/Data/data.txt", contents);
	}

	private void load_res_data()
	{
		read_new_data("Csv/Monster", ref Monster);
		read_new_data("Csv/Skill", ref Skill);
		read_new_data("Csv/Stage", ref Stage);
	}
}
