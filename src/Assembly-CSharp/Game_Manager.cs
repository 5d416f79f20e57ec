/*
 * Runs one play session through a single instance that Awake stores for Ins(). Start calls
 * new_game, which resets the counters, sets the per-character factors, builds the equipped skills
 * and picks the stage, and then play begins unless an ad is offered first. Once play is started,
 * each Update regenerates health from will and spawns mosquitoes from a weighted key list through
 * the Normal, Boss and Rest phases. It then drives the skills, the mosquitoes, the blind overlay,
 * shield building and the effects, in that order. Mosquitoes and effects are reused from stacks of
 * deactivated objects, and each object's in_list_id records its slot in mosquito_list or
 * effect_list, where a dead object's slot becomes null.
 */
using System.Collections.Generic;
using UnityEngine;

public class Game_Manager : MonoBehaviour {
    /// <summary>
    /// Set by Awake, so Ins() returns null until this component has woken, and a later Awake
    /// replaces it.
    /// </summary>
    private static Game_Manager instance;

    [SerializeField]
    private Transform effect_trans;
    
    public Transform vacuum_trans;

    [HideInInspector]
    public static int Auto_Enter_ID = 1;

    /// <summary>
    /// These static mode flags are read in Awake and new_game but are never cleared here, so they
    /// must be set before the scene loads and they persist into the next session.
    /// </summary>
    [HideInInspector]
    public static bool Is_Tutorial;
    [HideInInspector]
    public static bool Is_Endless;

    [HideInInspector]
    public static string Stage_Index;

    [HideInInspector]
    public static bool Is_One_Blood; //所有生命上帝设为1，关卡生命变为一格 any play count as failure

    [HideInInspector]
    public static bool Is_Double_Hp; //所有吸血鬼生命设为两倍 doubles mosquitoes hp
    [HideInInspector]
    public static bool Is_Double_Amount; //刷新速度变为一半（注意间隔不是数量），数量变2倍 2x amount of mosquitoes

    [HideInInspector]
    public static bool Is_Blind; //巢穴范围变小，咬住后一段时间后完全黑屏，黑掉的范围模仿莽荒纪shadow mosquito big area and wide range

    // 技能增益扰动效果 skills gain interference
    [HideInInspector]
    public static int Strength_Factor = 1; //力量倍率
    [HideInInspector]
    public static float Charm_Factor = 1f; //魅力倍率
    [HideInInspector]
    public static float Agile_Factor = 1f; //敏捷倍率
    [HideInInspector]
    public static float Will_Factor = 1f; //意志倍率
    [HideInInspector]
    public float Skill_Save_Factor;
    [HideInInspector]
    public int Damage_Factor;
    [HideInInspector]
    public float Skill_CD_Factor;
    /// <summary>
    /// Attack_Factor speeds up the spawn countdown in Update, and Mosquito_Die divides it by
    /// MOSQUITO_MAD_FACTOR once the last command mosquito dies.
    /// </summary>
    [HideInInspector]
    public float Attack_Factor;
    [HideInInspector]
    public int kills_count;

    [HideInInspector]
    public int blood, blood_limit, shield, shield_counter_damage;
    [HideInInspector]
    public Rule.Skill_Data shield_skill;
    [HideInInspector]
    public Rule.Skill_Lv_Power shield_power;
    /// <summary>
    /// While this is true, Update counts shield_building_timer down to zero and then loads the
    /// shield values from shield_power.
    /// </summary>
    [HideInInspector]
    public bool is_shield_building;
    [HideInInspector]
    public float shield_building_timer;

    [HideInInspector]
    public int kill_reward; //玩家通过击杀蚊子获得的奖励

    [HideInInspector]
    public float Hp_factor;
    /// <summary>
    /// Amount_factor scales both the mosquito quota of each stage and the speed of the spawn
    /// countdown.
    /// </summary>
    float Amount_factor;
    Define.Game_Phase game_phase;
    const int CREATE_LIMIT = 25; //屏幕内最大存在数
    /// <summary>
    /// Multiplies every randomized spawn interval. new_game sets it to 1.
    /// </summary>
    float Create_Factor;
    [HideInInspector]
    public bool is_game_end;
    bool is_game_start;

    /// <summary>
    /// Seconds until the next spawn attempt. At zero or below, Update tries to spawn every frame
    /// until it can.
    /// </summary>
    float create_timer;
    /// <summary>
    /// Normal-phase spawns left before the boss or rest phase starts. Boss followers do not reduce
    /// it.
    /// </summary>
    int create_count;
    [HideInInspector]
    public int total_alive, total_bite;
    /// <summary>
    /// Each mosquito key is repeated as many times as its weight, so a uniform random index gives a
    /// weighted pick.
    /// </summary>
    List<string> weight_create_list;

    [HideInInspector]
    public List<Mosquito> mosquito_list;
    //points to existing mosquito, idle points to null
    Stack<int> idle_mosquito_index;
    Stack<Mosquito> dead_mosquito_pool;

