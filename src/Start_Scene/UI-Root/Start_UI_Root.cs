/*
 * Runs the start scene's main menu. Each button method opens a window through Show_Menu, which
 * keeps a stack so only the top window is shown and closing it shows the one below again. Awake
 * stores the static instance and hides every window and pop-up. Start then plays the menu music
 * and reopens a window chosen by Game_Manager.Auto_Enter_ID. On a fresh login it shows the offline
 * production pop-up once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 开始场景的 UI 根：主菜单按钮、菜单栈、弹窗
/// </summary>
public class Start_UI_Root : UI_Root
{
    // 顺序与 window_menus 相同
    public enum Menu_Index
    {
        /// <summary>
        /// Show_Menu casts these values to indexes into window_menus, so a missing or misordered
        /// inspector entry opens the wrong window or goes out of range.
        /// </summary>
        Stage_Select, Prepair_Game, Mode_Select, Character_Select,
        Gym, Factory, Shop, Handbook, Achievement, Setting, Sign_In, Ranking_List,
    }

    /// <summary>
    /// The field is static, so it outlives the scene; Start clears it after one use.
    /// </summary>
    public static bool Is_Login;

    public Start_Tutorial_Manager tutorial_mgr;
    public Gold_Cost_Pop_Mgr gold_cost_pop_mgr;
    public Check_Pop_Mgr check_pop_mgr;
    public Speed_Up_Pop_Mgr speed_up_pop_mgr;
    public RectTransform factory_rt;

    [SerializeField]
    private Hang_Up_Pop_Mgr hang_up_pop_mgr;
    [SerializeField]
    private GameObject achieve_red_dot;

    private Stack<Menu_Manager> active_menus;
    [SerializeField]
    private List<Menu_Manager> window_menus;

    static Start_UI_Root instance;

    public static Start_UI_Root Ins()
    {
        return instance;
    }

    void Awake()
    {
        // Ins() returns null until this Awake has run.
        instance = this;
        Reset_Cavans_Size();
        active_menus = new Stack<Menu_Manager>();
        foreach (Menu_Manager mm in window_menus)
        {
            mm.gameObject.SetActive(false);
        }
        tutorial_mgr.gameObject.SetActive(false);
        gold_cost_pop_mgr.gameObject.SetActive(false);
        check_pop_mgr.gameObject.SetActive(false);
        speed_up_pop_mgr.gameObject.SetActive(false);
        hang_up_pop_mgr.gameObject.SetActive(false);
    }

    void Start()
    {
        Audio_Manager.Ins().play_bgm("BGM_Menu");
        Game_Manager.Is_Endless = false;
        // Any other value, such as 0, leaves only the main menu showing. The id is not reset here.
        switch (Game_Manager.Auto_Enter_ID)
        {
            case 1: // 战斗返回
                stage_select();
                break;
            case 2: // 教学结束：工厂引导
                Tutorial_Mgr.tutorial_step = Define.Tutorial_Step.Factory_Enter;
                tutorial_mgr.Do_Step();
                break;
            case 3: // 无尽返回
                rankingList();
                break;
        }
        // 登录：离线生产
        if (Is_Login)
        {
            Is_Login = false;
            if (Game_Timer.Has_Update_Time)
            {
                hang_up_pop_mgr.Show_Pop(Produce_Mgr.Ins().Do_Produce());
            }
        }
    }

    void Update()
    {
        achieve_red_dot.SetActive(Achieve_Tip_Mgr.Ins().Achieve_Need_Tip());
    }

    public void Show_Menu(Menu_Index index)
    {
        Menu_Manager mm = window_menus[(int)index];
        // A window that refuses to show leaves the stack and the current window unchanged.
        if (!mm.Can_Show())
        {
            return;
        }
        if (active_menus.Count > 0)
        {
            // The old top is hidden but stays on the stack. Opening Prepair_Game from Stage_Select
            // gives [Stage_Select, Prepair_Game], and Close_Menu then shows Stage_Select again.
            active_menus.Peek().Do_Close();
        }
        mm.Do_Show();
        active_menus.Push(mm);
    }

    public void Close_Menu()
    {
        if (active_menus.Count > 0)
        {
            active_menus.Pop().Do_Close();
        }
        if (active_menus.Count > 0)
        {
            active_menus.Peek().Do_Show();
        }
    }

    public void Close_All_Menu()
    {
        while (active_menus.Count > 0)
        {
            active_menus.Pop().Do_Close();
        }
    }

    // 主菜单按钮
    public void stage_select()
    {
        Show_Menu(Menu_Index.Stage_Select);
    }

    public void enter_stage(string id)
    {
        // Choosing a different stage clears the four challenge modes, and re-entering the same
        // stage keeps them.
        if (Game_Manager.Stage_Index != id)
        {
            Clear_Modes();
        }
        Game_Manager.Is_Endless = false;
        Game_Manager.Stage_Index = id;
        Show_Menu(Menu_Index.Prepair_Game);
    }

    public void endless()
    {
        if (!Game_Data.Ins().Endless_Unlock)
        {
            Show_Float_Tip(Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Warming_Unlock", "30"));
            return;
        }
        // Endless mode skips Prepair_Game and goes straight to character select.
        Game_Manager.Is_Endless = true;
        Game_Manager.Is_Tutorial = false;
        Clear_Modes();
        character_select();
    }

    private void Clear_Modes()
    {
        Game_Manager.Is_Double_Amount = false;
        Game_Manager.Is_Double_Hp = false;
        Game_Manager.Is_Blind = false;
        Game_Manager.Is_One_Blood = false;
    }

    public void character_select()
    {
        Show_Menu(Menu_Index.Character_Select);
    }

    public void gym()
    {
        Show_Menu(Menu_Index.Gym);
    }

    public void factory()
    {
        Show_Menu(Menu_Index.Factory);
        // The tutorial advances only while it waits at Factory_Enter, the step Start sets for
        // Auto_Enter_ID 2.
        if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_Enter)
        {
            tutorial_mgr.Go_Next();
        }
    }

    public void shop()
    {
        Show_Menu(Menu_Index.Shop);
    }

    public void handbook()
    {
        Show_Menu(Menu_Index.Handbook);
    }

    public void achievement()
    {
        Show_Menu(Menu_Index.Achievement);
    }

    public void setting()
    {
        Show_Menu(Menu_Index.Setting);
    }

    public void sign_in()
    {
        Show_Menu(Menu_Index.Sign_In);
    }

    public void rankingList()
    {
        Show_Menu(Menu_Index.Ranking_List);
    }
}
