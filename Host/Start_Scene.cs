// Scene "start" (build index 1): the main menu. Start_UI_Root with its menus in Menu_Index order, the pops,
// the lists the code indexes, the element prefabs (Resources/Prefabs/Start), shared references and listeners.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Start_Scene
{
    public static void Build()
    {
        GameObject canvas = Scenes.Obj("Canvas");
        Start_UI_Root ui = canvas.AddComponent<Start_UI_Root>();
        Scenes.Float_Tip(ui);
        canvas.AddComponent<Produce_Mgr>();
        canvas.AddComponent<Achieve_Tip_Mgr>();
        Scenes.Obj("Gold_Bar", canvas.transform).AddComponent<Gold_Bar>();
        Scenes.Obj("Nick_Name_Alerter", canvas.transform).AddComponent<NickNameAlerterScript>().alerter.gameObject.AddComponent<Animator>();
        Fill<Item_UI>(Scenes.Get<Hang_Up_Pop_Mgr>(ui, "hang_up_pop_mgr"), "item_list", 6);
        var menus = Scenes.Get<List<Menu_Manager>>(ui, "window_menus");
        T Menu<T>() where T : Menu_Manager
        {
            T m = Scenes.Obj(typeof(T).Name, canvas.transform).AddComponent<T>();
            menus.Add(m);
            return m;
        }

        // Stage select, prepare (equip slots, mode icons, item info pop), modes, character select, gym.
        Put(Menu<Stage_Select_Mgr>(), "element_prefab", Prefab("Stage_Element"));
        Prepair_Game_Mgr prepair = Menu<Prepair_Game_Mgr>();
        Put(prepair, "element_prefab", Prefab("Skill_Element"));
        Fill<Image>(prepair, "mode_img_list", 4);
        Fill<Skill_Element>(prepair, "equip_list", 4);
        Bars(Scenes.Get<Package_Pop>(prepair, "package_pop"));
        Menu<Mode_Select_Mgr>();
        Character_Select_Mgr character = Menu<Character_Select_Mgr>();
        Put(character, "element_prefab", Prefab("Character_Element"));
        Fill<GameObject>(character, "life_list", 16);
        Gym_Mgr gym = Menu<Gym_Mgr>();
        Fill<GameObject>(gym, "lock_list", 4);
        Fill<GameObject>(gym, "mark_list", 4);
        Fill<GameObject>(gym, "life_list", 16);

        // Factory: the three tabs' element prefabs, its red dot, the flying item, its pops as pop_list indexes them (the upgrade
        // pop's animator calls its Effect_End), hidden until opened.
        Factory_Mgr factory = Menu<Factory_Mgr>();
        Factory_UI factory_ui = Scenes.Get<Factory_UI>(factory, "factory_ui");
        Put(factory_ui, "element_prefab", Prefab("Factory_Element"));
        Put(Scenes.Get<Upgrade_UI>(factory, "upgrade_ui"), "element_prefab", Prefab("Upgrade_Element"));
        Put(Scenes.Get<Storage_UI>(factory, "storage_ui"), "element_prefab", Prefab("Skill_Element_Package"));
        Put(factory, "item_prefab", Prefab("Item_UI"));
        Fill<GameObject>(factory, "switch_tags", 3);
        Fill<GameObject>(factory, "red_dot_list", 1);
        var factory_pops = Scenes.Get<List<Shop_Pop>>(factory, "pop_list");
        Pop<Factory_Pop>(factory, factory_pops);
        Bars(Pop<Package_Pop>(factory, factory_pops));
        Upgrade_Pop upgrade = Pop<Upgrade_Pop>(factory, factory_pops);
        Put(upgrade, "effect_ani", upgrade.gameObject.AddComponent<Animator>());
        Produce_Select_Pop select = Pop<Produce_Select_Pop>(factory, factory_pops);
        Put(select, "element_prefab", Prefab("Produce_Select_Element"));

        // Shop: store items, chest red dots, its pops (buy, chest, package); the tab group opens the store first.
        Shop_Mgr shop = Menu<Shop_Mgr>();
        Fill<Item_UI>(Scenes.Get<Store_UI>(shop, "store_ui"), "item_list", 6);
        Scenes.Get<List<GameObject>>(shop, "chest_red_dot").Add(Fill<GameObject>(shop, "chest_red_dot_swicth_list", 2)[0]);
        Tabs(shop.switch_compo, null, shop.Click_Store);
        var shop_pops = Scenes.Get<List<Shop_Pop>>(shop, "pop_list");
        Buy_Item_Pop buy = Pop<Buy_Item_Pop>(shop, shop_pops);
        Slider count = Scenes.Get<Slider>(buy, "slider");
        count.minValue = 1;
        count.onValueChanged.AddListener(v => buy.On_Value_Change());
        Chest_Pop chest = Pop<Chest_Pop>(shop, shop_pops);
        Put(Scenes.Get<Animator>(chest, "Effect_Ani").gameObject.AddComponent<Chest_Effect>(), "pop_mgr", chest);
        Put(Scenes.Get<Animator>(chest, "ani").gameObject.AddComponent<Gold_Coins>(), "chest_pop", chest);
        foreach (Item_UI item in Fill<Item_UI>(chest, "ele_list", 10)) Scenes.Get<List<GameObject>>(chest, "go_list").Add(item.gameObject);
        Bars(Pop<Package_Pop>(shop, shop_pops));

        // Handbook (its pop hidden), achievements (a red dot a tab), settings (sliders 0-100, nickname field), sign-in (7 days).
        Handbook_Mgr handbook = Menu<Handbook_Mgr>();
        Put(handbook, "element_prefab", Prefab("Handbook_Element"));
        Scenes.Get<GameObject>(handbook, "pop_cover").SetActive(false);
        Scenes.Get<Handbook_Pop>(handbook, "pop_mgr").gameObject.SetActive(false);
        Achievement_Mgr achievement = Menu<Achievement_Mgr>();
        Put(achievement, "element_prefab", Prefab("Achieve_Element"));
        Fill<GameObject>(achievement, "switch_tags", 3);
        foreach (string tab in new[] { "stage_red_dot", "kill_red_dot", "item_red_dot" }) Fill<GameObject>(achievement, tab, 1);
        Setting_Mgr setting = Menu<Setting_Mgr>();
        Slider bgm = Scenes.Get<Slider>(setting, "BGM_slider"), se = Scenes.Get<Slider>(setting, "SE_slider");
        bgm.maxValue = se.maxValue = 100;
        bgm.onValueChanged.AddListener(v => setting.BGM_Volume_Change());
        se.onValueChanged.AddListener(v => setting.SE_Volume_Change());
        Put(setting.gameObject.AddComponent<NickNameInSetting>(), "input_field", Scenes.Get<InputField>(setting, "nickname_input"));
        Sign_In_Mgr sign_in = Menu<Sign_In_Mgr>();
        Fill<Text>(sign_in, "title_list", 7);
        Fill<Text>(sign_in, "des_list", 7);
        Fill<GameObject>(sign_in, "btn_list", 7);
        Fill<GameObject>(sign_in, "get_list", 7);

        Ranking(Menu<RankingListManagerScript>());

        // The tutorial: its two pages, the buttons it points at in the pops, the factory parts it guides through.
        Start_Tutorial_Manager tutorial = ui.tutorial_mgr;
        Fill<GameObject>(tutorial, "tutorial_list", 2, false);
        Scenes.Set(tutorial, "rect_list", new[] {
            Scenes.Obj("Purchase_Btn", ui.gold_cost_pop_mgr.transform).GetComponent<RectTransform>(),
            Scenes.Obj("Ad_Btn", ui.speed_up_pop_mgr.transform).GetComponent<RectTransform>() });
        Put(tutorial, "factory_ui", factory_ui);
        Put(tutorial, "select_pop", select);
    }

    // The ranking list: the generator with its list template (ScoreItemSelector), the scroll view, the blocker,
    // the tab buttons (top, near, Hall of Fame), the timers (prefabs) and the weekly countdown.
    static void Ranking(RankingListManagerScript rank)
    {
        ScoreItemGenerScript gener = rank.score_item_gener;
        ScreenBlockerScript blocker = gener.screen_blocker_script;
        blocker.score_gener = gener;
        blocker.ranking_mann = rank;
        Put(gener, "simple_timer_prefab", Resources.Load<SimpleTimer>("Prefabs/Start/SimpleTimer"));
        gener.medal_sprites = Scenes.Arts<Sprite>("Medal", 3);

        ScoreItemSelector selector = Scenes.Obj("Item_Template", rank.transform, false).AddComponent<ScoreItemSelector>();
        UserInfoItemAssembler user = selector.user_info_item.gameObject.AddComponent<UserInfoItemAssembler>();
        foreach (Text t in new[] { user.order_text, user.score_text, user.kill_num_text, user.wave_num_text }) t.text = "{0}";
        HofRoomItemAssembler room = selector.hof_room_item.gameObject.AddComponent<HofRoomItemAssembler>();
        room.room_text.text = "{0}";
        room.time_text.text = "{0} - {1}";
        RectTransform template = selector.GetComponent<RectTransform>();
        gener.item_template_array = new[] { template };

        VerticalItemsShowerScript shower = gener.vertical_items_shower_script;
        Put(shower, "item_template", template);
        RectTransform viewport = Scenes.Obj("Viewport", shower.scroll_rect.transform).GetComponent<RectTransform>();
        viewport.sizeDelta = new Vector2(600, 800);
        Scenes.Obj("Content", viewport);
        shower.scroll_rect.viewport = viewport;

        ScoreSwitchButtonsEvents events = rank.gameObject.AddComponent<ScoreSwitchButtonsEvents>();
        Put(events, "score_gener_script", gener);
        Put(events, "switch_button_compo", rank.switch_buttom_compo);
        SwitchButtonCompoScript tabs = rank.switch_buttom_compo;
        Tabs(tabs, events.ScoreInitializer, events.TopListButtonClickSilent);
        var clicks = new UnityAction[] { events.TopListButtonClick, events.NearListButtonClick, events.HofListButtonClick };
        tabs.buttons = new Button[clicks.Length];
        for (int i = 0; i < clicks.Length; i++)
        {
            GameObject b = Scenes.Obj("Tab_" + i, tabs.transform);
            b.AddComponent<Image>();
            Scenes.Obj("Text", b.transform).AddComponent<Text>();
            tabs.buttons[i] = b.AddComponent<Button>();
            tabs.buttons[i].onClick.AddListener(clicks[i]);
        }
        Put(rank.gameObject.AddComponent<TimeGetterScript>(), "count_down_timer_prefab", Resources.Load<CountDownTimer>("Prefabs/Start/CountDownTimer"));
    }

    // A tab group's serialized events: what its Init runs first, then the tab it shows first.
    static void Tabs(SwitchButtonCompoScript tabs, UnityAction init, UnityAction first)
    {
        tabs.initialize_func = new UnityEvent();
        tabs.first_show_func = new UnityEvent();
        if (init != null) tabs.initialize_func.AddListener(init);
        tabs.first_show_func.AddListener(first);
    }

    static GameObject Prefab(string name)
    {
        return Resources.Load<GameObject>("Prefabs/Start/" + name);
    }

    // Sets a field in place of the blank object wiring gave it, which goes away unused.
    static void Put(object o, string field, object value)
    {
        object v = Scenes.Get<object>(o, field);
        GameObject old = v is Component c ? c.gameObject : v as GameObject;
        if (old != null) { old.SetActive(false); Object.Destroy(old); }
        Scenes.Set(o, field, value);
    }

    // A list field filled with n new children, each a GameObject or carrying a component of type T.
    static List<T> Fill<T>(Component o, string field, int n, bool active = true) where T : Object
    {
        var list = Scenes.Get<List<T>>(o, field);
        for (int i = 0; i < n; i++)
        {
            GameObject go = Scenes.Obj(field + "_" + i, o.transform, active);
            list.Add(typeof(T) == typeof(GameObject) ? (T)(Object)go : (T)(Object)go.AddComponent(typeof(T)));
        }
        return list;
    }

    // A menu's pop, hidden until opened, appended to its pop list.
    static T Pop<T>(Component menu, List<Shop_Pop> list) where T : Shop_Pop
    {
        T pop = Scenes.Obj(typeof(T).Name, menu.transform, false).AddComponent<T>();
        list.Add(pop);
        Scenes.Get<GameObject>(menu, "pop_cover").SetActive(false);
        return pop;
    }

    // The item info pop's bars, one per line it can show.
    static void Bars(Package_Pop pop)
    {
        Fill<Image>(pop, "color_bar_list", 10);
    }
}
