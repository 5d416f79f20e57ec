/*
 * Row types for the monster table. Csv_Data fills each public field from the column of the same
 * name, so renaming a field breaks its link to its column. Each Monster_Ability field is read from
 * a JSON cell and keeps its empty instance when the cell is blank.
 */
namespace Rule
{
	/// <summary>
	/// 蚊子数据
	/// </summary>
	public class Monster_Data : Csv_Data
	{
		public int Achieve_Type;
		public int Priority;
		public int Score;
		public string Name_Key = "";
		public string Des_Key = "";
		public string Ability_Des_Key = "";
		public string Icon_Key = "";
		public string Ani_Key = "";
		public float HP;
		/// <summary>
		/// Stays 100 when the cell is blank or the column is missing.
		/// </summary>
		public float Size = 100f;
		public float Charge_Speed;
		public float Dodge_Speed;
		public float Dodge_Rate;
		public float Protect_Rate;
		public float Poison_Resist;
		public float Attack_Delay;
		public float Force_Bite_Time;//0：用关卡的 Bite_Delay
		public bool Has_Fury;
		public bool Is_Command;
		public bool Cant_Dispel;
		public bool Immune_Slow;
		public bool Bite_SuperArmor;
		public bool Through_Shield;
		public Monster_Ability Bite_Ability = new Monster_Ability();
		public Monster_Ability Be_Hit_Ability = new Monster_Ability();
		public Monster_Ability Dead_Ability = new Monster_Ability();
		public Monster_Ability Dodge_Ability = new Monster_Ability();
		public Monster_Ability Fury_Ability = new Monster_Ability();
	}

	/// <summary>
	/// 蚊子在某时机发动的能力
	/// </summary>
	public class Monster_Ability
	{
		public int Counter_Damage;
		public int Summon_Amount;
		public int Divide_Amount;
		public int Image_Amount;
		public string Convert_Id = "";//""/"NoUse"：不转换
		public string Summon_Id = "";
		public bool Summon_On_Same_Position;
		public float Heal;
		public float Reset_CD;
		/// <summary>
		/// Inside the JSON cell this enum is read by Newtonsoft, not by Enum.Parse.
		/// </summary>
		public Define.Mosquito_Ability Special_Ability;
	}
}
