// Issue 7: the shop (store tab, chests) and the daily sign-in, from the main menu, on the server's network time.
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class Shop_Tests
{
    // The start scene with the shop (or another main-menu entry) open; the prefs file it saves into.
    static string Open(string menu = "shop")
    {
        // Each test gets a new prefs file, so nothing one test saves reaches another.
        string prefs = Boot.New_Prefs();
        Boot.Start(prefs);
        Game_Host.Click("Start_UI_Root." + menu);
        Stubs.Engine.Run_Frame();
        return prefs;
    }

    /// <summary>
    /// Active matches by component type name, while On matches by object name.
    /// </summary>
    static bool Active(string type) => Stubs.Engine.Active_Components().Any(c => c.GetType().Name == type);
    static bool On(string name) => Stubs.Engine.Active_Components().Any(c => c.name == name);

    [Fact]
    public void Buy_Takes_Price_Times_Count_And_Stores_The_Packages()
    {
        string prefs = Open();
        Game_Data g = Game_Data.Ins();
        Store_Item item = g.Store_List[0];
        // The stock is set to 5 and the buy count starts at 1, so Add, Add, Remove goes 1, 2, 3,
        // 2. That shows 2/5 with twice the package amount and twice the price.
        item.Package_Count = 5;
        Rule.Skill_Data sd = Sys_Data.Ins().Skill[item.Item_Index];
        g.Gold = 10000;
        int stored = g.Skill_Storage[sd.Index];
        Game_Host.Click("Shop_Mgr.Buy_Item", "0");
        Game_Host.Click("Buy_Item_Pop.Add");
        Game_Host.Click("Buy_Item_Pop.Add");
        Game_Host.Click("Buy_Item_Pop.Remove");
        Assert.Contains(": 2/5" + Environment.NewLine + (2 * sd.Package_Amount), Game_Host.Show());
        Assert.Contains("price_txt: " + 2 * sd.Package_Price, Game_Host.Show());
        // Paying closes the popup, takes 2 × Package_Price, adds 2 × Package_Amount to storage and
        // lowers the stock from 5 to 3. The list label changes one frame later.
        Game_Host.Click("Buy_Item_Pop.Do_Pay");
        Assert.False(Active("Buy_Item_Pop"));
        Assert.Equal(10000 - 2 * sd.Package_Price, g.Gold);
        Assert.Equal(stored + 2 * sd.Package_Amount, g.Skill_Storage[sd.Index]);
        Assert.Equal(3, item.Package_Count);
        Stubs.Engine.Run_Frame();
        Assert.Contains("item_list_0/count_txt: 3", Game_Host.Show());
        Game_Data saved = Boot.Saved(prefs);
        Assert.Equal(g.Gold, saved.Gold);
        Assert.Equal(3, saved.Store_List[0].Package_Count);
    }

    [Fact]
    public void Buy_Count_Stays_Within_The_Stock_And_Pay_Is_Refused_Without_The_Gold_Or_An_Ad()
    {
        Open();
        Game_Data g = Game_Data.Ins();
        g.Store_List[0].Package_Count = 2;
        Rule.Skill_Data sd = Sys_Data.Ins().Skill[g.Store_List[0].Item_Index];
        g.Gold = sd.Package_Price - 1;
        Game_Host.Click("Shop_Mgr.Buy_Item", "0");
        // Remove at a count of 1 stays at 1, and three Adds stop at the stock of 2.
        Game_Host.Click("Buy_Item_Pop.Remove");
        Assert.Contains(": 1/2", Game_Host.Show());
        for (int i = 0; i < 3; i++) Game_Host.Click("Buy_Item_Pop.Add");
        Assert.Contains(": 2/2", Game_Host.Show());
        // Gold is one short of a single package, so paying is refused. Gold is then set to exactly
        // two packages so that only the ad refusal shows, and nothing is spent.
        Game_Host.Click("Buy_Item_Pop.Do_Pay");
        Assert.Contains("float_tip_txt: UI_Warming_Not_Enough_Money", Game_Host.Show());
        g.Gold = 2 * sd.Package_Price;
        Game_Host.Click("Buy_Item_Pop.Do_Ad_Pay");
        Assert.Contains("float_tip_txt: UI_Warming_Not_Ad", Game_Host.Show());
        Assert.Equal(2 * sd.Package_Price, g.Gold);
        Assert.Equal(2, g.Store_List[0].Package_Count);
        Assert.True(Active("Buy_Item_Pop"));
    }

    [Fact]
    public void A_New_Day_Renews_The_Store_And_The_Same_Day_Keeps_It()
    {
        string prefs = Open();
        Game_Data g = Game_Data.Ins();
        // Opening the shop stamps Store_Open_Time with today's game date.
        Assert.Equal(Game_Timer.GameTimer.Date, g.Store_Open_Time.Date);
        // On the same day the zeroed stock is kept through a second of play, and every count label
        // disappears.
        foreach (Store_Item s in g.Store_List) s.Package_Count = 0;
        Stubs.Engine.Run(1);
        Assert.All(g.Store_List, s => Assert.Equal(0, s.Package_Count));
        Assert.DoesNotContain("count_txt", Game_Host.Show());

        // A stamp from yesterday renews the store on the next frame. It picks STORE_TYPE_COUNT
        // distinct items, each with a positive Shop_Weight and 1 to 5 packages, and saves them
        // with today's date.
        g.Store_Open_Time = Game_Timer.GameTimer.AddDays(-1);
        Stubs.Engine.Run_Frame();
        Assert.Equal(Define.STORE_TYPE_COUNT, g.Store_List.Select(s => s.Item_Index).Distinct().Count());
        Assert.All(g.Store_List, s => Assert.True(Sys_Data.Ins().Shop_Weight[s.Item_Index] > 0));
        Assert.All(g.Store_List, s => Assert.InRange(s.Package_Count, 1, 5));
        Assert.Contains("item_list_5/count_txt: " + g.Store_List[5].Package_Count, Game_Host.Show());
        Game_Data saved = Boot.Saved(prefs);
        Assert.Equal(g.Store_List.Select(s => s.Item_Index), saved.Store_List.Select(s => s.Item_Index));
        Assert.Equal(Game_Timer.GameTimer.Date, saved.Store_Open_Time.Date);
    }

    [Fact]
    public void Free_Item_Chest_From_Noon_Plays_Its_Effect_And_Credits_The_Items()
    {
        string prefs = Open();
        // At 14:00 the chest page offers the item chest free and hides its ad button.
        Game_Timer.GameTimer = DateTime.Today.AddHours(14);
        Game_Host.Click("Shop_Mgr.Click_Chest");
        Stubs.Engine.Run_Frame();
        Assert.True(On("chest_red_dot_swicth_list_1") && On("gift_item_btn") && !On("ad_item_btn"));
        Game_Data g = Game_Data.Ins();
        var before = new Dictionary<string, int>(g.Skill_Storage);
        Game_Host.Click("Chest_UI.Open_Item_Chest");
        Assert.True(Active("Chest_Pop"));
        // After two seconds the popup shows 10 item elements. The items credited total 10 to 50,
        // and only kinds with a positive AD_Chest_Weight grow.
        Stubs.Engine.Run(2);
        Assert.Equal(10, Stubs.Engine.Active_Components().OfType<Item_UI>().Count(i => i.name.StartsWith("ele_list")));
        Game_Host.Click("Chest_Pop.Get_Coin");
        Game_Host.Click("Chest_UI.Get_Reward");
        Stubs.Engine.Run_Frame();
        Assert.False(Active("Chest_Pop") || On("chest_red_dot_swicth_list_1") || On("gift_item_btn"));
        Assert.True(On("ad_item_btn"));
        int gained = g.Skill_Storage.Sum(kv => kv.Value - before[kv.Key]);
        Assert.InRange(gained, 10, 50);
        Assert.All(g.Skill_Storage.Where(kv => kv.Value > before[kv.Key]), kv => Assert.True(Sys_Data.Ins().AD_Chest_Weight[kv.Key] > 0));
        Assert.Equal(g.Skill_Storage, Boot.Saved(prefs).Skill_Storage);
        Assert.Equal(DateTime.Today, Boot.Saved(prefs).Item_Chest_Get_Time.Date);

        // Once the free chest is taken, opening it again needs an ad. That is refused here, so no
        // popup opens.
        Game_Host.Click("Chest_UI.Open_Item_Chest");
        Assert.Contains("float_tip_txt: UI_Warming_Not_Ad", Game_Host.Show());
        Assert.False(Active("Chest_Pop"));
    }

    [Fact]
    public void Free_Gold_Wheel_Before_Noon_Rolls_And_Credits_Its_Gold()
    {
        string prefs = Open();
        // At 10:00 the gold chest is free and the item chest is offered by ad.
        Game_Timer.GameTimer = DateTime.Today.AddHours(10);
        Game_Host.Click("Shop_Mgr.Click_Chest");
        Assert.True(On("gift_gold_btn") && On("ad_item_btn"));
        Game_Host.Click("Chest_UI.Open_Gold_Chest");
        Stubs.Engine.Run(10);
        Assert.True(On("btn_obj") && On("gold_obj"));
        // The rolled amount is read from Chest_Pop's gold_txt after ten seconds and must be
        // credited on top of 300.
        string gold = Game_Host.Show().Split('\n').First(l => l.Contains("gold_txt") && l.Contains("Chest_Pop")).Split(": ")[1];
        Game_Host.Click("Chest_Pop.Get_Coin");
        Game_Host.Click("Chest_UI.Get_Reward");
        Assert.Equal(300 + int.Parse(gold), Game_Data.Ins().Gold);
        Assert.Equal(Game_Data.Ins().Gold, Boot.Saved(prefs).Gold);
        Game_Host.Click("Chest_UI.Open_Gold_Chest");
        Assert.Contains("float_tip_txt: UI_Warming_Not_Ad", Game_Host.Show());
    }

    [Fact]
    public void Sign_In_Gives_The_Days_Reward_Once_A_Day()
    {
        string prefs = Open("sign_in");
        Game_Data g = Game_Data.Ins();
        // Day 0 gives 20 Vacuum_Cleaner and moves Sign_In_Index to 1. Day 1 on the same day is
        // refused and gold stays 300.
        Game_Host.Click("Sign_In_Mgr.Do_Sign_In", "0");
        Assert.Equal(20, g.Skill_Storage["Vacuum_Cleaner"]);
        Assert.Equal(1, Boot.Saved(prefs).Sign_In_Index);
        Assert.True(On("get_list_0") && On("btn_list_1") && !On("btn_list_0"));
        Game_Host.Click("Sign_In_Mgr.Do_Sign_In", "1");
        Assert.Contains("float_tip_txt: Ui_Sign_In_Today", Game_Host.Show());
        Assert.Equal(300, g.Gold);

        // Moving Sign_In_Time back a day lets day 1 through: 300 + 5000 = 5300 gold and index 2.
        // The gold bar shows it after a frame.
        g.Sign_In_Time = g.Sign_In_Time.AddDays(-1);
        Game_Host.Click("Sign_In_Mgr.Do_Sign_In", "1");
        Assert.Equal(5300, g.Gold);
        Assert.Equal(2, Boot.Saved(prefs).Sign_In_Index);
        Stubs.Engine.Run_Frame();
        Assert.Contains("Gold_Bar/gold_txt: 5300", Game_Host.Show());
    }

    [Fact]
    public void Sign_In_Needs_Its_Own_Day_And_Network_Time()
    {
        Open("sign_in");
        // Day 3 out of order changes nothing. Without network time even day 0 is refused, which
        // leaves index 0, gold 300 and no Vacuum_Cleaner.
        Game_Host.Click("Sign_In_Mgr.Do_Sign_In", "3");
        Game_Timer.Has_Update_Time = false;
        Game_Host.Click("Sign_In_Mgr.Do_Sign_In", "0");
        Assert.Contains("float_tip_txt: UI_Internet_Error_Try_Again", Game_Host.Show());
        Assert.Equal((0, 300, 0), (Game_Data.Ins().Sign_In_Index, Game_Data.Ins().Gold, Game_Data.Ins().Skill_Storage["Vacuum_Cleaner"]));
    }
}
