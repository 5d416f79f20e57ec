// Issue 6: the factory (production lines on network time), its storage and upgrade tabs, the offline summary, the guide.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Factory_Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own prefs file.
    /// </summary>
    string prefs = Boot.New_Prefs();
    static Game_Data G => Game_Data.Ins();
    static Factory_Line Line => G.Factory_Lines[0];

    // Start, set up the save as a player would have it, open the factory.
    void Open(Action<Game_Data> setup = null)
    {
        Boot.Start(prefs);
        setup?.Invoke(G);
        Click("Start_UI_Root.factory");
    }

    static void Click(string target, string arg = null)
    {
        Game_Host.Click(target, arg);
        Stubs.Engine.Run_Frame();
    }

    static string Show() => Game_Host.Show();
    /// <summary>
    /// Counts active components of type T, so 0 means that pop or panel is closed.
    /// </summary>
    static int Active<T>() => Stubs.Engine.Active_Components().OfType<T>().Count();

    Game_Data Saved() => Boot.Saved(prefs);

    // A line making Swatters (30 s each) that started the given time ago.
    static void Producing(Game_Data g, TimeSpan ago)
    {
        g.Factory_Lv = 1;
        g.Factory_Lines[0].Item_Index = "Swatter";
        // Backdating the start on the game clock makes the line count the elapsed output on its
        // next update.
        g.Factory_Lines[0].Start_Produce_Time = Game_Timer.GameTimer - ago;
    }

    [Fact]
    public void Unlock_A_Line_For_100_Gold_Then_1000_Is_Too_Much()
    {
        Open();
        Click("Factory_Element.Unlock_Line");
        Assert.Contains("gold_cost_pop_mgr/gold_price_txt: 100", Show());
        Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        // A new game has 300 gold, so the 100-gold line leaves 200.
        Assert.Equal(200, G.Gold);
        Assert.Equal(1, Saved().Factory_Lv);
        Assert.Contains("Factory_Element(Clone)/storage_txt: UI_Factory_Storage0/20", Show());

        Click("Factory_Element#2.Unlock_Line");
        Assert.Contains("gold_price_txt: 1000", Show());
        Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        // The second line costs 1000, more than the 200 left, so only the tip appears and
        // Factory_Lv stays 1.
        Assert.Contains("float_tip_txt: UI_Warming_Not_Enough_Money", Show());
        Assert.Equal(1, G.Factory_Lv);
    }

    [Fact]
    public void Produce_One_Swatter_Per_30_Seconds_And_Collect_It()
    {
        Open(g => { g.Factory_Lv = 1; g.Skill_Lock["Firework"] = true; });
        // The line's red dot is on while it produces nothing and turns off once an item is picked.
        Assert.Contains(": True", Game_Host.Active("red_dot_list_0"));
        Click("Factory_Element.Reset_Line");
        // With Firework unlocked, the pick list offers two items.
        Assert.Equal(2, Active<Produce_Select_Element>());
        Click("Produce_Select_Element.Click");
        Assert.Equal("Swatter", Line.Item_Index);
        Assert.Equal(0, Active<Produce_Select_Pop>());
        Assert.Contains(": False", Game_Host.Active("red_dot_list_0"));

        // 30.5 s gives one Swatter at 30 s each, with 0.5 s of margin.
        Stubs.Engine.Run(30.5f);
        Assert.Equal(1, Line.Produced_Count);
        Assert.Contains("storage_txt: UI_Factory_Storage1/20", Show());
        Click("Factory_Element.Get_Item");
        Assert.Equal(0, Line.Produced_Count);
        // Collecting moves it to storage, where a new game's 30 Swatters plus 1 make 31, and the
        // production achievement counts 1.
        Assert.Equal(31, Saved().Skill_Storage["Swatter"]);
        Assert.Equal(1, Saved().Achieve_Produce_Skill["Swatter"]);
    }

    [Fact]
    public void Storage_Up_Costs_500_Times_2_Per_Level_And_The_Boost_Doubles_The_Capacity()
    {
        Open(g => { Producing(g, TimeSpan.FromHours(10)); g.Gold = 2000; });
        // Ten hours would be 1200 Swatters, but the line stops at its storage limit of 20.
        Assert.Equal(20, Line.Produced_Count);
        Click("Factory_Element.Storage_Up");
        Assert.Contains("gold_price_txt: 500", Show());
        Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        Click("Factory_Element.Storage_Up");
        Assert.Contains("gold_price_txt: 1000", Show());
        Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        // 2000 − 500 − 1000 = 500: the first storage level costs 500, the second 1000.
        Assert.Equal(500, G.Gold);
        Assert.Equal(2, Saved().Factory_Lines[0].Storage_Limit_Lv);

        ByteDance.Union.SDK.Test_Give_Ad();
        Click("Factory_UI.Ad_Storage_Up");
        Assert.True(Saved().Is_Factory_Storage_Up);
        // Moving the start back again makes the line recount under the raised limit: level 2 with
        // the boost holds 60, and the limit part of the label carries Define.TEXT_COLOR[4].
        Line.Start_Produce_Time = Game_Timer.GameTimer.AddHours(-10);
        Stubs.Engine.Run_Frame();
        Assert.Equal(60, Line.Produced_Count);
        Assert.Contains("storage_txt: UI_Factory_Storage60/" + Define.TEXT_COLOR[4] + "60", Show());
    }

    [Fact]
    public void Speed_Up_For_600_Gold_While_Ads_Are_Refused_Without_One()
    {
        Open(g => { Producing(g, TimeSpan.Zero); g.Gold = 700; });
        Click("Factory_Element.Speed_Up");
        Assert.Contains("speed_up_pop_mgr/gold_txt: 600", Show());
        Click("Speed_Up_Pop_Mgr.Ad_Speed_Up");
        Assert.Contains("float_tip_txt: UI_Warming_Not_Ad", Show());
        Click("Speed_Up_Pop_Mgr.Gold_Speed_Up");
        // 700 − 600 = 100 after the gold speed-up.
        Assert.Equal(100, G.Gold);
        Stubs.Engine.Run(2f);
        // Two seconds after the speed-up, the line is full at 20.
        Assert.Equal(20, Line.Produced_Count);

        Click("Factory_UI.Ad_Speed_Up");
        Click("Factory_UI.Ad_Storage_Up");
        Assert.Contains("float_tip_txt: UI_Warming_Not_Ad", Show());
        // Neither ad button on the factory panel sets its boost without an ad.
        Assert.False(G.Is_Factory_Efficiency_Up || G.Is_Factory_Storage_Up);
    }

    [Fact]
    public void Changing_The_Item_Asks_First_And_Collects_What_Was_Made()
    {
        Open(g => Producing(g, TimeSpan.FromSeconds(95)));
        Click("Factory_Element.Change_Produce");
        Click("Check_Pop_Mgr.Click_No");
        // 95 s at 30 s each is 3 Swatters; answering No keeps the line and its output.
        Assert.Equal(3, Line.Produced_Count);
        Click("Factory_Element.Change_Produce");
        Click("Check_Pop_Mgr.Click_Yes");
        Assert.Equal("NoUse", Line.Item_Index);
        // Yes collects the 3 into storage (30 + 3 = 33), leaves the line on NoUse and closes the
        // check pop.
        Assert.Equal(33, G.Skill_Storage["Swatter"]);
        Assert.Equal(0, Active<Check_Pop_Mgr>());
    }

    [Fact]
    public void Without_Network_Time_The_Lines_Wait_And_The_Factory_Opens_On_Storage()
    {
        Boot.Start(prefs);
        Producing(G, TimeSpan.FromHours(1));
        Game_Timer.Has_Update_Time = false; // as when the time server never answered
        Click("Start_UI_Root.factory");
        // Without network time, the factory opens on the storage tab, the factory tab shows the
        // internet error and a line cannot be reset.
        Assert.Equal(1, Active<Storage_UI>());
        Assert.Equal(0, Active<Factory_UI>());
        Click("Factory_Mgr.Click_Factory");
        Assert.Contains("timer_txt: UI_Internet_Error", Show());
        Click("Factory_Element.Reset_Line");
        Assert.Contains("float_tip_txt: UI_Internet_Error_Try_Again", Show());
        Stubs.Engine.Run(1f);
        // An hour of backdated production is not counted while the clock has no network time.
        Assert.Equal(0, Line.Produced_Count);
    }

    [Fact]
    public void Storage_Tab_Shows_The_Stored_Items_And_The_Pop_Turns_Through_Them()
    {
        Open(g => g.Skill_Storage["Firework"] = 2);
        Click("Factory_Mgr.Click_Storage");
        Assert.Equal(2, Active<Skill_Element_Package>());
        // Two packages: the 30 Swatters every new game has and the 2 Fireworks set here.
        Assert.Contains("Skill_Element_Package(Clone)/amount_txt: 30", Show());
        Assert.Contains("Skill_Element_Package(Clone)/amount_txt: 2", Show());
        Click("Skill_Element_Package.Click");
        Assert.Contains("Package_Pop/name_txt: Swatter", Show());
        Assert.Contains("Package_Pop/count_txt: UI_In_Storage30", Show());
        Click("Package_Pop.Turn_Right");
        Assert.Contains("Package_Pop/name_txt: Firework", Show());
        // Turning right past the last item wraps round to the first.
        Click("Package_Pop.Turn_Right");
        Assert.Contains("Package_Pop/name_txt: Swatter", Show());
        Click("Package_Pop.Turn_Left");
        Assert.Contains("Package_Pop/count_txt: UI_In_Storage2", Show());
    }

    [Fact]
    public void Upgrade_A_Skill_For_Gold_And_The_List_Shows_The_New_Level()
    {
        Open(g => g.Gold = 1000);
        Click("Factory_Mgr.Click_Upgrade");
        // The list shows Skill_Lv + 1, so a new game's level 0 reads Lv.1.
        Assert.Contains("Upgrade_Element(Clone)/lv_txt: Lv.1", Show());
        Click("Upgrade_Element.Click");
        // Level 0 to 1 costs 100 and level 1 to 2 costs 200; 1000 − 100 = 900 after the first.
        Assert.Contains("Upgrade_Pop/cost_txt: 100", Show());
        Click("Upgrade_Pop.Gold_Upgrade");
        Assert.Equal(900, G.Gold);
        Assert.Equal(1, Saved().Skill_Lv["Swatter"]);
        Stubs.Engine.Run(1.1f);
        Assert.Contains("Upgrade_Pop/cost_txt: 200", Show());
        Click("Upgrade_Pop.Return");
        Assert.Equal(0, Active<Upgrade_Pop>());
        Assert.Contains("Upgrade_Element(Clone)/lv_txt: Lv.2", Show());
    }

    [Fact]
    public void Upgrade_Needs_The_Gold_And_Stops_At_The_Last_Level()
    {
        Open(g => { g.Gold = 50; g.Skill_Lv["Swatter"] = 8; });
        Click("Factory_Mgr.Click_Upgrade");
        Click("Upgrade_Element.Click");
        Click("Upgrade_Pop.Gold_Upgrade");
        // 50 gold is not enough for the upgrade from level 8, so the level stays 8.
        Assert.Contains("float_tip_txt: UI_Warming_Not_Enough_Money", Show());
        Assert.Equal(8, G.Skill_Lv["Swatter"]);

        G.Gold = 900;
        Click("Upgrade_Pop.Gold_Upgrade");
        Stubs.Engine.Run(1.1f);
        // With 900 gold the upgrade reaches 9, the last level: the pop closes, the list reads
        // Lv.Max, and clicking the element opens no pop.
        Assert.Equal(9, Saved().Skill_Lv["Swatter"]);
        Assert.Contains("float_tip_txt: UI_Warming_Fully_Upgrade", Show());
        Assert.Equal(0, Active<Upgrade_Pop>());
        Assert.Contains("Upgrade_Element(Clone)/lv_txt: Lv.Max", Show());
        Click("Upgrade_Element.Click");
        Assert.Equal(0, Active<Upgrade_Pop>());
    }

    [Fact]
    public void Login_Shows_What_The_Lines_Made_While_The_Game_Was_Closed()
    {
        Boot.Start(prefs);
        // Saved a little over 5 minutes ago (10 Swatters' time), then closed.
        Game_Timer.GameTimer = Game_Timer.GameTimer.AddSeconds(-315);
        Producing(G, TimeSpan.Zero);
        Save_Load_Manager.Ins().Save_Game();

        Boot.Start(prefs);
        string show = Show();
        // The summary pop lists what was made offline; Get_Item closes it, and the line then shows
        // the 10 in its 10/20 storage.
        Assert.Contains("hang_up_pop_mgr/des_txt: UI_Login_Produce_Des", show);
        Assert.Contains("hang_up_pop_mgr/item_list_0/count_txt: 10", show);
        Assert.Equal(1, Active<Item_UI>());
        Click("Hang_Up_Pop_Mgr.Get_Item");
        Assert.Equal(0, Active<Hang_Up_Pop_Mgr>());
        Assert.Contains("storage_txt: UI_Factory_Storage10/20", Show());
    }

    [Fact]
    public void After_The_Tutorial_The_Guide_Leads_Through_The_Factory()
    {
        // The tutorial stage ends as Tutorial_Mgr.Tutorial_End does with no line yet.
        Boot.Start(prefs);
        // Auto_Enter_ID 2 with a fresh load of the start scene puts the game where the tutorial
        // stage leaves it, so the factory guide begins.
        Game_Manager.Auto_Enter_ID = 2;
        SceneManager.LoadSceneAsync("start");
        Stubs.Engine.Run(1f);
        Click("Start_UI_Root.factory");
        Click("Factory_Element.Unlock_Line");
        Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        Click("Factory_Element.Reset_Line");
        Click("Produce_Select_Element.Click");
        Click("Factory_Element.Storage_Up");
        Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        Click("Factory_Element.Speed_Up");
        // Each guided click advances Tutorial_Mgr.tutorial_step, and the ad speed-up is accepted
        // here without an ad being granted.
        Assert.Equal(Define.Tutorial_Step.Factory_Speed_Up_2, Tutorial_Mgr.tutorial_step);
        Click("Speed_Up_Pop_Mgr.Ad_Speed_Up");
        Assert.Equal(Define.Tutorial_Step.Factory_Get_Item, Tutorial_Mgr.tutorial_step);
        Stubs.Engine.Run(3.5f);
        Assert.Equal(Define.Tutorial_Step.Factory_Speech, Tutorial_Mgr.tutorial_step);
        Assert.Contains("speech_txt: UI_Tutorial_Factory_10", Show());
        Assert.Equal(1, G.Factory_Lv);
        // Only the 100-gold unlock is paid (300 − 100 = 200), so the guided storage upgrade takes
        // no gold.
        Assert.Equal(200, G.Gold);
        // After the guided speed-up, the line holds 25.
        Assert.Equal(25, Line.Produced_Count);

        Click("Start_Tutorial_Manager.Go_Next");
        Assert.Equal(Define.Tutorial_Step.Factory_End, Tutorial_Mgr.tutorial_step);
        // Go_Next ends the guide and removes the tutorial manager.
        Assert.Equal(0, Active<Start_Tutorial_Manager>());
    }
}