    [HideInInspector]
    public List<Effect> effect_list;
    Stack<int> idle_effect_index;
    Stack<Effect> dead_effect_pool;

    [HideInInspector]
    public List<Skill> skill_list;
    [HideInInspector]
    public float Speed_Factor;
    [HideInInspector]
    public Dictionary<string, float> Posion;
    [HideInInspector]
    public float Tap_Factor;
    [HideInInspector]
    public int Dispel_Buff_Count;
    [HideInInspector]
    public int Awake_Buff_Count;
    [HideInInspector]
    public int Mad_Buff_Count;

    public Blind_Eye blind_eye;
    [HideInInspector]
    public float total_boss_hp, total_boss_max_hp;

    public CapsuleCollider2D collider;

    [HideInInspector]
    public int endless_stage_count;
    [HideInInspector]
    public float game_timer;
    float se_timer;
    float will_recover;

    [HideInInspector]
    public Dictionary<string, int> Item_Consume;

    [HideInInspector]
    public bool free_revive, ad_revive;
    public static Game_Manager Ins()
    {
        return instance;
    }
    /// <summary>
    /// Counts the active modifiers to form a difficulty level. For example, Is_Double_Hp with
    /// Is_Blind gives level 2, which is appended to the stage name in the reported mission start.
    /// </summary>
    void Awake() {
        instance = this;
        if (Is_Endless) {
            TDGAMission.OnBegin("无尽模式");
        } else {
            int level = 0;
            if (Is_Double_Amount) {
                level++;
            }
            if (Is_Double_Hp) {
                level++;
            }
            if (Is_Blind) {
                level++;
            }
            if (Is_One_Blood) {
                level++;
            }
            TDGAMission.OnBegin(Stage_Index + " 难度" + level.ToString());
        }
    }
    /// <summary>
    /// new_game must run before Game_Start, because Update only works once is_game_start is true.
    /// In endless mode play starts and is paused at once so the reinforce screen shows first. When
    /// an ad is ready, play is not started here and waits for an outside Game_Start call.
    /// </summary>
    void Start () {
        new_game();
        if (Is_Endless || Is_Tutorial)
        {
            Game_Start();
            if (Is_Endless) {
                Pause();
                Game_UI_Root.Ins().Endless_Reinforce();
            }
        } else if (Ad_Manager.Ins().Has_Ad_Ready()) {
            Game_UI_Root.Ins().Show_Ad_On_Start();
        } else {
            Game_Start();
        }
        game_timer = 0;
    }

