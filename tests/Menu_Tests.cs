// Issue 8: the gym, achievements, handbook, settings and the gold bar, opened from the main menu.
using System.Linq;
using UnityEngine;
using Xunit;

public class Menu_Tests
{
    // Cover, the player's data as the test sets it, enter, open a main-menu entry; the prefs file it saves into.
    static string Open(string menu, System.Action<Game_Data> data = null, string prefs = null)
    {
        // Each call gets a new prefs file unless one is passed in, which lets the settings test
        // reopen the game on the file its first half saved.
        prefs ??= Boot.New_Prefs();
        Boot.Cover(true, prefs);
        // The data callback runs after the cover scene has booted and before the game is entered,
        // so the values it sets replace what boot loaded and are what the menus read.
        data?.Invoke(Game_Data.Ins());
        Game_Host.Click("Cover_UI_Root.enter_game");
        // Three seconds of engine time are run before the menu button is clicked, so the start
        // scene is up when Start_UI_Root is clicked. The single frame after the click lets the
        // opened menu build its contents.
        Stubs.Engine.Run(3f);
        Game_Host.Click("Start_UI_Root." + menu);
        Stubs.Engine.Run_Frame();
        return prefs;
    }

    /// <summary>
    /// Matches by object name among the active components only, so a hidden or destroyed object
    /// counts as off.
    /// </summary>
    static bool On(string name) => Stubs.Engine.Active_Components().Any(c => c.name == name);
    static UnityEngine.UI.Slider Slider(string name) => Stubs.Engine.Active_Components().OfType<UnityEngine.UI.Slider>().First(s => s.name == name);
    /// <summary>
    /// Reads from the host's text dump: it takes the first line holding the path followed by ": "
    /// and splits that line once, so a value that itself contains ": " stays whole. It throws if no
    /// line matches.
    /// </summary>
    static string Text(string path) => Game_Host.Show().Split('\n').First(l => l.Contains(path + ": ")).Split(": ", 2)[1];

    [Fact]
    public void Gym_Unlocks_A_Character_By_Gold_And_Upgrades_It()
    {
        // Worked gold: 50400 are set, the unlock takes 50000 and the upgrade takes 300, which
        // leaves the 100 that the saved file is checked for.
        string prefs = Open("gym", g => g.Gold = 50400);
        Game_Host.Click("Gym_Mgr.Mother_Click");
        // Mother starts locked, so the lock list and the unlock button show, the upgrade button is
        // hidden and the talent text is masked.
        Assert.True(On("lock_list_1") && On("unlock_btn") && !On("upgrade_btn"));
        Assert.Equal("???", Text("talent_txt"));
        Game_Host.Click("Gym_Mgr.Unlock_Character");
        Assert.Equal("50000", Text("full_price_txt"));
        Game_Host.Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        // A successful purchase closes the gold cost popup. Character_Lock being true here means
        // the character is unlocked.
        Assert.False(On("gold_cost_pop_mgr"));
        Assert.True(Game_Data.Ins().Character_Lock[Define.Character.Mother]);
        Assert.True(!On("lock_list_1") && On("upgrade_btn"));

        Game_Host.Click("Gym_Mgr.Upgrade_Character");
        Assert.Equal("300", Text("full_price_txt"));
        Game_Host.Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        // One upgrade leaves Charm_Lv at 2, and the talent text gains the matching level suffix.
        Assert.Equal(2, Game_Data.Ins().Charm_Lv);
        Assert.Equal("Talent_Mother Lv.2", Text("talent_txt"));
        // Boot.Saved reads the prefs file back, so these checks show the purchases were written to
        // disk and not only held in memory.
        Game_Data saved = Boot.Saved(prefs);
        Assert.True(saved.Character_Lock[Define.Character.Mother]);
        Assert.Equal(2, saved.Charm_Lv);
        Assert.Equal(100, saved.Gold);
    }

