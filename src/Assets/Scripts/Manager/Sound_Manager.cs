/*
 * Reads every SE_Collection component on the SE_Collection prefab under Define.COLLECTION_PATH. It
 * indexes their audio clips by effect type and clip name, in a component added to
 * Dont_Destory_Root on first access.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sound_Manager : MonoBehaviour
{
    private static Sound_Manager instance;
    private Dictionary<Define.SE_Type, Dictionary<string, AudioClip>> se_list
        = new Dictionary<Define.SE_Type, Dictionary<string, AudioClip>>();

    public static Sound_Manager Ins()
    {
        if (instance == null)
        {
            instance = GameObject.Find("Dont_Destory_Root").AddComponent<Sound_Manager>();
            instance.init();
        }
        return instance;
    }

    private bool is_inited;
    private void init()
    {
        if (is_inited)
            return;
        is_inited = true;
        read_se();
    }

    //读取音效
    private void read_se()
    {
        GameObject se_root = Resources.Load(Define.COLLECTION_PATH + "SE_Collection") as GameObject;
        SE_Collection[] icons = se_root.GetComponents<SE_Collection>();
        foreach (SE_Collection col in icons)
        {
            Dictionary<string, AudioClip> ac_dic = new Dictionary<string, AudioClip>();
            set_up_se_list(ref ac_dic, col);
            // Dictionary.Add throws on a repeated key, so two components with the same type stop
            // loading there.
            se_list.Add(col.type, ac_dic);
        }
    }
    //加载音效
    private void set_up_se_list(ref Dictionary<string, AudioClip> ac_dic, SE_Collection sc)
    {
        foreach (AudioClip ac in sc.se_list)
        {
            // Clip names must differ within one collection, or Add throws and the remaining clips
            // are skipped.
            ac_dic.Add(ac.name, ac);
        }
    }

    //获取音效
    private AudioClip get_se(Define.SE_Type se_type, string se_name)
    {
        // Both lookups use the indexer, so an unknown type or name throws KeyNotFoundException
        // instead of returning null.
        return se_list[se_type][se_name];
    }
}
