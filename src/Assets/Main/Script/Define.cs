/*
 * Collects the game-wide settings in one place: constant paths, screen size, stage limits, balance
 * numbers, colour tables, delegate types, enums and the endless-mode stage groups. `const` members
 * are fixed at compile time. The `static` fields and arrays are shared, mutable state that any
 * code can overwrite at runtime. The class is `partial`, so other declarations can add members to
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Define
{
    //路径
    public const string CSV_PATH = "Csv/";
    /// <summary>
    /// Init_Game checks for this PlayerPrefs key to decide whether to load an existing save or
    /// create a new one.
    /// </summary>
    public const string SAVE_NAME = "Save";
    public const string CONFIGURE_NAME = "Option";
    public const string COLLECTION_PATH = "Prefabs/Collection/";
    //界面
    public const int SCREEN_WIDTH = 640;
    public const int SCREEN_HEIGHT = 1136;
    //提示数目
    public const int TIPS_COUNT = 16;

    /// <summary>
    /// Both rects start as `new Rect()`, all zero. Being static and non-readonly, their values are
    /// whatever code last assigned.
    /// </summary>
    public static Rect SAVE_AREA = new Rect();
    public static Rect CREATE_AREA = new Rect();

    //关卡
    public const int MIN_STAGE_ID = 1;
    /// <summary>
    /// The stage IDs run from 1 to 45. ENDLESS_UNLOCK (30) falls inside that range, and 45 is also
    /// the last ID listed in Endless_Stage.
    /// </summary>
    public const int MAX_STAGE_ID = 45;
    public const int ENDLESS_UNLOCK = 30;

    //音乐
    public const float BGM_FADE_OUT_TIME = 2.0f;
    public const float BGM_SWITCH_DELAY = 1.0f;
    public const float MOSQUITO_WARMING_FADE_OUT_TIME = 0.5f;

    //成就
    public static int[,] ACHIEVE_COUNT = new int[,] {
        //0关卡
        { 100, 600, 3000, 15000, 50000},
        //1击杀
        { 50, 300, 1500, 7500, 25000},
        //2生产
        { 30, 150, 750, 3000, 10000},
        //3升级
        { 10, 50, 200, 500, 1000},
        //4累充
        { 5,15,30,60,100},
        //5掠夺
        { 2,4,6,8,9},
    };
    /// <summary>
    /// Has five entries, which line up with the five columns in each ACHIEVE_COUNT row; for
    /// example, index 0 pairs 100 with the first column.
    /// </summary>
    public static int[] ACHIEVE_REWARD = new int[]{
         100,250,500,750,1000,
    };

    //闯关
    public const int MAX_BATTLE_COUNT = 25;
    //射击
    public const int MAX_BITE_COUNT = 6;
    //技能
    public const int MAX_SKILL_LEVEL = 10;
    public const int KILL_REWARD_FACTOR = 10;
    public const float VACUUM_DRAG_SPEED = 1000f;
    public const float VACUUM_MAX_SPEED_FACTOR = 3f;
    public const float VACUUM_DRAG_DIS_SPEED = 50f;

    //战员
    public const int EQUIP_COUNT = 5;

    //无尽
    public const int ENDLESS_ITEM_LIMIT = 30;

    //工厂
    public const int FACTORY_LINE_UPGRADE_COST = 100;
    public const int FACTORY_LINE_UPGRADE_FACTOR = 10;
    public const int FACTORY_LINE_LIMIT = 6;

    public const int FACTORY_STORAGE_UPGRADE_BASIC = 500;
    public const int FACTORY_STORAGE_UPGRADE_FACTOR = 2;

    public const int FACTORY_STORAGE_BASE = 20;
    public const int FACTORY_STORAGE_UPGRADE = 5;

    public const int STORE_TYPE_COUNT = 6;
    public const int CHEST_TYPE_COUNT = 10;

    //加速
    public const int LINE_SPEED_UP_COST = 600;

    //时间
    public const float REST_TIME = 2.0f;

    //蚊子
    public const float MOSQUITO_ROTATE_SPEED = 60f;
    public const float ACCELERATE_FACTOR = 7.5f;
    public const float FURY_INCREASE = 30f;
    public const float FURY_DECREASE = 15f;
    public const float HIT_SPEED_UP_TIME = 0.5f;
    public const float SUMMON_INVINCIBLE_TIME = 0.3f;
    public const float MOSQUITO_MAD_FACTOR = 1.5f;

    /// <summary>
    /// The base HP values follow the order of the Character enum, from Father (16) down to Cat (6).
    /// </summary>
    public const int PLAYER_BASIC_HP_FATHER = 16;
    public const int PLAYER_BASIC_HP_MOTHER = 12;
    public const int PLAYER_BASIC_HP_SISTER = 8;
    public const int PLAYER_BASIC_HP_CAT = 6;

    public const int UNLOCK_COST_MOTHER = 50000;
    public const int UNLOCK_COST_SISTER = 100000;
    public const int UNLOCK_COST_CAT = 150000;

    /// <summary>
    /// These three portrait fractions decrease: 1, then 0.6, then 0.3.
    /// </summary>
    public const float POTRAIT_1_HP = 1f;
    public const float POTRAIT_2_HP = 0.6f;
    public const float POTRAIT_3_HP = 0.3f;

    public const int BASIC_STRENGTH_DAMAGE = 10;
    public const int STRENGTH_DAMAGE_PER_LV = 3;
    public const float CHARM_EFFECT_PER_LV = 0.05f;
    public const float AGILE_EFFECT_PER_LV = 0.05f;

    public const float POISON_EFFECT_TIME = 0.35f;
    //污染范围
    public const float POISON_EFFECT_DIS = 30f;
    public const float BITE_AWAKE_TIME = 3f;
    public const int MOSQUITO_SE_TIME = 10;
    public const int ENDLESS_REINFORCE_COUNT = 20;
    public const int ENDLESS_SKILL_LEVEL = 4;
    public const int ENDLESS_REFRESH_COST = 300;

    /// <summary>
    /// This static property stays null until some code assigns a dictionary to it.
    /// </summary>
    public static Dictionary<string, Tag> tag { get; set; }

    //颜色设置
    public static Color[] FLOAT_DAMAGE = new Color[]{
         Utils.Set_Color(212,75,87),
        Utils.Set_Color(152,135,166),
        Utils.Set_Color(122,176,183),
        Utils.Set_Color(136,167,101),
    };
    /// <summary>
    /// The second button colour uses the same RGB (212,75,87) as the first FLOAT_DAMAGE entry.
    /// </summary>
    public static Color[] BUTTON_COLOR = new Color[]{
        Utils.Set_Color(145, 114, 104),Utils.Set_Color(212, 75, 87)
    };
    /// <summary>
    /// Five shades go from white through yellow and orange to pure red (255,0,0).
    /// </summary>
    public static Color[] FURY_COLOR = new Color[] {
            Color.white,Utils.Set_Color(238,255,158),Utils.Set_Color(255,202,86),Utils.Set_Color(255,133,87),Utils.Set_Color(255,0,0) };
    //性格能力颜色
    public static Color[] BAR_COLOR = new Color[] {
            Utils.Set_Color(244,170,162),Utils.Set_Color(190,159,210),Utils.Set_Color(186,229,181),Utils.Set_Color(190,230,219),Utils.Set_Color(247,238,184),Utils.Set_Color(254,204,186),Utils.Set_Color(221,225,250) };

    /// <summary>
    /// Has seven limits, the same count as BAR_COLOR, so index i in one array pairs with index i in
    /// the other.
    /// </summary>
    public static float[] BAR_LIMIT = new float[] { 600f, 70f, 250f, 20f, 15f, 36f, 0.5f };

    //文本颜色
    public static string[] TEXT_COLOR = new string[]
    {
        "<color=#c18d6e>",
        "<color=#a59762>",
        "<color=#846d98>",
        "<color=#aa2125>",
        "<color=#8CC88A>"
    };
    /// <summary>
    /// This closes a TEXT_COLOR opening tag in rich text; for example, TEXT_COLOR[3] + "x" +
    /// COLOR_END colours the "x".
    /// </summary>
    public static string COLOR_END = "</color>";

    //委托
    public delegate void CallBack();
    /// <summary>
    /// The bool tells the caller whether the ad finished with success.
    /// </summary>
    public delegate void Ad_CallBack(bool Is_Success);

    //关卡类型
    public enum Game_Phase
    {
        Normal,
        Boss,
        Rest
    };

    //成就类型
    public enum Achieve_Type
    {
        Stage,
        Kill_Type,
        Produce,
        Upgrade_Skill,
        Special,
    };

    //战员
    public enum Character
    {
        Father,
        Mother,
        Older_Sister,
        Baby_Sister,
        /// <summary>
        /// The explicit 4 matches the value Cat would get anyway, since Baby_Sister is 3.
        /// </summary>
        Cat = 4,
    }

    //蚊子行为状态
    public enum Mosquito_State
    {
        Come,//来临 
        Leave,//飞走
        Hung,//悬停
        Drink,//吸血
        Bite,//噬咬
        Fury,//狂暴
        Dodge, //闪避
    }

    //类型
    public enum Skill_Target_Type
    {
        Tap, Point, Area, All, Swallow, Player
    };

    //道具类型
    public enum Skill_Type
    {
        Weapon,//武器
        Armor,//防具
        Food,//消耗
        Other,//其他
    }

    //回收类型
    public enum Recycle_Type
    {
        Recyclable,//可回收
        Poison,//有毒
        Rotten,//腐烂
        Other,//其他
    }

    //语言类型
    public enum Language
    {
        CN,
        EN,
    }

    //蚊子能力
    public enum Mosquito_Ability
    {
        NoUse,
        Random_Summon,
        Spore,
    }

    //阶段
    public enum Tutorial_Step
    {
        /// <summary>
        /// Values are implicit and sequential, so inserting a member renumbers every later step,
        /// including the factory steps.
        /// </summary>
        Mosquito_Create, Mosquito_Bite, Lose_Blood,
        Tap_Kill, Normal_Hit, Monster_Group,
        Show_Item, Get_Item, Force_Use,
        Item_Buff, Item_CD,
        Get_Item_1, Force_Use_1, Protect_Item,
        Get_Item_2, Force_Use_2, Target_Show,
        Item_Package, Free_Kill, Boss_Show,
        Free_Kill_1,
        Victory,
        Tutorial_End,

        Prepair_Equip,
        Prepair_End,

        Factory_Enter,
        Factory_New_Line_1,
        Factory_New_Line_2,
        Factory_Set_Item_1,
        Factory_Set_Item_2,
        Factory_Storage_Up_1,
        Factory_Storage_Up_2,
        Factory_Speed_Up_1,
        Factory_Speed_Up_2,
        Factory_Get_Item, Factory_Speech,
        Factory_End,
    }

    /// <summary>
    /// Eight groups list stage IDs as strings. Together they cover 4 to 45, each exactly once;
    /// stages 1 to 3 appear in none of them.
    /// </summary>
    public static List<List<string>> Endless_Stage = new List<List<string>>(){
         new List<string>(){"4","5"}
         , new List<string>(){ "7","10","13","16","19","22" }
        ,new List<string>(){ "6","8","11","14","17","20","23" }
        ,new List<string>(){ "9","12","15","18","21","24" }
        ,new List<string>(){ "25","26","27","28","29","30","31","32","33","34","35","36","37","38","39" }
        ,new List<string>(){ "40","41","42" }
        ,new List<string>(){ "43","44" }
        ,new List<string>(){ "45" }
    };
}