    [Fact]
    public void Gym_Without_The_Gold_Or_An_Ad_Shows_Its_Tip_And_Keeps_The_Level()
    {
        // With 0 gold the paid path is refused. Gold is then raised to 1000, so the tip that shows
        // next is the ad path's own refusal and not the money one.
        Open("gym", g => g.Gold = 0);
        Game_Host.Click("Gym_Mgr.Upgrade_Character");
        Game_Host.Click("Gold_Cost_Pop_Mgr.Fully_Purchase");
        Assert.Equal("UI_Warming_Not_Enough_Money", Text("float_tip_txt"));
        Game_Data.Ins().Gold = 1000;
        Game_Host.Click("Gold_Cost_Pop_Mgr.Ad_Purchase");
        Assert.Equal("UI_Warming_Not_Ad", Text("float_tip_txt"));
        // Neither refusal closes the popup or raises Strength_Lv.
        Assert.True(On("gold_cost_pop_mgr"));
        Assert.Equal(1, Game_Data.Ins().Strength_Lv);
    }

    [Fact]
    public void Achievements_Show_Reached_Tiers_And_Pay_Their_Reward_Once()
    {
        // Stage 1 at 0 and 60 Normal_1 kills each reach one tier, so one stage claim and one kill
        // claim are counted and no item claim.
        string prefs = Open("achievement", g => { g.Achieve_Stage["1"] = 0; g.Achieve_Kill_Type["Normal_1"] = 60; });
        Achieve_Tip_Mgr tip = Achieve_Tip_Mgr.Ins();
        Assert.Equal((1, 1, 0), (tip.stage_active_count, tip.kill_active_count, tip.item_active_count));
        Assert.True(On("achieve_red_dot") && On("stage_red_dot_0") && On("kill_red_dot_0") && !On("item_red_dot_0"));
        Assert.True(On("true_btn"));
        // The claim pays ACHIEVE_REWARD[0] on top of the 300 starting gold. It also drops the
        // stage counter to 0 and hides the claim button.
        Game_Host.Click("Achieve_Element.Get_Reward");
        Assert.Equal(300 + Define.ACHIEVE_REWARD[0], Game_Data.Ins().Gold);
        Assert.Equal(0, Game_Data.Ins().Achieve_Stage_Get["1"]);
        Assert.Equal(0, tip.stage_active_count);
        Assert.False(On("true_btn"));

        Game_Host.Click("Achievement_Mgr.Show_Kill");
        // 60 kills are shown against a first target of 50. After the claim the next target, 300,
        // shows and the kill count is kept.
        Assert.Equal("60/50", Text("Achieve_Element(Clone)/process_txt"));
        Game_Host.Click("Achieve_Element.Get_Reward");
        Assert.Equal("60/300", Text("Achieve_Element(Clone)/process_txt"));
        Assert.Equal(0, tip.kill_active_count);
        // A frame is run before the red dots are checked, because the dots follow the counters a
        // frame later, as the item check below also shows.
        Stubs.Engine.Run_Frame();
        Assert.False(On("achieve_red_dot") || On("kill_red_dot_0"));
        Game_Data saved = Boot.Saved(prefs);
        // The saved gold holds both claims: 300 + 2 × ACHIEVE_REWARD[0].
        Assert.Equal(300 + 2 * Define.ACHIEVE_REWARD[0], saved.Gold);
        Assert.Equal(1, saved.Achieve_Kill_Get["Normal_1"]);

        // A Swatter production count set while the menu is open reaches the item counter on the
        // next frame and the red dots on the frame after that.
        Game_Data.Ins().Achieve_Produce_Skill["Swatter"] = 30;
        Stubs.Engine.Run_Frame();
        Assert.Equal(1, tip.item_active_count);
        Stubs.Engine.Run_Frame();
        Assert.True(On("achieve_red_dot") && On("item_red_dot_0"));
    }

