// Issue 5: the start scene's main menu (Start_UI_Root) and the way into a battle.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class Start_Tests
{
    static Game_Data G => Game_Data.Ins();

    // Start, then set up the save as a player would have it.
    static void Open(Action<Game_Data> setup = null)
    {
        // setup runs after boot, so it changes the loaded save before any menu reads it.
        Boot.Start();
        setup?.Invoke(G);
    }

    static void Click(string target, string arg = null)
    {
        Game_Host.Click(target, arg);
        // Each click runs one frame so that menus reflect it before the next check.
        Stubs.Engine.Run_Frame();
    }

    static string Show() => Game_Host.Show();
    static int Active<T>() => Stubs.Engine.Active_Components().OfType<T>().Count();
    /// <summary>
    /// The type names of the active menus, which lets a test check that exactly one given menu is
    /// open.
    /// </summary>
    static string[] Menus() => Stubs.Engine.Active_Components().OfType<Menu_Manager>().Select(m => m.GetType().Name).ToArray();
    static Transform[] Objs(string name) => Stubs.Engine.Active_Components().OfType<Transform>().Where(t => t.name == name).ToArray();
    /// <summary>
    /// Throws if any matching object lacks an Image or a sprite.
    /// </summary>
    static string[] Sprites(string name) => Objs(name).Select(t => t.GetComponent<Image>().sprite.name).ToArray();

    // A tap on the item's element (in the storage or in a slot) shows its cover; the second tap on it acts.
    static void Tap(string id, bool slot = false)
    {
        // Finds the element by its Storage_Id field, choosing between slot and storage by whether
        // its path contains equip_list. It then clicks twice, because the first tap only shows the
        // cover.
        Skill_Element e = Stubs.Engine.Active_Components().OfType<Skill_Element>().First(s =>
            Scenes.Get<string>(s, "Storage_Id") == id && Stubs.Engine.Path(s.transform).Contains("equip_list") == slot);
        e.Click();
        e.Click();
        Stubs.Engine.Run_Frame();
    }

    [Fact]
    public void Main_Menu_Buttons_Open_Their_Menus_And_Close_Menu_Closes_Them()
    {
        Boot.Start();
        Assert.Empty(Menus());
        // The start scene opens with 300 gold and no menu.
        Assert.Contains("Gold_Bar/gold_txt: 300", Show());
        foreach (var (button, menu) in new[] { ("stage_select", "Stage_Select_Mgr"), ("character_select", "Character_Select_Mgr"),
            ("gym", "Gym_Mgr"), ("factory", "Factory_Mgr"), ("shop", "Shop_Mgr"), ("handbook", "Handbook_Mgr"),
            ("achievement", "Achievement_Mgr"), ("setting", "Setting_Mgr"), ("sign_in", "Sign_In_Mgr"), ("rankingList", "RankingListManagerScript") })
        {
            // Each button opens exactly its own menu, and Close_Menu leaves no menu open.
            Click("Start_UI_Root." + button);
            Assert.Equal(new[] { menu }, Menus());
            Click("Start_UI_Root.Close_Menu");
            Assert.Empty(Menus());
        }
    }

    [Fact]
    public void Stage_Select_Lists_Tutorial_And_45_Stages_Keeps_Its_Scroll_And_Opens_Only_Unlocked_Ones()
    {
        // Only stage 1 is unlocked, with double amount won, and the stored scroll position is
        // 0,300.
        Open(g => { g.Stage_Lock["1"].Unlock_Normal = g.Stage_Lock["1"].Unlock_Double_Amount = true; g.Stage_Pos = new Vector2(0, 300); });
        Click("Start_UI_Root.stage_select");
        // 46 elements are the tutorial plus 45 stages. One lock_obj and 44 stage_lock_obj show,
        // and stage 1 alone has the Amount_Mode_3 sprite.
        Assert.Equal(46, Active<Stage_Element>());
        Assert.Contains("Stage_Element(Clone)/stage_id_txt: UI_Tutorial", Show());
        Assert.Single(Objs("lock_obj"));
        Assert.Equal(44, Objs("stage_lock_obj").Length);
        Assert.Equal(new[] { "Amount_Mode_3" }.Concat(Enumerable.Repeat("Amount_Mode_2", 44)), Sprites("Double_Amount_img"));
        RectTransform content = (RectTransform)Objs("content_trans").Single();
        Assert.Equal(new Vector2(0, 300), content.anchoredPosition);

        // Element #3 is a locked stage, so it shows a tip and the menu stays open.
        Click("Stage_Element#3.Click");
        Assert.Contains("float_tip_txt: UI_Stage_Unlock_Tip", Show());
        Assert.Equal(new[] { "Stage_Select_Mgr" }, Menus());

        // Scrolling and then opening stage 1 (element #2) stores the new scroll in Stage_Pos and
        // opens Prepare with Stage_Index "1".
        content.anchoredPosition = new Vector2(0, 900);
        Click("Stage_Element#2.Click");
        Assert.Equal(new[] { "Prepair_Game_Mgr" }, Menus());
        Assert.Equal("1", Game_Manager.Stage_Index);
        Assert.Equal(new Vector2(0, 900), G.Stage_Pos);
    }

    [Fact]
    public void Modes_Open_Once_Double_Amount_Is_Won_Follow_The_Locks_And_Raise_The_Reward()
    {
        Open(g =>
        {
            // Stage 2 is unlocked but its double amount is not won, so it shows tip 1 and refuses
            // the mode popup. Stage 1 has double amount and double hp won.
            foreach (string s in new[] { "1", "2", "5" }) g.Stage_Lock[s].Unlock_Normal = true;
            g.Stage_Lock["1"].Unlock_Double_Amount = g.Stage_Lock["1"].Unlock_Double_Hp = true;
        });
        Click("Start_UI_Root.enter_stage", "2");
        Assert.Contains("mode_select_tip_txt: UI_Mode_Select_Tip_1", Show());
        Click("Prepair_Game_Mgr.Open_Mode_Select_Pop");
        Assert.Equal(new[] { "Prepair_Game_Mgr" }, Menus());

        Click("Start_UI_Root.Close_Menu");
        Click("Start_UI_Root.enter_stage", "1");
        Assert.Contains("mode_select_tip_txt: UI_Mode_Select_Tip_2", Show());
        Click("Prepair_Game_Mgr.Open_Mode_Select_Pop");
        Assert.Equal(new[] { "Mode_Select_Mgr" }, Menus());
        // Blind is still locked, so of the three toggles only amount and hp turn on, which gives a
        // reward factor of 180%.
        Click("Mode_Select_Mgr.Change_Amount_Mode");
        Click("Mode_Select_Mgr.Change_Hp_Mode");
        Click("Mode_Select_Mgr.Change_Blind_Mode");
        string show = Show();
        Assert.Contains("Hp_Des_txt: UI_Double_Hp_Des", show);
        Assert.Contains("Blind_Des_txt: UI_Blind_Lock", show);
        Assert.Contains("Mode_Select_Mgr/Victory_Reward_Factor_txt: ×180%", show);
        Assert.Equal(new[] { "Amount_Mode_6", "Hp_Mode_6", "Blind_Mode_2" }, new[] { "Amount_img", "Hp_img", "Blind_img" }.Select(n => Sprites(n)[0]));

        // Apply copies the choices into the Game_Manager flags, and Prepare shows a mode count of
        // 2.
        Click("Mode_Select_Mgr.Apply_Mode_Select");
        Assert.Equal(new[] { "Prepair_Game_Mgr" }, Menus());
        Assert.True(Game_Manager.Is_Double_Amount && Game_Manager.Is_Double_Hp);
        Assert.False(Game_Manager.Is_Blind || Game_Manager.Is_One_Blood);
        Assert.Contains("Prepair_Game_Mgr/Mode_Count_txt: 2\nCanvas/Prepair_Game_Mgr/Victory_Reward_Factor_txt: ×180%", Show());
    }

    [Fact]
    public void Prepare_Equips_Up_To_Four_Items_The_Character_Can_Use_And_Starts_The_Battle_With_Them()
    {
        Open(g =>
        {
            g.Stage_Lock["1"].Unlock_Normal = true;
            // Cat is selected and five items are stocked. Closestool is the one Cat is refused.
            foreach (string k in new[] { "Handkerchief", "Scent_Bag", "Firework", "Dry_Ice", "Closestool" }) g.Skill_Storage[k] = 5;
            g.Character_Lock[Define.Character.Cat] = true;
            g.Fighting_Character = Define.Character.Cat;
        });
        Click("Start_UI_Root.enter_stage", "1");
        // Slot 0 holds Hand, and slots 1 to 4 fill in tap order. A fifth item is refused with the
        // limit tip.
        Tap("Swatter");
        Tap("Handkerchief");
        Tap("Closestool");
        Assert.Contains("float_tip_txt: UI_Cant_Use_Item", Show());
        Tap("Scent_Bag");
        Tap("Firework");
        Assert.Equal(new[] { "Hand", "Swatter", "Handkerchief", "Scent_Bag", "Firework" }, G.Equip_List);
        Assert.Contains("equip_list_3/amount_txt: 5", Show());
        Tap("Dry_Ice");
        Assert.Contains("float_tip_txt: UI_Equip_Limit_Tip", Show());

        // Tapping an equipped slot empties it to NoUse, and the next item tapped fills that first
        // empty slot.
        Tap("Handkerchief", slot: true);
        Assert.Equal("NoUse", G.Equip_List[2]);
        Tap("Dry_Ice");
        Assert.Equal("Dry_Ice", G.Equip_List[2]);

        // Start loads the game scene with one skill per slot, in slot order.
        Click("Prepair_Game_Mgr.Start_Game");
        Stubs.Engine.Run(1f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "Hand", "Swatter", "Dry_Ice", "Scent_Bag", "Firework" },
            Stubs.Engine.Active_Components().OfType<Skill>().Select(s => s.skill_data.Index));
        Assert.Contains("Skill_Btn_1/amount_txt: 30", Show());
    }

    [Fact]
    public void Character_Select_Chooses_An_Unlocked_Character_And_Sells_The_Locked_Ones()
    {
        Boot.Start();
        Click("Start_UI_Root.character_select");
        // There are four characters. Elements #3, #4 and #2 are locked at 100000, 150000 and
        // 50000, and the last one selected, #2, is Mother.
        Assert.Equal(4, Active<Character_Element>());
        foreach (var (n, price) in new[] { (3, "100000"), (4, "150000"), (2, "50000") })
        {
            Click("Character_Element#" + n + ".Select_Click");
            Assert.Contains("apply_txt: 解锁", Show());
            Click("Character_Select_Mgr.Apply_Click");
            Assert.Contains("gold_cost_pop_mgr/gold_price_txt: " + price, Show());
        }
        Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        Assert.Contains("float_tip_txt: UI_Warming_Not_Enough_Money", Show());
        Assert.False(G.Character_Lock[Define.Character.Mother]);

        // 60000 - 50000 leaves 10000. The apply text changes, and applying then makes Mother the
        // fighter and closes the menu.
        G.Gold = 60000;
        Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        Assert.Equal(10000, G.Gold);
        Assert.True(G.Character_Lock[Define.Character.Mother]);
        Assert.Contains("apply_txt: 确认", Show());
        Click("Character_Select_Mgr.Apply_Click");
        Assert.Equal(Define.Character.Mother, G.Fighting_Character);
        Assert.Empty(Menus());
    }

    [Fact]
    public void Endless_Is_Refused_Before_Stage_30_Then_Goes_Through_Character_Select_Into_The_Battle()
    {
        Boot.Start();
        // Without Endless_Unlock the button gives a tip, opens nothing and leaves Is_Endless off.
        Click("Start_UI_Root.endless");
        Assert.Contains("float_tip_txt: UI_Warming_Unlock", Show());
        Assert.Empty(Menus());
        Assert.False(Game_Manager.Is_Endless);

        G.Endless_Unlock = true;
        // With Endless_Unlock set, endless goes through character select, and applying loads the
        // game with no mode or tutorial flag.
        Click("Start_UI_Root.endless");
        Assert.Equal(new[] { "Character_Select_Mgr" }, Menus());
        Click("Character_Select_Mgr.Apply_Click");
        Stubs.Engine.Run(1f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.True(Game_Manager.Is_Endless);
        Assert.False(Game_Manager.Is_Double_Amount || Game_Manager.Is_Tutorial);
    }

    [Fact]
    public void First_Prepare_Guides_Until_An_Item_Is_Equipped()
    {
        Open(g => g.Stage_Lock["1"].Unlock_Normal = true);
        Click("Start_UI_Root.enter_stage", "1");
        // A first visit to Prepare starts the Prepair_Equip step with its guide, and a second of
        // time does not advance it.
        Assert.Equal(Define.Tutorial_Step.Prepair_Equip, Tutorial_Mgr.tutorial_step);
        Assert.Single(Objs("tutorial_list_0"));
        Stubs.Engine.Run(1f);
        Assert.Equal(Define.Tutorial_Step.Prepair_Equip, Tutorial_Mgr.tutorial_step);

        // Equipping an item moves to Prepair_End and removes Start_Tutorial_Manager.
        Tap("Swatter");
        Stubs.Engine.Run_Frame();
        Assert.Equal(Define.Tutorial_Step.Prepair_End, Tutorial_Mgr.tutorial_step);
        Assert.Equal(0, Active<Start_Tutorial_Manager>());
    }

    // Rules the jobs rest on.

    [Fact]
    public void The_Tutorial_Element_Starts_The_Tutorial_Battle_Without_Modes()
    {
        Boot.Start();
        // Is_Blind is set beforehand to check that the tutorial stage clears it.
        Game_Manager.Is_Blind = true;
        Click("Start_UI_Root.stage_select");
        Click("Stage_Element.Click");
        Stubs.Engine.Run(1f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.Equal("Tutorial", Game_Manager.Stage_Index);
        Assert.True(Game_Manager.Is_Tutorial);
        Assert.False(Game_Manager.Is_Blind || Game_Manager.Is_Endless);
    }

    [Fact]
    public void Modes_Stay_For_The_Same_Stage_And_Are_Cleared_For_Another()
    {
        Open(g => { g.Stage_Lock["1"].Unlock_Normal = g.Stage_Lock["2"].Unlock_Normal = true; });
        Click("Start_UI_Root.enter_stage", "1");
        // A mode flag survives reopening the same stage and is cleared when another stage is
        // entered.
        Game_Manager.Is_Double_Amount = true;
        Click("Start_UI_Root.Close_Menu");
        Click("Start_UI_Root.enter_stage", "1");
        Assert.True(Game_Manager.Is_Double_Amount);
        Click("Start_UI_Root.Close_Menu");
        Click("Start_UI_Root.enter_stage", "2");
        Assert.False(Game_Manager.Is_Double_Amount);
    }

    [Fact]
    public void Changing_To_A_Character_That_Cannot_Use_An_Item_Takes_It_Out_Of_Its_Slot()
    {
        Open(g =>
        {
            g.Stage_Lock["1"].Unlock_Normal = true;
            g.Skill_Storage["Closestool"] = 5;
            // Closestool sits in slot 1 and Swatter in slot 2. Switching to Cat (element #4)
            // empties Closestool's slot to NoUse while Swatter stays.
            g.Equip_List[1] = "Closestool";
            g.Equip_List[2] = "Swatter";
            g.Character_Lock[Define.Character.Cat] = true;
        });
        Click("Start_UI_Root.enter_stage", "1");
        Click("Prepair_Game_Mgr.Open_Character_Select_Pop");
        Click("Character_Element#4.Select_Click");
        Click("Character_Select_Mgr.Apply_Click");
        Assert.Equal(new[] { "Prepair_Game_Mgr" }, Menus());
        Assert.Contains("character_name_txt: UI_Character_Cat", Show());
        Assert.Equal(new[] { "Hand", "NoUse", "Swatter", "NoUse", "NoUse" }, G.Equip_List);
    }
}
