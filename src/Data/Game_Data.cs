/*
 * Holds the player's settings and saved progress as two lazily created singletons, Configure_Data
 * and Game_Data, plus small record types for stage unlocks, store slots and factory lines.
 * New_Data builds a fresh save. It registers itself as the singleton and fills every per-skill,
 * per-monster and per-stage table from the keys in Sys_Data, so Sys_Data has to be loaded first. A
 * loaded save is installed with Override_Data and then patched by Correct_Save_Data, which adds
 * table entries for keys that Sys_Data has but the save lacks. Both creation paths give Password a
 * value, taken from a network interface's hardware address or else from a random number.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using UnityEngine;

public class Configure_Data
{
	public string Language = "Simple Chinese";

	private static Configure_Data instance = null;

	public float Bgm_Volume;

	public float Se_Volume;

	/// <summary>
	/// Creates the shared instance on first call; later calls return that same object until
	/// override_data replaces it.
	/// </summary>
	public static Configure_Data Ins()
	{
		if (instance == null)
		{
			instance = new Configure_Data();
		}
		return instance;
	}

	/// <summary>
	/// Sets both volumes to 0.5 and leaves Language at whatever value it already holds.
	/// </summary>
	public void new_data()
	{
		Bgm_Volume = 0.5f;
		Se_Volume = 0.5f;
	}

	/// <summary>
	/// Replaces only the static instance, so the object this is called on is untouched and later
	/// Ins calls return new_data.
	/// </summary>
	public void override_data(Configure_Data new_data)
	{
		instance = new_data;
	}
}
public class Game_Data
{
	public string Game_Version;

	public string Nick_Name;

	public bool Register_Data_Changed;

	/// <summary>
	/// Set to -1 both by New_Data and by a version reset in Correct_Save_Data.
	/// </summary>
	public int Last_Upload_Score;

	/// <summary>
	/// New_Data and a version reset both fill this with the four characters, Father true and the
	/// other three false.
	/// </summary>
	public Dictionary<Define.Character, bool> Character_Lock = new Dictionary<Define.Character, bool>();

	public Dictionary<string, int> Skill_Lv = new Dictionary<string, int>();

	public Dictionary<string, int> Skill_Storage = new Dictionary<string, int>();

	/// <summary>
	/// A new save holds one all-false Stage_Lock for each stage key found in Sys_Data.
	/// </summary>
	public Dictionary<string, Stage_Lock> Stage_Lock = new Dictionary<string, Stage_Lock>();

	public int Highest_Score;

	public int Record_Wave;

	public float Record_Time;

	public int Record_Kill;

	public int Rank;

	public int Gold;

	public int Strength_Lv;

	public int Charm_Lv;

	public int Agile_Lv;

	public int Will_Lv;

	public Define.Character Fighting_Character;

	public List<string> Equip_List = new List<string>();

	public Vector2 Stage_Pos;

	public bool Endless_Unlock;

	public Dictionary<string, int> Achieve_Kill_By_Skill = new Dictionary<string, int>();

	public Dictionary<string, int> Achieve_Kill_Type = new Dictionary<string, int>();

	public Dictionary<string, int> Achieve_Produce_Skill = new Dictionary<string, int>();

	/// <summary>
	/// Keyed by stage ids written as decimal strings from MIN_STAGE_ID to MAX_STAGE_ID, starting at
	/// -1 rather than 0.
	/// </summary>
	public Dictionary<string, int> Achieve_Stage = new Dictionary<string, int>();

	public Dictionary<string, int> Achieve_Kill_Get = new Dictionary<string, int>();

	public Dictionary<string, int> Achieve_Produce_Get = new Dictionary<string, int>();

	public Dictionary<string, int> Achieve_Stage_Get = new Dictionary<string, int>();

	public Dictionary<string, int> Achieve_Skill_Upgrade_Get = new Dictionary<string, int>();

	public Dictionary<string, bool> Skill_Lock = new Dictionary<string, bool>();

	public List<Store_Item> Store_List;

	public DateTime Store_Open_Time;

	public DateTime Item_Chest_Get_Time;

	public DateTime Gold_Chest_Get_Time;

	public List<Factory_Line> Factory_Lines;

	public int Factory_Lv;

	public DateTime Factory_Storage_Up_Time;

	public bool Is_Factory_Storage_Up;

	public DateTime Factory_Efficiency_Up_Time;

	public bool Is_Factory_Efficiency_Up;

	public DateTime Last_Save_Time;

	public int Sign_In_Index;

	public DateTime Sign_In_Time;

	public DateTime Last_Ad_Show_Time;

	public string Ad_CD_Info;

	public string Password;

	private static Game_Data instance = null;

	public static Game_Data Ins()
	{
		if (instance == null)
		{
			instance = new Game_Data();
		}
		return instance;
	}

	/// <summary>
	/// Four random bytes become an unsigned value that is folded into 100000 to 9999999, giving a
	/// six- or seven-digit string.
	/// </summary>
	private static string Create_Random_Password()
	{
		byte[] bytes = new byte[4];
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
		{
			rng.GetBytes(bytes);
		}
		uint value = BitConverter.ToUInt32(bytes, 0);
		// The sum stays in uint, so it cannot go negative; for example, 12345678 % 9900000 =
		// 2445678, plus 100000 gives "2545678".
		return (100000 + value % 9900000).ToString();
	}

	public void New_Data()
	{
		// Registering this object first means Ins returns it while the rest of the method is still
		// filling it in, and any earlier instance is dropped.
		instance = this;
		Game_Version = "1.05";
		Nick_Name = "";
		Register_Data_Changed = false;
		Fighting_Character = Define.Character.Father;
		Gold = 300;
		Last_Upload_Score = -1;
		Highest_Score = 0;
		Record_Wave = 0;
		Record_Time = 0f;
		Record_Kill = 0;
		Rank = 0;
		Strength_Lv = 1;
		Charm_Lv = 1;
		Agile_Lv = 1;
		Will_Lv = 1;
		Skill_Lv = new Dictionary<string, int>();
		Skill_Storage = new Dictionary<string, int>();
		Stage_Lock = new Dictionary<string, Stage_Lock>();
		// These loops take their keys from Sys_Data, so each table holds exactly the keys Sys_Data
		// has at this moment.
		foreach (string stage_key in Sys_Data.Ins().Stage.Keys)
		{
			Stage_Lock.Add(stage_key, new Stage_Lock());
		}
		Stage_Pos = Vector2.zero;
		Endless_Unlock = false;
		Achieve_Produce_Skill = new Dictionary<string, int>();
		Achieve_Kill_By_Skill = new Dictionary<string, int>();
		Achieve_Kill_Type = new Dictionary<string, int>();
		Achieve_Stage = new Dictionary<string, int>();
		Achieve_Kill_Get = new Dictionary<string, int>();
		Achieve_Produce_Get = new Dictionary<string, int>();
		Achieve_Stage_Get = new Dictionary<string, int>();
		Achieve_Skill_Upgrade_Get = new Dictionary<string, int>();
		Skill_Lock = new Dictionary<string, bool>();
		foreach (string skill_key in Sys_Data.Ins().Skill.Keys)
		{
			Skill_Lv.Add(skill_key, 0);
			Skill_Storage.Add(skill_key, 0);
			Achieve_Produce_Skill.Add(skill_key, 0);
			Achieve_Produce_Get.Add(skill_key, 0);
			Achieve_Kill_By_Skill.Add(skill_key, 0);
			Achieve_Skill_Upgrade_Get.Add(skill_key, 0);
			Skill_Lock.Add(skill_key, false);
		}
		// The indexer sets these values even when Sys_Data has no such key, where Add would throw.
		// Hand gets 1 unit, and Swatter gets 30 and is the only skill flagged in Skill_Lock.
		Skill_Storage["Hand"] = 1;
		Skill_Storage["Swatter"] = 30;
		Skill_Lock["Swatter"] = true;
		foreach (string monster_key in Sys_Data.Ins().Monster.Keys)
		{
			Achieve_Kill_Type.Add(monster_key, 0);
			Achieve_Kill_Get.Add(monster_key, 0);
		}
		// There are five equip slots: the first holds Hand and the other four hold NoUse, the same
		// value a fresh Factory_Line uses for Item_Index.
		Equip_List = new List<string> { "Hand", "NoUse", "NoUse", "NoUse", "NoUse" };
		Store_List = Utils.Refresh_Store();
		// MinValue here and below places these times as far in the past as DateTime allows, so any
		// elapsed time measured from them is as large as possible.
		Store_Open_Time = DateTime.MinValue;
		Item_Chest_Get_Time = DateTime.MinValue;
		Gold_Chest_Get_Time = DateTime.MinValue;
		Factory_Lines = new List<Factory_Line>();
		// Adds one default line for each slot up to FACTORY_LINE_LIMIT.
		for (int i = 0; i < Define.FACTORY_LINE_LIMIT; i++)
		{
			Factory_Lines.Add(new Factory_Line());
		}
		Factory_Lv = 0;
		Factory_Storage_Up_Time = DateTime.MinValue;
		Is_Factory_Storage_Up = false;
		Factory_Efficiency_Up_Time = DateTime.MinValue;
		Is_Factory_Efficiency_Up = false;
		// The range is inclusive, and each id becomes its decimal string, so id 3 gives the key
		// "3".
		for (int stage_id = Define.MIN_STAGE_ID; stage_id <= Define.MAX_STAGE_ID; stage_id++)
		{
			Achieve_Stage.Add(stage_id.ToString(), -1);
			Achieve_Stage_Get.Add(stage_id.ToString(), -1);
		}
		Last_Save_Time = DateTime.MinValue;
		Sign_In_Index = 0;
		Sign_In_Time = DateTime.MinValue;
		Last_Ad_Show_Time = DateTime.MinValue;
		Password = "";
		// Takes the hardware address of the first interface named wlan0, which
		// PhysicalAddress.ToString formats as hex digits without separators.
		foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
		{
			if (networkInterface.Name == "wlan0")
			{
				Password = networkInterface.GetPhysicalAddress().ToString();
				break;
			}
		}
		// Reached when no such interface exists or its address string is empty.
		if (Password.Length <= 0)
		{
			Password = Create_Random_Password();
		}
		Character_Lock = new Dictionary<Define.Character, bool>();
		Character_Lock.Add(Define.Character.Father, true);
		Character_Lock.Add(Define.Character.Mother, false);
		Character_Lock.Add(Define.Character.Older_Sister, false);
		Character_Lock.Add(Define.Character.Cat, false);
	}

	/// <summary>
	/// Replaces only the static instance, so the object this is called on is left as it was.
	/// </summary>
	public void Override_Data(Game_Data new_data)
	{
		instance = new_data;
	}

	/// <summary>
	/// Patches a loaded save so it fits the current version string and the current Sys_Data keys,
	/// then makes sure Password is not empty.
	/// </summary>
	public void Correct_Save_Data()
	{
		// A save stamped with any other version string has the fields below reset. Strength_Lv,
		// Gold, the score records and the skill tables are kept.
		if (Game_Version != "1.05")
		{
			Game_Version = "1.05";
			Last_Ad_Show_Time = DateTime.MinValue;
			Ad_CD_Info = "";
			Last_Upload_Score = -1;
			Charm_Lv = 1;
			Agile_Lv = 1;
			Will_Lv = 1;
			Fighting_Character = Define.Character.Father;
			// The dictionary is replaced before the checks, so each ContainsKey check is false and
			// all four entries are added.
			Character_Lock = new Dictionary<Define.Character, bool>();
			if (!Character_Lock.ContainsKey(Define.Character.Father))
			{
				Character_Lock.Add(Define.Character.Father, true);
			}
			if (!Character_Lock.ContainsKey(Define.Character.Mother))
			{
				Character_Lock.Add(Define.Character.Mother, false);
			}
			if (!Character_Lock.ContainsKey(Define.Character.Older_Sister))
			{
				Character_Lock.Add(Define.Character.Older_Sister, false);
			}
			if (!Character_Lock.ContainsKey(Define.Character.Cat))
			{
				Character_Lock.Add(Define.Character.Cat, false);
			}
		}
		// Adds zero or false entries for skills that Sys_Data has and the save lacks. Keys the
		// save holds that Sys_Data lacks stay in place.
		foreach (string key in Sys_Data.Ins().Skill.Keys)
		{
			if (!Skill_Lv.ContainsKey(key))
			{
				Skill_Lv.Add(key, 0);
			}
			if (!Skill_Storage.ContainsKey(key))
			{
				Skill_Storage.Add(key, 0);
			}
			if (!Achieve_Produce_Skill.ContainsKey(key))
			{
				Achieve_Produce_Skill.Add(key, 0);
			}
			if (!Achieve_Produce_Get.ContainsKey(key))
			{
				Achieve_Produce_Get.Add(key, 0);
			}
			if (!Achieve_Kill_By_Skill.ContainsKey(key))
			{
				Achieve_Kill_By_Skill.Add(key, 0);
			}
			if (!Achieve_Skill_Upgrade_Get.ContainsKey(key))
			{
				Achieve_Skill_Upgrade_Get.Add(key, 0);
			}
			if (!Skill_Lock.ContainsKey(key))
			{
				Skill_Lock.Add(key, false);
			}
		}
		foreach (string monster_key in Sys_Data.Ins().Monster.Keys)
		{
			if (!Achieve_Kill_Type.ContainsKey(monster_key))
			{
				Achieve_Kill_Type.Add(monster_key, 0);
			}
			if (!Achieve_Kill_Get.ContainsKey(monster_key))
			{
				Achieve_Kill_Get.Add(monster_key, 0);
			}
		}
		// A save that already has a password keeps it; an empty one gets a new value by the same
		// steps as New_Data.
		if (Password.Length > 0)
		{
			return;
		}
		foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
		{
			if (networkInterface.Name == "wlan0")
			{
				Password = networkInterface.GetPhysicalAddress().ToString();
				break;
			}
		}
		if (Password.Length <= 0)
		{
			Password = Create_Random_Password();
		}
	}
}
/// <summary>
/// Holds six flags for one stage, all false on construction.
/// </summary>
public class Stage_Lock
{
	public bool Unlock_Normal;

	public bool Unlock_Double_Amount;

	public bool Unlock_Double_Hp;

	public bool Unlock_Blind;

	public bool Unlock_One_Blood;

	public bool Complete_All_Mode;

	public Stage_Lock()
	{
	}
}
public class Store_Item
{
	public string Item_Index = "";

	public int Package_Count;
}
/// <summary>
/// By default a line has Item_Index NoUse, Start_Produce_Time at DateTime.MaxValue, and a zero
/// count and storage level.
/// </summary>
public class Factory_Line
{
	public string Item_Index = "NoUse";

	public DateTime Start_Produce_Time = DateTime.MaxValue;

	public int Produced_Count;

	public int Storage_Limit_Lv;
}