    /// <summary>
    /// Order matters here: endless_go_next must pick Stage_Index before the stage lookups at the
    /// end, and the one-blood override must follow the character's blood_limit and come before
    /// blood is filled from it.
    /// </summary>
    void new_game () {
        //init data
        free_revive = false;
        ad_revive = false;
        // One zero counter is created for each skill that is flagged as an item.
        Item_Consume = new Dictionary<string, int>();
        foreach (KeyValuePair<string, Rule.Skill_Data> kv in Sys_Data.Ins().Skill) {
            if (kv.Value.Is_Item) {
                Item_Consume.Add(kv.Key, 0);
            }
        }
        Tutorial_Mgr.tutorial_step = Define.Tutorial_Step.Mosquito_Create;
        Strength_Factor = Define.BASIC_STRENGTH_DAMAGE;
        Charm_Factor = 1f;
        Agile_Factor = 1f;
        // Will starts at zero, so only the Cat regenerates health.
        Will_Factor = 0f;
        if (Is_Endless) {
            switch (Game_Data.Ins().Fighting_Character) {
                case Define.Character.Father:
                    // Endless mode uses fixed character stats instead of the saved levels.
                    Strength_Factor = 40; //等效力量100
                    blood_limit = Define.PLAYER_BASIC_HP_FATHER;
                    break;
                case Define.Character.Mother:
                    Charm_Factor = 1.5f; //等效魅力50
                    blood_limit = Define.PLAYER_BASIC_HP_MOTHER;
                    break;
                case Define.Character.Older_Sister:
                    Agile_Factor = 1.5f;
                    blood_limit = Define.PLAYER_BASIC_HP_SISTER;
                    break;
                case Define.Character.Cat:
                    // This gives one health point every six seconds through the will_recover
                    // accumulator in Update.
                    Will_Factor = 1f / 6f;
                    blood_limit = Define.PLAYER_BASIC_HP_CAT;
                    break;
                default:
                    break;
            }
        } else {
            switch (Game_Data.Ins().Fighting_Character) {
                case Define.Character.Father:
                    // The bonus grows linearly with the saved level: base damage plus Strength_Lv
                    // times the per-level damage.
                    Strength_Factor = Define.BASIC_STRENGTH_DAMAGE + Game_Data.Ins().Strength_Lv * Define.STRENGTH_DAMAGE_PER_LV;
                    blood_limit = Define.PLAYER_BASIC_HP_FATHER;
                    break;
                case Define.Character.Mother:
                    Charm_Factor = (1f + Game_Data.Ins().Charm_Lv * Define.CHARM_EFFECT_PER_LV);
                    blood_limit = Define.PLAYER_BASIC_HP_MOTHER;
                    break;
                case Define.Character.Older_Sister:
                    Agile_Factor = (1f + Game_Data.Ins().Agile_Lv * Define.AGILE_EFFECT_PER_LV);
                    blood_limit = Define.PLAYER_BASIC_HP_SISTER;
                    break;
                case Define.Character.Cat:
                    // For example, Will_Lv 10 gives 10/60 = 1/6, which is one health point every
                    // six seconds.
                    Will_Factor = Game_Data.Ins().Will_Lv / 60f;
                    blood_limit = Define.PLAYER_BASIC_HP_CAT;
                    break;
                default:
                    break;
            }
        }
        is_game_end = false;
        Skill_Save_Factor = 0;
        Damage_Factor = 1;
        Skill_CD_Factor = 1f;
        Attack_Factor = 1;
        // Fresh pools and lists drop every mosquito and effect reference from an earlier session.
        init_pool();
        init_skill();
        if (Is_Endless) {
            endless_stage_count = 0;
            endless_go_next();
        }

        kill_reward = 0;
        Hp_factor = 1f;
        Amount_factor = 1f;
        game_phase = Define.Game_Phase.Normal;
        Create_Factor = 1f;
        Speed_Factor = 1f;
        Posion = new Dictionary<string, float>();
        Dispel_Buff_Count = 0;
        Awake_Buff_Count = 0;
        Tap_Factor = 1f;
        shield = 0; shield_counter_damage = 0;
        shield_skill = null;
        shield_power = null;
        is_shield_building = false;
        create_timer = 0;
        weight_create_list = new List<string>();
        total_alive = 0; total_bite = 0;
        total_boss_hp = 0;
        total_boss_max_hp = 0;
        // Overrides the character's health limit, so any hit that gets past the shield ends the
        // run.
        if (Is_One_Blood) {
            blood_limit = 1;
        }
        if (Is_Double_Hp) {
            Hp_factor *= 2f;
        }
        if (Is_Double_Amount) {
            Amount_factor *= 2f;
        }
        Camera_Manager.Ins().Set_LightMask(Is_Blind);
        if (Is_Blind) {
            blind_eye.Init();
        }
        blood = blood_limit;
        // The quota is rounded up. For example, Monster_Amount 15 with Amount_factor 2 gives 30,
        // and with 1.05 it gives ceil(15.75) = 16.
        create_count = Mathf.CeilToInt(Sys_Data.Ins().Stage[Stage_Index].Monster_Amount * Amount_factor);
        Set_Create_Weight(Sys_Data.Ins().Stage[Stage_Index].Monster_List);
        se_timer = 5f;
    }

    /// <summary>
    /// Rebuilds the weighted list. For example, {A:3, B:1} becomes [A,A,A,B], so A is picked 3
    /// times in 4. Keys with zero or negative weight are left out, and an empty result makes
    /// Add_Mosquito(sd) spawn nothing.
    /// </summary>
    void Set_Create_Weight(Dictionary<string, int> weight_list)
    {
        weight_create_list.Clear();
        foreach (KeyValuePair<string, int> kv in weight_list)
        {
            if (kv.Value > 0) {
                for (int i = 0; i < kv.Value; ++i) {
                    weight_create_list.Add(kv.Key);
                }
            }
        }
    }

    void init_pool() {
        mosquito_list = new List<Mosquito>();
        idle_mosquito_index = new Stack<int>();
        dead_mosquito_pool = new Stack<Mosquito>();

        effect_list = new List<Effect>();
        idle_effect_index = new Stack<int>();
        dead_effect_pool = new Stack<Effect>();
    }

    /// <summary>
    /// Builds exactly EQUIP_COUNT slots, so equips must hold at least that many entries. An empty
    /// or "NoUse" entry becomes a null slot, which keeps each slot index equal to the index that
    /// Do_Skill and Replace_Skill use.
    /// </summary>
    public void init_skill() {
        skill_list = new List<Skill>();
        List<string> equips;
        if (Is_Tutorial || Is_Endless) {
            equips = new List<string> { "Hand", "NoUse", "NoUse", "NoUse", "NoUse" };
        } else {
            equips = Game_Data.Ins().Equip_List;
        }
        for (int i = 0; i < Define.EQUIP_COUNT; ++i) {
            string equip_name = equips[i];
            if (equip_name.Length > 0 && equip_name != "NoUse")
            {
                Rule.Skill_Data sd = Sys_Data.Ins().Skill[equip_name];
                // The skill component type is found at runtime from the Class_Name text in the
                // skill data and added to this GameObject.
                System.Type s_type = System.Type.GetType(sd.Class_Name);
                Skill s = gameObject.AddComponent(s_type) as Skill;
                s.On_Begin(sd);
                skill_list.Add(s);
            } else {
                skill_list.Add(null);
            }
        }
        Game_UI_Root.Ins().Init_Skill_Btn();
    }

