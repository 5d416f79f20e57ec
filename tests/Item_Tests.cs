// Issue 11: battle items, each kind of Skill used from its button; the rules every use follows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays stage 1 with battle items and uses them through their skill buttons. Battle boots with 3
/// of each item in storage, equips them in the prepare menu and starts the stage; Wait_Mosquitoes
/// steps frames until enough mosquitoes are in place; Use clicks a slot's Skill_Btn. The tests
/// check each item's effect on mosquitoes, shield and blood, then the rules every use shares: one
/// taken per use, the cooldown, the kill achievement, the ad buffs, and how long timed buffs and
/// their icons last.
/// </summary>
public class Item_Tests
{
    // From the start: 3 of each item in storage, stage 1, equip them in the prepare menu (slots 1.. in order), start.
    static void Battle(string prefs, Action set_up, params string[] items)
    {
        Boot.Start(prefs);
        // Storage is set before the stage menu opens so the prepare menu lists 3 of each; set_up
        // runs next, for the character or an ad grant.
        foreach (string k in items) Game_Data.Ins().Skill_Storage[k] = 3;
        set_up?.Invoke();
        Game_Host.Click("Start_UI_Root.stage_select");
        Game_Host.Click("Start_UI_Root.enter_stage", "1");
        foreach (string k in items)
        {
            Skill_Element e = Stubs.Engine.Active_Components().OfType<Skill_Element>().First(x => Scenes.Get<string>(x, "Storage_Id") == k);
            e.Click();
            e.Click();
        }
        Game_Host.Click("Prepair_Game_Mgr.Start_Game");
        Stubs.Engine.Run(0.5f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
    }
    /// <summary>
    /// The short form uses no set prefs and no set-up.
    /// </summary>
    static void Battle(params string[] items) => Battle(null, null, items);

    /// <summary>
    /// Finds a button by its skill_id, which is the slot number: 1 for the first equipped item.
    /// </summary>
    static Skill_Btn Btn(int slot) => Stubs.Engine.Active_Components().OfType<Skill_Btn>().First(b => Scenes.Get<int>(b, "skill_id") == slot);
    static void Use(int slot) => Btn(slot).Click();
    /// <summary>
    /// Runs a frame first so the label shows the count after the last use.
    /// </summary>
    static string Amount(int slot) { Stubs.Engine.Run_Frame(); return Scenes.Get<Text>(Btn(slot), "amount_txt").text; }
    static Game_Manager GM => Game_Manager.Ins();
    static List<Mosquito> Alive() => GM.mosquito_list.Where(m => m != null && m.hp > 0).ToList();
    /// <summary>
    /// True only when the named list has particle systems and all of them are playing.
    /// </summary>
    static bool Playing(string list) { var l = Scenes.Get<List<ParticleSystem>>(Particle_Manager.Ins(), list); return l.Count > 0 && l.All(p => p.isPlaying); }
    static int Icons() => Stubs.Engine.Active_Components().OfType<Buff_Element>().Count();

    // Run until n mosquitoes are there and none is biting (come_only: all still coming, off the start line).
    static List<Mosquito> Wait_Mosquitoes(int n, bool come_only = false)
    {
        // Tries for up to 3600 frames, a minute at 60 a second, then throws; the frame runs after
        // each check.
        for (int i = 0; i < 3600; i++, Stubs.Engine.Run_Frame())
        {
            var l = Alive();
            if (l.Count >= n && l.All(m => m.mosquito_state != Define.Mosquito_State.Bite
                && (!come_only || m.mosquito_state == Define.Mosquito_State.Come && m.dis > 30))) return l;
        }
        throw new Exception("no " + n + " mosquitoes");
    }

    [Fact]
    public void Swatter_Hits_The_Nearest_Mosquito()
    {
        Battle("Swatter");
        var ms = Wait_Mosquitoes(2);
        // The nearest is the one with the largest dis.
        Mosquito near = ms.OrderByDescending(m => m.dis).First();
        var hp = ms.ToDictionary(m => m, m => m.hp);
        Use(1);
        // A Swatter does 25 to that one only and shows a 25 damage float.
        Assert.Equal(hp[near] - 25, near.hp);
        Assert.Contains("Float_Damage_Normal(Clone): 25", Game_Host.Show());
        Assert.All(ms.Where(m => m != near), m => Assert.Equal(hp[m], m.hp));
    }

    [Fact]
    public void Firework_Aims_At_The_Centre_Of_The_Mosquito_With_The_Most_Neighbours()
    {
        Battle("Firework");
        var ms = Wait_Mosquitoes(3);
        ms[0].transform.position = new Vector3(-110, 200, 0);
        ms[1].transform.position = new Vector3(110, 200, 0);
        ms[2].transform.position = new Vector3(0, 200, 0);
        Use(1);
        // The middle mosquito at x 0 lies 110 from each of the others, while the end ones are 220
        // apart, so the aim is expected at x = 0 to one decimal.
        Assert.Equal(0, Scenes.Get<Vector3>(GM.skill_list[1], "target_pos").x, 1);
    }

    [Fact]
    public void Firework_Hits_The_Densest_Spot_When_Its_Effect_Event_Comes()
    {
        Battle("Firework");
        var ms = Wait_Mosquitoes(3);
        Mosquito far = ms[0];
        far.transform.position = new Vector3(0, -400, 0);
        foreach (var m in ms.Skip(1)) m.transform.position = new Vector3(0, 200, 0);
        Use(1);
        // Nothing is hit at the moment of use; damage waits for the effect event, within 0.3 s.
        Assert.All(ms, m => Assert.Equal(m.max_hp, m.hp));
        Stubs.Engine.Run(0.3f);
        // The two mosquitoes stacked at y 200 die, and the one moved to y −400 is out of reach.
        Assert.All(ms.Skip(1), m => Assert.True(m.hp <= 0));
        Assert.Equal(far.max_hp, far.hp);
    }

    [Fact]
    public void Scent_Bag_Dry_Ice_And_Gas_Tank_Hit_Every_Mosquito()
    {
        Battle("Scent_Bag", "Dry_Ice", "Gas_Tank");
        // The scent bag and cold wind particles are idle before use and both play after it.
        Assert.False(Playing("scent_bag") || Playing("cold_wind"));
        var ms = Wait_Mosquitoes(2);
        var hp = ms.ToDictionary(m => m, m => m.hp);
        Use(1);
        Use(2);
        Assert.True(Playing("scent_bag") && Playing("cold_wind"));
        Stubs.Engine.Run(1f);
        // After 1 s every mosquito has lost HP to the first two items; the gas tank then kills all
        // of them at once.
        Assert.All(ms, m => Assert.True(m.hp < hp[m]));
        ms = Wait_Mosquitoes(2);
        Use(3);
        Assert.All(ms, m => Assert.True(m.hp <= 0));
        Assert.NotNull(Scenes.Get<object>(Scenes.Get<Animator>(Game_UI_Root.Ins(), "gas_bomb_ani"), "clip")); // the gas bomb plays
    }

    [Fact]
    public void Vacuum_Swallows_The_Weak_Mosquitoes_As_Kills()
    {
        Battle("Vacuum_Cleaner");
        var ms = Wait_Mosquitoes(2, true);
        Mosquito strong = ms[0];
        // At 100 HP this mosquito is too strong to be swallowed.
        strong.hp = 100;
        Use(1);
        Stubs.Engine.Run(0.6f);
        // The vacuum effect shows 0.6 s after use. Swallowed mosquitoes count as kills for the
        // achievement and the kill label, and the effect hides by 5.6 s.
        Assert.True(Game_UI_Root.Ins().vacuum_effect_obj.activeSelf);
        Stubs.Engine.Run(2f);
        Assert.True(ms[1].hp <= 0);
        Assert.Equal(100, strong.hp);
        Assert.Equal(GM.kills_count, Game_Data.Ins().Achieve_Kill_By_Skill["Vacuum_Cleaner"]);
        Assert.Contains("kill_count: UI_Kill_Count\n" + GM.kills_count, Game_Host.Show().Replace("\r", ""));
        Stubs.Engine.Run(3f);
        Assert.False(Game_UI_Root.Ins().vacuum_effect_obj.activeSelf);
    }

    [Fact]
    public void Closestool_Shield_Blocks_A_Bite_And_Hits_Back_And_Chili_Oil_Heals()
    {
        Battle("Chili_Oil", "Closestool");
        Use(2);
        Stubs.Engine.Run(2.1f);
        Assert.Contains("Game_UI_Root/shield_obj/shield: 2/2", Game_Host.Show());
        for (int i = 0; i < 3600 && GM.shield == 2; i++) Stubs.Engine.Run_Frame();
        // The loop waits for the shield to change; it is expected to reach 0 with blood still at
        // its limit and one mosquito 10 under its max HP.
        Assert.Equal((0, GM.blood_limit), (GM.shield, GM.blood));
        Assert.Contains(Alive(), m => m.hp == m.max_hp - 10);
        for (int i = 0; i < 3600 && GM.blood == GM.blood_limit; i++) Stubs.Engine.Run_Frame();
        int blood = GM.blood;
        Use(1);
        // Once a bite has landed, Chili_Oil restores 1 blood.
        Assert.Equal(blood + 1, GM.blood);
    }

    [Fact]
    public void Each_Use_Takes_One_Starts_The_Cooldown_And_Counts_Kills_Kept_After_The_Stage()
    {
        string prefs = Boot.New_Prefs();
        Battle(prefs, (Action)null, "Gas_Tank");
        var ms = Wait_Mosquitoes(2);
        Use(1);
        Use(1);
        // The second Use falls in the cooldown, so only one of the 3 is taken.
        Assert.Equal("2", Amount(1));
        // The gas tank kills every waiting mosquito, and each kill counts in the achievement.
        Assert.Equal(ms.Count, Game_Data.Ins().Achieve_Kill_By_Skill["Gas_Tank"]);
        Game_Host.Click("Game_UI_Root.System_Menu");
        Game_Host.Click("Game_UI_Root.Exit");
        Stubs.Engine.Run(2.5f);
        Game_Host.Click("Failure_Stage.Close");
        Stubs.Engine.Run(1f);
        Assert.Equal("start", SceneManager.GetActiveScene().name);
        // Leaving through the menu and the failure screen keeps both values, which the reboot on
        // the same prefs shows: storage 2 and the kill count.
        Boot.Cover(true, prefs);
        Assert.Equal(2, Game_Data.Ins().Skill_Storage["Gas_Tank"]);
        Assert.Equal(ms.Count, Game_Data.Ins().Achieve_Kill_By_Skill["Gas_Tank"]);
    }

    [Fact]
    public void Use_Does_Nothing_While_Cooling_Down_Or_With_None_Left()
    {
        Battle("Swatter");
        for (int i = 0; i < 3; i++)
        {
            Use(1);
            Use(1);
            // Each round's second click falls in the cooldown, so the label goes 2, 1, 0; the 0.5
            // s between rounds lets the cooldown end.
            Assert.Equal((2 - i).ToString(), Amount(1));
            Stubs.Engine.Run(0.5f);
        }
        Use(1);
        Assert.Equal("0", Amount(1));
        Assert.Equal(0, Game_Data.Ins().Skill_Storage["Swatter"]);
        // With none left the fourth use does nothing: storage 0 and Item_Consume counts 3.
        Assert.Equal(3, GM.Item_Consume["Swatter"]);
    }

    [Fact]
    public void Ad_Saving_Buff_Keeps_The_Storage()
    {
        Battle(null, ByteDance.Union.SDK.Test_Give_Ad, "Swatter");
        Game_Host.Click("Ad_On_Start.Skill_Save_Up");
        Use(1);
        // With the ad saving buff, a use leaves both the label and the storage at 3.
        Assert.Equal("3", Amount(1));
        Assert.Equal(3, Game_Data.Ins().Skill_Storage["Swatter"]);
    }

    [Fact]
    public void Cooldown_Runs_Faster_With_The_Sister_And_The_Ad_CD_Buff()
    {
        Battle(null, () => { Game_Data.Ins().Fighting_Character = Define.Character.Older_Sister; Game_Data.Ins().Agile_Lv = 10; ByteDance.Union.SDK.Test_Give_Ad(); }, "Firework");
        Game_Host.Click("Ad_On_Start.CD_Speed_Up");
        Use(1);
        // With the sister at Agile 10 and the ad buff, the cooldown ends between 0.95 s and 1.05
        // s: the use at 0.95 s is refused, and the one 0.1 s later goes through.
        Stubs.Engine.Run(0.95f);
        Use(1);
        Assert.Equal("2", Amount(1));
        Stubs.Engine.Run(0.1f);
        Use(1);
        Assert.Equal("1", Amount(1));
    }

    [Fact]
    public void Timed_Buffs_Last_Their_Last_Time_With_Their_Icon()
    {
        Battle("Handkerchief", "Scent_Bag", "Dry_Ice", "Chili_Oil");
        for (int i = 1; i <= 4; i++) Use(i);
        // With all four active there are four icons, and Posion holds 3 for Scent_Bag.
        Assert.Equal((1, 0.7f, 1.5f, 4), (GM.Dispel_Buff_Count, GM.Speed_Factor, GM.Tap_Factor, Icons()));
        Assert.Equal(3f, GM.Posion["Scent_Bag"]);
        Stubs.Engine.Run(4.1f);
        // Each ending removes one icon: the dispel count ends by 4.1 s, the speed factor by 5.1 s,
        // the poison by 6.1 s and the tap factor by 8.1 s.
        Assert.Equal((0, 3), (GM.Dispel_Buff_Count, Icons()));
        Stubs.Engine.Run(1f);
        Assert.Equal((1f, 2), (GM.Speed_Factor, Icons()));
        Stubs.Engine.Run(1f);
        Assert.Equal((0, 1), (GM.Posion.Count, Icons()));
        Stubs.Engine.Run(2f);
        Assert.Equal((1f, 0), (GM.Tap_Factor, Icons()));
    }
}
