/*
 * Fills an object's public instance fields from one table row by matching each field name to a
 * header column. init_value_index stores the header in one static map that every later
 * parse_with_string call shares. A table's header must therefore be loaded before its rows, and
 * rows of two tables must not be interleaved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;

/// <summary>
/// 表格数据基类：按表头列名填充同名公有字段
/// </summary>
public class Csv_Data
{
    public string Index = "";

    //表头列名 → 列号
    private static Dictionary<string, int> value_index = new Dictionary<string, int>();

    public static void init_value_index(List<string> header)
    {
        value_index = new Dictionary<string, int>();
        for (int i = 0; i < header.Count; i++)
        {
            // Names are trimmed, and a repeated name keeps the later column.
            value_index[header[i].Trim()] = i;
        }
    }

    public void parse_with_string(List<string> row)
    {
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            int i;
            // A missing column, a short row or a blank cell leaves the field's initializer value,
            // so Size stays 100.
            if (value_index.TryGetValue(field.Name, out i) && i < row.Count && row[i].Trim().Length > 0)
            {
                field.SetValue(this, parse_value(row[i].Trim(), field.FieldType));
            }
        }
    }

    //单元格转字段类型：基本类型直接转换，列表/字典/子对象按 JSON 读
    private static object parse_value(string cell, Type type)
    {
        if (type == typeof(string)) return cell;
        if (type.IsEnum) return Enum.Parse(type, cell);
        // Only "1" or lowercase-equal "true" give true, so "yes" gives false.
        if (type == typeof(bool)) return cell == "1" || cell.ToLower() == "true";
        if (type.IsPrimitive) return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
        // Lists, dictionaries and nested classes such as Monster_Ability come from JSON text in
        // the cell.
        return JsonConvert.DeserializeObject(cell, type);
    }
}
