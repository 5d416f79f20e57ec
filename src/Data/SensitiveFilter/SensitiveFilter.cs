/*
 * Keeps one lazily built instance that loads a sensitive-word list from a Unity text resource and
 * compiles it into regexes, plus a static check that a name is 1 to 18 word characters. Filter
 * hands its input back unchanged, and CheckStrMatch needs no instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// 敏感词过滤管理类
/// </summary>
public class SensitiveFilter
{
    // 敏感词库路径
    static string text_path = "Sensitive/SensitiveWords";
    // 正则表达式检查名字是否合法
    public static string checkStr = "^\\w{1,18}$";
    private static SensitiveFilter _uniq;
    /// <summary>
    /// First access builds the instance, which runs init and loads the resource.
    /// </summary>
    public static SensitiveFilter uniq
    {
        get
        {
            if (_uniq == null)
            {
                _uniq = new SensitiveFilter();
            }
            return _uniq;
        }
    }

    /// <summary>
    /// Each entry is an alternation of up to four escaped words.
    /// </summary>
    List<Regex> reg_list = new List<Regex>();

    private SensitiveFilter()
    {
        init();
    }

    void init()
    {
        // 读取敏感词库文件
        string filterText = Resources.Load<TextAsset>(text_path).text;
        // 替换掉文件中可能会出现的正则表达式符号
        string str = filterText.Replace("\r", "").Replace("*", "\\*").Replace("(", "\\(")
            .Replace(")", "\\)").Replace("|", "\\|").Replace("?", "\\?").Replace("\n", "|").Replace("||", "|");
        // 负责检测每一行是否检测到终尾
        int bar_count = 0;
        string str_temp = string.Empty;
        // Every fourth bar closes a group, so "a|b|c|d|e" yields the regexes "a|b|c|d" and "e".
        foreach (char chr in str.ToCharArray())
        {
            if (chr == '|')
            {
                str_temp += chr.ToString();
                bar_count++;
                if (bar_count >= 4)
                {
                    bar_count = 0;
                    // Drops the fourth bar so the pattern does not end in an empty alternative.
                    str_temp = str_temp.Substring(0, str_temp.Length - 1);
                    reg_list.Add(new Regex(str_temp));
                    str_temp = string.Empty;
                }
            }
            else
            {
                str_temp += chr.ToString();
            }
        }
        // 加上最后一个正则
        reg_list.Add(new Regex(str_temp));
    }

    /// <summary>
    /// 敏感词过滤方法
    /// </summary>
    /// <param name="input_str">输入的文本</param>
    /// <returns>过滤后的文本</returns>
    public string Filter(string input_str)
    {
        return input_str;//暂时不启用敏感词过滤
    }

    /// <summary>
    /// 正则表达式检查名字是否合法
    /// </summary>
    /// <param name="str">要检查的字符串</param>
    /// <returns>检查结果</returns>
    public static bool CheckStrMatch(string str)
    {
        if (string.IsNullOrEmpty(str))
            return false;
        // checkStr is anchored at both ends, so "abc def" fails on the space and a 19-character
        // name fails on length.
        if (!Regex.IsMatch(str, checkStr))
            return false;
        return true;
    }
}