    [Fact]
    public void Achievements_Open_On_The_Tab_With_Something_To_Claim()
    {
        // Only a kill claim is open, so the menu opens on tab 1 instead of tab 0.
        Open("achievement", g => g.Achieve_Kill_Type["Normal_1"] = 50);
        Assert.True(On("switch_tags_1") && !On("switch_tags_0"));
        Game_Host.Click("Achieve_Element.Get_Reward");
        Game_Host.Click("Start_UI_Root.Close_Menu");
        // Once the kill reward is claimed and a Swatter count is added, reopening picks tab 2,
        // where the 30/30 item goal is.
        Game_Data.Ins().Achieve_Produce_Skill["Swatter"] = 30;
        Stubs.Engine.Run_Frame();
        Game_Host.Click("Start_UI_Root.achievement");
        Assert.True(On("switch_tags_2") && !On("switch_tags_1"));
        Assert.Equal("30/30", Text("Achieve_Element(Clone)/process_txt"));
    }

    [Fact]
    public void Handbook_Shows_Killed_Monsters_And_Turns_Through_Them()
    {
        Open("handbook", g => { g.Achieve_Kill_Type["Normal_1"] = 1; g.Achieve_Kill_Type["India_1"] = 1; });
        string[] names = Game_Host.Show().Split('\n').Where(l => l.Contains("Handbook_Element")).ToArray();
        // 23 handbook elements are listed. Only the two killed monsters show their names, in list
        // order, and every other element ends in ???.
        Assert.Equal(23, names.Length);
        Assert.Equal(new[] { "Normal_1", "India_1" }, names.Where(l => !l.EndsWith("???")).Select(l => l.Split(": ")[1]));
        // Clicking element #2 opens no popup, while the first element opens Normal_1.
        Game_Host.Click("Handbook_Element#2.Click");
        Assert.False(On("pop_mgr"));
        Game_Host.Click("Handbook_Element.Click");
        Assert.Equal("Normal_1", Text("pop_mgr/name_txt"));
        Assert.StartsWith("20", Text("pop_mgr/value_txt"));
        // Turning moves among the killed monsters only and wraps around. With two monsters, right
        // from Normal_1 gives India_1, right again returns to Normal_1, and left from there gives
        // India_1.
        Game_Host.Click("Handbook_Mgr.Turn_Right");
        Assert.Equal("India_1", Text("pop_mgr/name_txt"));
        Game_Host.Click("Handbook_Mgr.Turn_Right");
        Assert.Equal("Normal_1", Text("pop_mgr/name_txt"));
        Game_Host.Click("Handbook_Mgr.Turn_Left");
        Assert.Equal("India_1", Text("pop_mgr/name_txt"));
        Game_Host.Click("Handbook_Pop.Close");
        Assert.False(On("pop_mgr"));
    }

    [Fact]
    public void Settings_Set_The_Volumes_Save_Them_On_Close_And_Read_Them_Back()
    {
        string prefs = Open("setting");
        // Volumes are shown as percents, starting at 50. Setting a slider to 30 stores 0.3 in
        // Configure_Data and sets the menu BGM source's volume at once.
        Assert.Equal("50", Text("BGM_txt"));
        var bgm = Stubs.Engine.Active_Components().OfType<AudioSource>().First(a => a.clip != null && a.clip.name == "BGM_Menu");
        Slider("BGM_slider").value = 30;
        Slider("SE_slider").value = 80;
        Assert.Equal((0.3f, 0.8f), (Configure_Data.Ins().Bgm_Volume, Configure_Data.Ins().Se_Volume));
        Assert.Equal(0.3f, bgm.volume);
        Assert.Equal("30", Text("BGM_txt"));
        // Closing the menu writes the Option pref, and its JSON carries the new BGM volume.
        Game_Host.Click("Start_UI_Root.Close_Menu");
        Assert.Contains("\"Bgm_Volume\":0.3", Boot.Prefs(prefs, "Option"));

        // Reopening on the same prefs file restores both saved volumes into Configure_Data and
        // their labels.
        Open("setting", null, prefs);
        Assert.Equal(0.8f, Configure_Data.Ins().Se_Volume);
        Assert.Equal("30", Text("BGM_txt"));
        Assert.Equal("80", Text("SE_txt"));
    }
}
