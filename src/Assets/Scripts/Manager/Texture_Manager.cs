/*
 * Exposes sprite sets through a singleton that only the first instance claims. Awake on that
 * instance fills two name-keyed dictionaries from serialized sprite lists, so callers can look up
 * icons by sprite name.
 */
using System.Collections.Generic;
using UnityEngine;

public class Texture_Manager : MonoBehaviour
{
    private static Texture_Manager instance;
    /// <summary>
    /// Returns null until the first instance has run Awake.
    /// </summary>
    public static Texture_Manager Ins() { return instance; }

    //头像
    public Sprite[] Character_Potrait;
    //光环
    public Sprite[] Buff_Ring;
    //奖杯
    public Sprite[] Achieve_Cups;
    //关卡背景
    public Sprite Stage_BG_normal;
    public Sprite Stage_BG_lock;
    //模式图标
    public Sprite[] Amount_Mode;
    public Sprite[] Hp_Mode;
    public Sprite[] Blind_Mode;
    public Sprite[] Blood_Mode;
    //技能升阶
    public List<Sprite> Skill_Rank;
    //界面
    [SerializeField]
    private List<Sprite> Mosquito_Icon_List;
    [SerializeField]
    private List<Sprite> Skill_Icon_List;
    public List<Sprite> Skill_Type_Icon;

    //类型与背景的映射
    [HideInInspector]
    public Dictionary<string, Sprite> Mosquito_Icon = new Dictionary<string, Sprite>();
    //类型与背景的映射
    [HideInInspector]
    public Dictionary<string, Sprite> Skill_Icon = new Dictionary<string, Sprite>();

    void Awake()
    {
        // Later instances neither replace the singleton nor fill their dictionaries.
        if (instance == null)
        {
            instance = this;
            init();
        }
    }

    /// <summary>
    /// Dictionary.Add throws if two sprites in one list share a name, which stops the rest of the
    /// loading.
    /// </summary>
    private void init()
    {
        foreach (Sprite sp in Mosquito_Icon_List)
        {
            Mosquito_Icon.Add(sp.name, sp);
        }
        foreach (Sprite sp in Skill_Icon_List)
        {
            Skill_Icon.Add(sp.name, sp);
        }
    }
}
