/*
 * Small helpers for colours, percent text and random signs, plus shop and chest draws and item-use
 * and upgrade-cost checks against static and save data. Refresh_Store and Get_Chest both pick keys
 * through Draw, a weighted roulette over an id → weight map. The store draws from a copy of the
 * shop weights and removes each pick, so its items never repeat. Chest picks can repeat.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通用工具
/// </summary>
public static class Utils
{
    /// <summary>
    /// 0-255 的颜色值转 Color
    /// </summary>
    public static Color Set_Color(int r, int g, int b)
    {
        return new Color(r / 255f, g / 255f, b / 255f, 1f);
    }

    /// <summary>
    /// 小数转百分比文本，如 0.25 → 25%
    /// </summary>
    public static string Convert_float_To_Percent(float value)
    {
        // Halves round to even, so 0.125 gives 12.5, which rounds to 12%.
        return Mathf.RoundToInt(value * 100f) + "%";
    }

    /// <summary>
    /// 随机取 1 或 -1
    /// </summary>
    public static int Get_Random_Sign()
    {
        // The integer Range excludes 2, so 0 and 1 are equally likely.
        return Random.Range(0, 2) == 0 ? -1 : 1;
    }

    /// <summary>
    /// 按商店权重抽取不重复的商品
    /// </summary>
    public static List<Store_Item> Refresh_Store()
    {
        List<Store_Item> list = new List<Store_Item>();
        Dictionary<string, float> weights = new Dictionary<string, float>(Sys_Data.Ins().Shop_Weight);
        // The loop stops at STORE_TYPE_COUNT items or when the pool runs out, whichever comes
        // first.
        for (int i = 0; i < Define.STORE_TYPE_COUNT && weights.Count > 0; i++)
        {
            string id = Draw(weights);
            weights.Remove(id);
            // Package_Count falls between 1 and 5, because the integer max is exclusive.
            list.Add(new Store_Item { Item_Index = id, Package_Count = Random.Range(1, 6) });
        }
        return list;
    }

    /// <summary>
    /// 按给定权重抽取宝箱内容，每项一份（数量为该道具的 Chest_Package）
    /// </summary>
    public static List<Store_Item> Get_Chest(Dictionary<string, float> weights)
    {
        List<Store_Item> list = new List<Store_Item>();
        for (int i = 0; i < Define.CHEST_TYPE_COUNT; i++)
        {
            list.Add(new Store_Item { Item_Index = Draw(weights), Package_Count = 1 });
        }
        return list;
    }

    /// <summary>
    /// 角色能否使用道具：道具的 Characters 为空时全部可用
    /// </summary>
    public static bool Can_Charater_Use_Item(Define.Character character, string item_id)
    {
        List<Define.Character> users = Sys_Data.Ins().Skill[item_id].Characters;
        return users.Count == 0 || users.Contains(character);
    }

    /// <summary>
    /// 角色升级费用，随当前等级增长
    /// </summary>
    public static int Get_Character_Upgrade_Cost(Define.Character character)
    {
        Game_Data data = Game_Data.Ins();
        int lv = data.Strength_Lv;
        switch (character)
        {
            case Define.Character.Mother: lv = data.Charm_Lv; break;
            case Define.Character.Older_Sister: lv = data.Agile_Lv; break;
            case Define.Character.Cat: lv = data.Will_Lv; break;
        }
        // Characters other than the three listed use Strength_Lv, and level 3 costs 900.
        return 300 * lv;
    }

    //按权重随机取一个键
    private static string Draw(Dictionary<string, float> weights)
    {
        float total = 0f;
        foreach (float w in weights.Values) total += w;
        // With {a:1, b:3} the total is 4, and r = 2.5 skips a (r becomes 1.5) and returns b. Keys
        // with weight ≤ 0 are never chosen. If r reaches the total, the last positive key is
        // returned. An empty map or one with no positive weights gives null.
        float r = Random.Range(0f, total);
        string last = null;
        foreach (KeyValuePair<string, float> kv in weights)
        {
            if (kv.Value <= 0f) continue;
            last = kv.Key;
            if (r < kv.Value) return kv.Key;
            r -= kv.Value;
        }
        return last;
    }
}
