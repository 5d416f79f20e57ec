/*
 * Row type for the stage table, filled by Csv_Data by field name. Both monster maps are read from
 * JSON objects that map an id to an integer weight.
 */
using System.Collections.Generic;

namespace Rule
{
	/// <summary>
	/// 关卡数据
	/// </summary>
	public class Stage_Data : Csv_Data
	{
		public int Monster_Amount;
		public Dictionary<string, int> Monster_List = new Dictionary<string, int>();//蚊子 → 权重
		public Dictionary<string, int> Follower_List = new Dictionary<string, int>();//Boss 阶段的随从
		public float Generate_Speed;
		public float Follower_Generate_Speed;
		public float Distance;
		public float Bite_Delay;
		public string Boss = "";//""/"NoUse"：无 Boss
		public string Unlock_Item = "";//首次通关解锁的道具
	}
}
