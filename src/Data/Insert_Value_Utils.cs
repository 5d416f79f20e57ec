/*
 * Replaces placeholders written as [Params_n] in a string with the n-th argument, either in a
 * string given directly or in the translation of a localization key.
 */
using UnityEngine;

public class Insert_Value_Utils
{
    /// <summary>
    /// 按本地化键取文本并替换参数
    /// </summary>
    public static string Do_Insert_Value_By_Key(string key, params string[] insert_str_list)
    {
        return Do_Insert_Value(I2.Loc.LocalizationManager.GetTermTranslation(key), insert_str_list);
    }

    /// <summary>
    /// 将文本中的[Params_n]替换为对应参数
    /// </summary>
    public static string Do_Insert_Value(string input_str, params string[] insert_str_list)
    {
        if (insert_str_list.Length >= 1)
        {
            for (int i = 0; i < insert_str_list.Length; i++)
            {
                // Replacements run in index order, so an argument that itself contains a later
                // placeholder is replaced again. For example, arguments ("[Params_1]", "x") turn
                // "[Params_0]" into "x".
                input_str = input_str.Replace("[Params_" + i.ToString() + "]", insert_str_list[i]);
            }
        }
        return input_str;
    }
}
