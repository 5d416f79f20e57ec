/*
 * Row types for the item table, filled by Csv_Data by field name. Scalar and enum fields come
 * straight from their cells, and an enum cell must name a member for Enum.Parse. Characters and
 * Level_Power are read from JSON arrays. Utils.Can_Charater_Use_Item treats an empty Characters
 * list as open to every character.
 */
using System.Collections.Generic;

namespace Rule
{
	/// <summary>
	/// 道具（技能）数据
	/// </summary>
	public class Skill_Data : Csv_Data
	{
		public int Achieve_Type;//成就行，<0 不显示
		public bool Is_Item;
		public int Priority;
		public string UI_Key = "";
		public string Name_Key = "";
		public string Func_Des_Key = "";
		public string Des_Key = "";
		public string Class_Name = "";//Skill 子类名
		public string Sound_Effect_Name = "";
		public string Effect_Name = "";
		public string Light_Effect_Name = "";
		public string Potrait_Ani_Key = "";
		public Define.Skill_Type Item_Type;
		public Define.Skill_Target_Type Target_Type;
		public int Cost;//生产秒数
		public int Package_Amount;
		public int Package_Price;
		public int Chest_Package;
		public float Use_Delay;
		/// <summary>
		/// Both effect scales stay 1 when their cells are blank.
		/// </summary>
		public float Effect_Scale = 1f;
		public float Light_Effect_Scale = 1f;
		public bool Is_Effect_Down;
		public bool Is_Random_Ratate;
		public bool Auto_Scale;
		public bool Is_Break_Dark;
		public bool Is_Break_Armor;
		public bool Is_Always_Hit;
		public bool Is_Last_Effect;
		public bool Can_Awake;
		public bool Can_Dispel;
		public bool Can_Mosquito_Mad;
		public bool Shake_Screen;
		public List<Define.Character> Characters = new List<Define.Character>();//可使用的角色，空表示全部
		/// <summary>
		/// Each JSON array element becomes one Skill_Lv_Power, and fields it omits stay 0.
		/// </summary>
		public List<Skill_Lv_Power> Level_Power = new List<Skill_Lv_Power>();//等级 0-9
	}

	/// <summary>
	/// 道具每级数值
	/// </summary>
	public class Skill_Lv_Power
	{
		public int Damage;
		public int Shield;
		public int Recover_Hp;
		public int Upgrade_Cost;
		public float Posion;
		public float Radius;
		public float Slow;
		public float Last_Time;
		public float Tap_Damage;
		public float Speed_Up_CD;
		public float Shield_Prepair_Time;
		public float Special_Ability;
		public int Special_Ability_2;
	}
}