    /// <summary>
    /// Does nothing until Game_Start or Pause_Resume sets is_game_start, so Pause freezes spawning,
    /// regeneration and every update driven from here.
    /// </summary>
    void Update () {
        if (!is_game_start) {
            return;
        }
        game_timer += Time.deltaTime;
        // will_recover accumulates fractional health. At most one point is restored per frame, and
        // subtracting 1 keeps the remainder for the next point.
        will_recover += Time.deltaTime * Will_Factor;
        if (will_recover >= 1f) {
            will_recover--;
            blood++;
            if (blood > blood_limit) blood = blood_limit;
            Game_UI_Root.Ins().potrait_mgr.Reset_Potrait();
        }
        // The sound countdown speeds up with the square root of the living count, so 4 mosquitoes
        // fill it twice as fast as 1.
        se_timer += Time.deltaTime * Mathf.Sqrt(total_alive);
        if (se_timer > Define.MOSQUITO_SE_TIME) {
            se_timer = 0f;
            Audio_Manager.Ins().play_mosquito_sound();
        }
        // With Amount_factor 2 the countdown runs twice as fast, so spawn intervals are halved.
        create_timer -= Time.deltaTime * Attack_Factor * Amount_factor;
        if (create_timer <= 0) {
            //create new mosquito
            switch (game_phase) {
                case Define.Game_Phase.Normal:
                    Rule.Stage_Data sd = Sys_Data.Ins().Stage[Stage_Index];
                    // The Normal quota is used up, so the stage either moves to its boss, with
                    // followers drawn from Follower_List, or rests until the screen is clear.
                    if (create_count <= 0) {
                        if (sd.Boss.Length > 0 && sd.Boss != "NoUse") { //add boss
                            game_phase = Define.Game_Phase.Boss;
                            Mosquito m_boss = Add_Mosquito(sd, sd.Boss);
                            m_boss.is_boss = true;
                            Game_UI_Root.Ins().Set_Boss_Icon(Sys_Data.Ins().Monster[sd.Boss]);
                            create_timer = Random.Range(0.85f, 1.15f) * sd.Follower_Generate_Speed * Create_Factor;
                            Set_Create_Weight(Sys_Data.Ins().Stage[Stage_Index].Follower_List);
                        } else {
                            game_phase = Define.Game_Phase.Rest;
                            create_timer = Define.REST_TIME;
                        }
                    } else {
                        // In the tutorial, before Free_Kill, a mosquito only spawns when none are
                        // alive or during the item steps. From Free_Kill on, spawns come every
                        // 0.15 seconds.
                        if (Is_Tutorial) {
                            if (Tutorial_Mgr.tutorial_step >= Define.Tutorial_Step.Free_Kill) {
                                if (total_alive < CREATE_LIMIT) {
                                    create_timer = 0.15f;
                                    Add_Mosquito(sd);
                                    create_count--;
                                }
                            } else if ((total_alive <= 0 || (Tutorial_Mgr.tutorial_step >= Define.Tutorial_Step.Get_Item && Tutorial_Mgr.tutorial_step <= Define.Tutorial_Step.Item_Package)) && total_alive < CREATE_LIMIT) {
                                create_timer = Random.Range(0.85f, 1.15f) * sd.Generate_Speed * Create_Factor; //spawn per second multi
                                Add_Mosquito(sd);
                                create_count--;
                            }
                        } else if (total_alive < CREATE_LIMIT) {
                            create_timer = Random.Range(0.85f, 1.15f) * sd.Generate_Speed * Create_Factor; //spawn per second multi
                            Add_Mosquito(sd);
                            create_count--;
                        }
                    }
                    break;
                // Followers keep spawning without limit until the boss check below finds no boss
                // health left.
                case Define.Game_Phase.Boss:
                    sd = Sys_Data.Ins().Stage[Stage_Index];
                    if (total_alive < CREATE_LIMIT)
                    {
                        create_timer = Random.Range(0.85f, 1.15f) * sd.Follower_Generate_Speed * Create_Factor; //spawn per second multi
                        Add_Mosquito(sd);
                    }
                    break;
                case Define.Game_Phase.Rest:
                    // Rest waits until every mosquito is dead. The tutorial never leaves this
                    // phase from here.
                    if (total_alive <= 0) {
                        if (Is_Endless) {
                            Pause();
                            Game_UI_Root.Ins().Endless_Reinforce();
                            endless_go_next();
                            //next loop //next endless factor
                            Hp_factor += 0.05f;
                            Amount_factor += 0.05f;
                            game_phase = Define.Game_Phase.Normal;
                            create_count = Mathf.CeilToInt(Sys_Data.Ins().Stage[Stage_Index].Monster_Amount * Amount_factor);
                            Set_Create_Weight(Sys_Data.Ins().Stage[Stage_Index].Monster_List);
                        } else if (!Is_Tutorial) {
                            //end stage
                            is_game_end = true;
                            Pause();
                            Game_UI_Root.Ins().Show_Victory_Stage();
                            // Returning here skips the rest of this frame's updates once victory
                            // is shown.
                            return;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        switch (game_phase) {
            case Define.Game_Phase.Normal:
                // An empty screen shortens a long wait to 0.1 to 0.3 seconds.
                if (total_alive <= 0 && create_timer > 0.3f) {
                    create_timer = Random.Range(0.1f, 0.3f);
                }
                break;
            case Define.Game_Phase.Boss:
                // The health of every living mosquito marked is_boss is summed each frame. A dead
                // boss's slot is null, so once no boss is left the sum is zero and the phase moves
                // to Rest.
                total_boss_hp = 0;
                total_boss_max_hp = 0;
                foreach (Mosquito m in mosquito_list) {
                    if (m != null && m.is_boss) {
                        total_boss_hp += m.hp;
                        total_boss_max_hp += m.max_hp;
                    }
                }
                if (total_boss_hp <= 0) {
                    total_boss_max_hp = 0;
                    game_phase = Define.Game_Phase.Rest;
                    create_timer = Define.REST_TIME;
                    
                }
                break;
            default:
                break;
        }

        foreach (Skill s in skill_list) {
            if (s != null) {
                s.Do_Update();
            }
        }

        // The count is captured first, so mosquitoes added during this loop are not updated until
        // the next frame. Slots emptied during the loop are skipped by the null check.
        int m_count = mosquito_list.Count;
        int bite = 0;
        for (int i = 0; i < m_count; ++i) {
            if (mosquito_list[i] != null) {
                if (mosquito_list[i].mosquito_state == Define.Mosquito_State.Drink) {
                    bite++;
                }
                mosquito_list[i].Do_Update();
            }
        }
        // The warning sound is switched only on transitions, from no bites to some and from some
        // back to none.
        if (total_bite <= 0 && bite > 0) {
            Audio_Manager.Ins().set_mosquito_warming(true);
        } else if (total_bite > 0 && bite <= 0) {
            Audio_Manager.Ins().set_mosquito_warming(false);
        }
        total_bite = bite;

        if (Is_Blind) {
            blind_eye.Do_Update();
        }

        if (is_shield_building) {
            shield_building_timer -= Time.deltaTime;
            if (shield_building_timer <= 0f) {
                is_shield_building = false;
                // The shield takes effect only when building finishes, and shield_power supplies
                // both its size and its counter damage.
                shield = shield_power.Shield;
                shield_counter_damage = shield_power.Damage;
                Game_UI_Root.Ins().Shield_Build_End(shield_skill);
            }
        }

        for (int i = 0; i < effect_list.Count; ++i) {
            if (effect_list[i] != null) {
                effect_list[i].Update_Position();
            }
        }

        if (Is_Tutorial) {
            Game_UI_Root.Ins().tutorial_mgr.Update_Step();
        }
    }
    /// <summary>
    /// Split bodies (is_divide_body) add no kill count, score or achievement progress, but they
    /// still go through Mosquito_Die.
    /// </summary>
    public void Kill_Mosquito(Mosquito mo)
    {
        if (!mo.is_divide_body) {
            kills_count++;
        }
        if (!Is_Tutorial && !mo.is_divide_body) {
            kill_reward += mo.mosquito_data.Score;
            Game_Data.Ins().Achieve_Kill_Type[mo.mosquito_data.Index]++;
        }
        Mosquito_Die(mo);
    }

    void Mosquito_Die(Mosquito mo) {
        // A command mosquito holds one count of the mad buff. When the count reaches zero, the
        // Attack_Factor boost is divided back out.
        if (mo.mosquito_data.Is_Command) {
            Mad_Buff_Count--;
            if (Mad_Buff_Count <= 0) {
                Attack_Factor /= Define.MOSQUITO_MAD_FACTOR;
            }
        }
        int id = mo.in_list_id;
        // The slot is set to null rather than removed, so the in_list_id of every other mosquito
        // stays valid.
        mosquito_list[id] = null;
        mo.gameObject.SetActive(false);
        dead_mosquito_pool.Push(mo);
        total_alive--;
    }

    void Add_Mosquito(Rule.Stage_Data sd) {
        if (weight_create_list.Count <= 0) {
            return;
        }
        string m_key = weight_create_list[Random.Range(0, weight_create_list.Count)];
        Add_Mosquito(sd, m_key);
    }

    /// <summary>
    /// Reuses a deactivated mosquito when one is pooled, otherwise creates one from the prefab. It
    /// places the mosquito at a random point inside CREATE_AREA with zero scale, and Do_Add
    /// receives the stage, key, health factor and that position.
    /// </summary>
    public Mosquito Add_Mosquito(Rule.Stage_Data sd, string m_key)
    {
        Mosquito msq = null;
        if (dead_mosquito_pool.Count > 0) {
            msq = dead_mosquito_pool.Pop();
            msq.gameObject.SetActive(true);
        } else {
            msq = Prefab_Manager.Ins().get_inited_obj("Prefabs/Mosquito").GetComponent<Mosquito>();
        }
        msq.transform.localPosition = new Vector3(Random.Range(Define.CREATE_AREA.xMin, Define.CREATE_AREA.xMax), Random.Range(Define.CREATE_AREA.yMin, Define.CREATE_AREA.yMax), 0);
        msq.transform.localScale = Vector3.zero;
        msq.Do_Add(sd, m_key, Hp_factor, msq.transform.localPosition); //pos for born egg
        
        if (idle_mosquito_index.Count > 0) {
            //add in last vaccant space
            int id = idle_mosquito_index.Pop();
            mosquito_list[id] = msq;
            msq.in_list_id = id;
        } else {
            //add at last
            msq.in_list_id = mosquito_list.Count;
            mosquito_list.Add(msq);
        }
        total_alive++;
        return msq;
    }

    /// <summary>
    /// Returns true when the bite cost health and false when it was blocked. Counter damage is
    /// dealt first, and if it kills the biter nothing further happens. Because Shield_Count also
    /// spends a shield point, a shield with counter damage loses two points to a one-damage bite.
    /// </summary>
    public bool Lose_Blood(Mosquito msq, int damage = 1) {
        if (shield > 0) {
            Shield_Count(msq);
            if (msq.hp <= 0) {
                //防反杀了
                return false;
            }
        }

        // A Through_Shield mosquito skips this block and its damage goes straight to blood,
        // leaving the shield untouched.
        if (shield >= damage && !msq.mosquito_data.Through_Shield)
        {
            shield -= damage;
            Game_UI_Root.Ins().Do_Gold_Screen();
            Audio_Manager.Ins().play_se("Shield_Block");
            if (shield_skill != null && !is_shield_building && shield <= 0) {
                Game_UI_Root.Ins().Shield_Break();
                shield_skill = null;
            }
            return false;
        } else {
            if (Is_Blind) {
                blind_eye.Be_Bite(msq.transform.position);
            }
            if (msq.mosquito_data.Through_Shield) {
                blood -= damage;
            } else {
                // A shield too small for the hit absorbs part of it and then empties. For example,
                // blood 5, shield 1 and damage 3 gives blood 3.
                blood = blood + shield - damage;
                shield = 0;
            }
            Game_UI_Root.Ins().Do_Red_Screen();
            Audio_Manager.Ins().play_se("Mosquito_SE_Bite");
            if (blood <= 0) {
                //game end
                if (Is_Tutorial) {
                    // The tutorial refills health instead of ending the run.
                    blood = blood_limit;
                } else {
                    is_game_end = true;
                    Pause();
                    Game_UI_Root.Ins().Show_Failure_Stage();
                }
            } else {
                //blood update
                if (shield_skill != null && !is_shield_building && shield <= 0) {
                    Game_UI_Root.Ins().Shield_Break();
                    shield_skill = null;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Acts only while counter damage is set, which assumes shield_skill is still assigned. Unless
    /// the skill breaks armor, the damage is reduced by the target's protection: 10 damage at
    /// Protect_Rate 0.3 deals 7.
    /// </summary>
    void Shield_Count(Mosquito msq) {
        if (shield_counter_damage > 0) {
            if (shield_skill.Sound_Effect_Name.Length > 0) {
                Audio_Manager.Ins().play_se(shield_skill.Sound_Effect_Name);
            }
            float dam = shield_counter_damage;
            if (!shield_skill.Is_Break_Armor) {
                dam *= 1 - msq.mosquito_data.Protect_Rate;
            }
            msq.Lose_Hp(dam, shield_skill.Index, true);
            if (shield_skill.Effect_Name.Length > 0) {
                Vector3 ep = msq.transform.position;
                // Lowering z by one places the hit effect in front of the mosquito.
                ep.z--;
                float scale = msq.transform.localScale.x * shield_skill.Effect_Scale;
                Add_Effect(shield_skill.Is_Break_Dark, ep, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(scale, scale, 1), shield_skill.Effect_Name, shield_skill);
            }
            shield--;
            if (shield <= 0) {
                Game_UI_Root.Ins().Shield_Break();
                shield_skill = null;
            }
        }
    }

    /// <summary>
    /// Anchors the effect at effect_trans with z forced to 500, ignoring any position the caller
    /// might want.
    /// </summary>
    public void Add_Bottom_Effect(bool is_break_dark, Vector3 angle, Vector3 scale, string effect_name, Rule.Skill_Data sk, Define.CallBack end_callback = null, params Define.CallBack[] event_list) {
        Vector3 vp = effect_trans.position;
        vp.z = 500f;
        Add_Effect(is_break_dark, vp, angle, scale, effect_name, sk, end_callback, event_list);
    }

    /// <summary>
    /// Takes an effect from the pool or the prefab, sets its layer, transform and animation, and
    /// then records its list slot in in_list_id for Kill_Effect.
    /// </summary>
    public void Add_Effect(bool is_break_dark, Vector3 pos, Vector3 angle, Vector3 scale, string effect_name, Rule.Skill_Data sk = null, Define.CallBack end_callback = null, params Define.CallBack[] event_list) {
        Effect effect = null;
        if (dead_effect_pool.Count > 0) {
            effect = dead_effect_pool.Pop();
            effect.gameObject.SetActive(true);
        } else {
            effect = Prefab_Manager.Ins().get_inited_obj("Prefabs/Effect").GetComponent<Effect>();
        }
        if (is_break_dark) {
            effect.gameObject.layer = 9;
        } else {
            effect.gameObject.layer = 0;
        }
        effect.transform.localScale = scale;
        effect.transform.localPosition = pos;
        effect.transform.eulerAngles = angle;
        effect.Do_Effect(effect_name, sk, end_callback, event_list);
        if (idle_effect_index.Count > 0) {
            int i = idle_effect_index.Pop();
            effect_list[i] = effect;
            effect.in_list_id = i;
        } else {
            effect.in_list_id = effect_list.Count;
            effect_list.Add(effect);
        }
    }
    /// <summary>
    /// Starts the effect at the mosquito's own scale and hands the target to Set_Follow_Target
    /// along with the extra scale.
    /// </summary>
    public void Add_Follow_Effect(Mosquito mo, float scale, string effect_name, Define.CallBack end_callback = null, params Define.CallBack[] event_list) {
        Effect effect = null;
        if (dead_effect_pool.Count > 0) {
            effect = dead_effect_pool.Pop();
            effect.gameObject.SetActive(true);
        } else {
            effect = Prefab_Manager.Ins().get_inited_obj("Prefabs/Effect").GetComponent<Effect>();
        }
        effect.gameObject.layer = 0;
        effect.transform.localScale = mo.transform.localScale;
        effect.Set_Follow_Target(mo, scale);
        effect.transform.eulerAngles = Vector3.zero;
        effect.Do_Effect(effect_name, null, end_callback, event_list);
        if (idle_effect_index.Count > 0) {
            int i = idle_effect_index.Pop();
            effect_list[i] = effect;
            effect.in_list_id = i;
        } else {
            effect.in_list_id = effect_list.Count;
            effect_list.Add(effect);
        }
    }

    public void Add_Light_Effect(Vector3 pos, Vector3 angle, Vector3 scale, string effect_name) {
        Effect effect = null;
        if (dead_effect_pool.Count > 0) {
            effect = dead_effect_pool.Pop();
            effect.gameObject.SetActive(true);
        } else {
            effect = Prefab_Manager.Ins().get_inited_obj("Prefabs/Effect").GetComponent<Effect>();
        }
        effect.gameObject.layer = 8;
        effect.transform.localPosition = pos;
        effect.transform.eulerAngles = angle;
        effect.transform.localScale = scale;
        effect.Do_Effect(effect_name);
        if (idle_effect_index.Count > 0) {
            int i = idle_effect_index.Pop();
            effect_list[i] = effect;
            effect.in_list_id = i;
        } else {
            effect.in_list_id = effect_list.Count;
            effect_list.Add(effect);
        }
    }
    /// <summary>
    /// Setting the slot to null keeps the other effects' in_list_id values valid. The effect is
    /// deactivated and stacked for reuse by the Add_*Effect methods.
    /// </summary>
    public void Kill_Effect(Effect effect) {
        int id = effect.in_list_id;
        effect_list[id] = null;
        effect.gameObject.SetActive(false);
        dead_effect_pool.Push(effect);
    }

    /// <summary>
    /// Passes the same value to Add_CD on every equipped skill.
    /// </summary>
    public void Reset_CD(float value) {
        foreach (Skill s in skill_list) {
            if (s != null) {
                s.Add_CD(value);
            }
        }
    }
    public void Skill_Awake() {
        if (Is_Blind) {
            blind_eye.Be_Bite(Vector2.zero);
        }
    }

    public void Game_Start() {
        is_game_start = true;
        if (Is_Tutorial) {
            Game_UI_Root.Ins().tutorial_mgr.Do_Step();
        }
    }

    /// <summary>
    /// id is the equip slot index, and empty slots ignore the call.
    /// </summary>
    public void Do_Skill(int id) {
        if (skill_list[id] != null) {
            skill_list[id].Do_Skill();
        }
    }

    /// <summary>
    /// Every third endless stage draws from one area further ahead. Counts 1 and 2 use area 0,
    /// count 3 uses area 2, and counts 4 and 5 use area 1. Multiples of three are clamped to the
    /// last area and all other counts to the second-last.
    /// </summary>
    private void endless_go_next() {
        endless_stage_count++;
        int area_index = endless_stage_count / 3;
        if (endless_stage_count % 3 == 0) {
            area_index += 1;
            if (area_index >= Define.Endless_Stage.Count) {
                area_index = Define.Endless_Stage.Count - 1;
            }
        } else {
            if (area_index >= Define.Endless_Stage.Count - 1) {
                area_index = Define.Endless_Stage.Count - 2;
            }
        }
        List<string> stage_list = Define.Endless_Stage[area_index];
        Stage_Index = stage_list[Random.Range(0, stage_list.Count)];
    }

    public void Pause() {
        is_game_start = false;
        // Clearing total_bite means the next Update sees the bite count as new and switches the
        // warning sound back on.
        total_bite = 0;
        // Audio keeps playing during the tutorial's bite step, and the tutorial never pauses
        // effects or the pause UI.
        if (!Is_Tutorial || Tutorial_Mgr.tutorial_step != Define.Tutorial_Step.Mosquito_Bite) {
            Audio_Manager.Ins().Do_Pause();
        }
        if (!Is_Tutorial) {
            foreach (Effect e in effect_list) {
                if (e != null) {
                    e.Stop_Effect();
                }
            }
            Game_UI_Root.Ins().Do_Pause();
        }
    }
    public void Pause_Resume() {
        is_game_start = true;
        Game_UI_Root.Ins().Resume_Pause();
        foreach (Effect e in effect_list) {
            if (e != null) {
                e.Resume_Effect();
            }
        }
        Audio_Manager.Ins().Resume_Pause();
    }

    /// <summary>
    /// The shield stays at zero for Shield_Prepair_Time. Update then applies the shield and counter
    /// damage from sp.
    /// </summary>
    public void Set_Shield(Rule.Skill_Data sd, Rule.Skill_Lv_Power sp) {
        shield_skill = sd;
        shield_power = sp;
        shield = 0;
        shield_counter_damage = 0;
        is_shield_building = true;
        shield_building_timer = sp.Shield_Prepair_Time;
        Game_UI_Root.Ins().Reset_Shield(sd);
    }

    public void Replace_Skill(int skill_id, Rule.Skill_Data new_skill) {
        if (skill_list[skill_id] != null) {
            // An active buff is ended before its component is destroyed.
            if (skill_list[skill_id].Buff_Timer > 0f) skill_list[skill_id].Buff_End();
            Destroy(skill_list[skill_id]);
        }
        System.Type s_type = System.Type.GetType(new_skill.Class_Name);
        Skill s = gameObject.AddComponent(s_type) as Skill;
        s.On_Begin(new_skill);

        skill_list[skill_id] = s;
        Game_UI_Root.Ins().Init_Skill_Btn();
    }

    public void Show_Miss_Text(Mosquito mo) {
        Game_UI_Root.Ins().Show_Miss_Text(mo.transform.position, mo.transform.localScale.x);
    }
    public void Show_Damage_Text(Mosquito mo, int value, bool is_poison) {
        if (is_poison) {
            Game_UI_Root.Ins().Show_Posion_Damage_Text(mo.transform.position, value, mo.transform.localScale.x);
        } else {
            Game_UI_Root.Ins().Show_Normal_Damage_Text(mo.transform.position, value, mo.transform.localScale.x);
        }
    }

    public void Tutorial_Go_Next() {
        // The step enum is advanced by one value, so the tutorial steps must be declared in play
        // order.
        Tutorial_Mgr.tutorial_step++;
        Game_UI_Root.Ins().tutorial_mgr.Do_Step();
    }

    /// <summary>
    /// Spawns 20 mosquitoes at once, ignoring CREATE_LIMIT, and does not reduce create_count.
    /// </summary>
    public void Add_Mosquito_Group() {
        Rule.Stage_Data sd = Sys_Data.Ins().Stage[Stage_Index];
        for (int i = 0; i < 20; ++i) {
            Add_Mosquito(sd);
        }
    }
    /// <summary>
    /// Empties the Normal quota so that the next Update starts the boss, or Rest if the stage has
    /// no boss.
    /// </summary>
    public void Add_Boss() {
        create_timer = 0f;
        create_count = 0;
    }
    /// <summary>
    /// Refills health, force-kills every mosquito that still has health, resets all skill cooldowns
    /// and resumes play. The list is walked from the end.
    /// </summary>
    public void Player_Revive() {
        blood = blood_limit;
        is_game_end = false;
        for (int i = mosquito_list.Count - 1; i >= 0; --i) {
            Mosquito msq = mosquito_list[i];
            if (msq != null) {
                if (msq.hp > 0) {
                    msq.Force_Kill();
                }
            }
        }
        foreach (Skill s in skill_list) {
            if (s != null) {
                s.Reset_CD();
            }
        }
        Game_UI_Root.Ins().potrait_mgr.Reset_Potrait();
        Pause_Resume();
    }
}
