// Issue 10: a normal stage, entered from the start scene's stage select and prepare menu, to victory or failure.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives whole battles through the game host: each test boots into the start scene, clicks through
/// stage select and the prepare menu, then steps the engine stub's clock in fixed slices and taps
/// mosquitoes at canvas points. Game state is read back from Game_Manager, Game_Data and the saved
/// prefs file, and visible text from active Text components matched by hierarchy path. Enter clears
/// the shared log and routes the engine log into it, so No_Errors only sees lines written after
/// that. Wait is Fight with a filter that picks no mosquito, and Win fights until the game ends and
/// then looks for the victory panel.
/// </summary>
public class Battle_Tests
{
    static Game_Manager GM => Game_Manager.Ins();
    /// <summary>
    /// Drops null entries and mosquitoes at zero HP or below; a new list on each read, so a
    /// snapshot taken before a tap does not change with it.
    /// </summary>
    static List<Mosquito> Alive => GM.mosquito_list.Where(m => m != null && m.hp > 0).ToList();
    /// <summary>
    /// Static, so it outlives each test; Enter clears it after booting, so messages from the boot
    /// itself are never checked.
    /// </summary>
    static readonly List<string> log = new List<string>();

    // A save from a first start, changed as earlier play would have.
    static string Save(Action<Game_Data> edit)
    {
        string prefs = Boot.New_Prefs();
        Boot.Cover(false, prefs);
        edit(Game_Data.Ins());
        Save_Load_Manager.Ins().Save_Game();
        return prefs;
    }

    // Boot, stage select, the stage's prepare menu (and the handlers given), Start_Game.
    static void Enter(string stage, string prefs = null, params string[] clicks)
    {
        Boot.Start(prefs);
        log.Clear();
        Stubs.Engine.Log = s => { log.Add(s); Console.WriteLine(s); };
        Click("Start_UI_Root.stage_select");
        Click("Start_UI_Root.enter_stage", stage);
        foreach (string c in clicks) Click(c);
        Click("Prepair_Game_Mgr.Start_Game");
        // A short run lets the scene load, queued for the end of the frame, take effect before the
        // scene name is checked.
        Run(0.1f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
    }

    static void Run(float s) => Stubs.Engine.Run(s);
    static void Click(string target, string arg = null) => Game_Host.Click(target, arg);
    /// <summary>
    /// Any captured line with exception text or "no receiver" fails the test.
    /// </summary>
    static void No_Errors() => Assert.DoesNotContain(log, l => l.Contains("Exception:") || l.Contains("no receiver"));
    /// <summary>
    /// The first active Text whose hierarchy path ends with the suffix wins; null when none is
    /// shown.
    /// </summary>
    static string Shown(string path) => Stubs.Engine.Active_Components().OfType<Text>()
        .FirstOrDefault(t => Stubs.Engine.Path(t.transform).EndsWith(path))?.text;
    /// <summary>
    /// SingleOrDefault gives null when none is active and throws if two are, so it also catches a
    /// panel opened twice.
    /// </summary>
    static T Open<T>() => Stubs.Engine.Active_Components().OfType<T>().SingleOrDefault();
    /// <summary>
    /// Reads a GameObject field of the object by name and reports whether it is active in the
    /// hierarchy.
    /// </summary>
    static bool Active(object o, string field) => Scenes.Get<GameObject>(o, field).activeInHierarchy;

    static void Tap(Vector3 at) => Boot.Tap(at);
    static void Tap(Mosquito m) => Boot.Tap(m.transform.localPosition);
    static string Blood => Shown("Game_UI_Root/blood");

    // Every 0.1 s, taps the nearest mosquito of those chosen (none: just waits), until done.
    static void Fight(Func<bool> done, float seconds = 60, Func<Mosquito, bool> which = null)
    {
        // With the default 60 s this is about 600 rounds of one tap and 0.1 s; taps stop once the
        // game has ended but time still runs.
        for (float t = 0; t < seconds && !done(); t += 0.1f)
        {
            if (!GM.is_game_end) Boot.Tap_Nearest(which);
            Run(0.1f);
        }
        // Fails the test if the condition never held within the time given.
        Assert.True(done());
    }
    /// <summary>
    /// The filter rejects every mosquito, so Tap_Nearest finds none and taps nothing.
    /// </summary>
    static void Wait(Func<bool> done, float seconds = 60) => Fight(done, seconds, m => false);

    static Victory_Stage Win()
    {
        Fight(() => GM.is_game_end);
        // After the end, 2.1 s more pass before the open Victory_Stage is looked up; null when
        // none is active.
        Run(2.1f);
        return Open<Victory_Stage>();
    }

    [Fact]
    public void Play_A_Stage_Mosquitoes_Come_Bite_And_Fall_To_Taps()
    {
        Enter("1");
        // Stage 1 starts with 16 blood and one mosquito; a second has not come after 1.5 s but has
        // after 2.5 s.
        Assert.Equal("16", Blood);
        Assert.Single(Alive);
        Run(1.5f);
        Assert.Single(Alive);
        Run(1f);
        Assert.Equal(2, Alive.Count);
        Wait(() => GM.blood < 16);
        string blood = GM.blood.ToString();
        // One more frame runs before the label is compared with the blood value taken before it.
        Stubs.Engine.Run_Frame();
        Assert.Equal(blood, Blood);
        Assert.All(Alive, m => Assert.Contains(m.mosquito_data.Index, new[] { "Normal_1", "Normal_2" }));

        // The largest dis is the same choice Tap_Nearest makes.
        Mosquito target = Alive.OrderByDescending(x => x.dis).First();
        Tap(target);
        // One tap with the starting setup takes 13 HP.
        Assert.Equal(target.max_hp - 13, target.hp);
        Assert.Equal("13", Shown("Float_Damage_Normal(Clone)"));
        while (target.hp > 0) Tap(target);
        Assert.Equal(1, GM.kills_count);
        int score = target.mosquito_data.Score;
        Run(1.5f);
        // Terms come back untranslated, so the label reads the term keys around the numbers.
        Assert.Equal("UI_Kill_Count\n1\nUI_Kill_Score\n" + score, Shown("Game_UI_Root/kill_count"));
        No_Errors();
    }

    [Fact]
    public void Boss_Stage_The_Boss_Comes_After_The_Count_With_Followers()
    {
        Enter("5");
        Fight(() => Alive.Any(m => m.is_boss));
        Mosquito boss = Alive.Single(m => m.is_boss);
        Assert.Equal("Normal_Boss_1", boss.mosquito_data.Index);
        // 17 non-boss mosquitoes, killed or still flying, have come by the time the boss appears.
        Assert.Equal(17, GM.kills_count + Alive.Count(m => !m.is_boss));
        // Only non-bosses are tapped, for up to 30 s, until none is left.
        Fight(() => !Alive.Any(m => !m.is_boss), 30, m => !m.is_boss);
        Game_UI_Root ui = Game_UI_Root.Ins();
        Assert.True(Active(ui, "boss_hp_bar_obj"));
        Tap(boss);
        Stubs.Engine.Run_Frame();
        // The bar fill is the boss's remaining HP over its max after one 13-damage tap, compared
        // to three decimal places.
        Assert.Equal((boss.max_hp - 13) / boss.max_hp, Scenes.Get<Image>(ui, "boss_hp_img").fillAmount, 3);
        // Up to 4 s, with no tap, for a non-boss mosquito to come again before the boss is fought
        // down.
        Wait(() => Alive.Any(m => !m.is_boss), 4);
        Assert.NotNull(Win());
        Assert.False(Active(ui, "boss_hp_bar_obj"));
        No_Errors();
    }

    [Fact]
    public void Victory_Pays_Gold_Unlocks_Saves_And_Returns_To_The_Stage_Select()
    {
        string prefs = Boot.New_Prefs();
        Enter("1", prefs);
        Victory_Stage victory = Win();
        // Integer division: a kill_reward of 125 gives 12 gold, added to the starting 300.
        int gold = GM.kill_reward / 10;
        Assert.Equal(300 + gold, Game_Data.Ins().Gold);
        Run(1.1f);
        Assert.Equal(gold.ToString(), Shown("Victory_Stage/result_gold_txt"));
        Assert.False(Active(victory, "unlock_obj"));

        Click("Victory_Stage.Close");
        Run(0.5f);
        Assert.NotNull(Open<Stage_Select_Mgr>());
        // Read from the prefs file, so this checks what was written to disk rather than the
        // in-memory data.
        Game_Data saved = Boot.Saved(prefs);
        Assert.Equal(300 + gold, saved.Gold);
        // Clearing stage 1 opens stage 2 and stage 1's Double_Amount mode, but not stage 3.
        Assert.True(saved.Stage_Lock["2"].Unlock_Normal && saved.Stage_Lock["1"].Unlock_Double_Amount && !saved.Stage_Lock["3"].Unlock_Normal);
        Assert.Equal(0, saved.Achieve_Stage["1"]);
        // 13 kills split over the two stage-1 kinds.
        Assert.Equal(13, saved.Achieve_Kill_Type["Normal_1"] + saved.Achieve_Kill_Type["Normal_2"]);

        // Stage 2 unlocks its item on its first clear.
        Click("Start_UI_Root.enter_stage", "2");
        // No stage select click here: closing the victory panel already returned to it.
        Click("Prepair_Game_Mgr.Start_Game");
        Run(0.1f);
        Assert.True(Active(Win(), "unlock_obj"));
        Assert.True(Game_Data.Ins().Skill_Lock["Handkerchief"]);
        No_Errors();
    }

    [Fact]
    public void Failure_At_Hp_Zero_Pays_Its_Gold_And_Returns_To_Start()
    {
        string prefs = Boot.New_Prefs();
        Enter("1", prefs);
        // One kill first, so the reward is not zero, then no taps for up to 300 s while bites
        // drain the blood.
        Fight(() => GM.kills_count >= 1);
        Wait(() => GM.is_game_end, 300);
        Run(2.1f);
        Assert.True(GM.blood <= 0);
        Assert.Equal(GM.blood.ToString(), Blood);
        int gold = GM.kill_reward / 10;
        Assert.Equal(gold.ToString(), Shown("Failure_Stage/result_gold_txt"));
        Assert.Equal(300 + gold, Game_Data.Ins().Gold);

        Click("Failure_Stage.Close");
        Run(0.5f);
        Assert.NotNull(Open<Stage_Select_Mgr>());
        Game_Data saved = Boot.Saved(prefs);
        // Failure keeps its gold but unlocks nothing.
        Assert.True(saved.Gold == 300 + gold && !saved.Stage_Lock["2"].Unlock_Normal);
        No_Errors();
    }

    [Fact]
    public void Pause_Freezes_The_Battle_Resume_Goes_On_Exit_Gives_Up()
    {
        Enter("1");
        Run(3f);
        Game_UI_Root ui = Game_UI_Root.Ins();
        Click("Game_UI_Root.System_Menu");
        Assert.True(Active(ui, "pause_obj"));
        Run(0.2f);
        // Positions and timer are taken after 0.2 s paused and must be unchanged 2 s later.
        var at = Alive.Select(m => m.transform.localPosition).ToList();
        float timer = GM.game_timer;
        Run(2f);
        Assert.Equal(timer, GM.game_timer);
        Assert.Equal(at, Alive.Select(m => m.transform.localPosition).ToList());

        Click("Game_UI_Root.Resume");
        Assert.False(Active(ui, "pause_obj"));
        Run(0.5f);
        Assert.True(GM.game_timer > timer);

        // A give-up with nothing killed earns no gold: back to the stage select at once.
        Click("Game_UI_Root.System_Menu");
        Click("Game_UI_Root.Exit");
        Run(2.5f);
        Assert.NotNull(Open<Stage_Select_Mgr>());
        // Gold stays at the starting 300.
        Assert.Equal(300, Game_Data.Ins().Gold);
        No_Errors();
    }

    [Fact]
    public void Characters_And_Modes_Change_The_Battle()
    {
        // Every character unlocked, levels raised, Swatter in equip slot 1, stages 5, 10 and 15
        // and every stage-1 mode open.
        string prefs = Save(g =>
        {
            foreach (var c in g.Character_Lock.Keys.ToList()) g.Character_Lock[c] = true;
            g.Strength_Lv = g.Charm_Lv = g.Agile_Lv = 5; g.Will_Lv = 60; g.Equip_List[1] = "Swatter";
            foreach (string s in new[] { "5", "10", "15" }) g.Stage_Lock[s].Unlock_Normal = true;
            var l = g.Stage_Lock["1"];
            l.Unlock_Double_Amount = l.Unlock_Double_Hp = l.Unlock_Blind = l.Unlock_One_Blood = true;
        });
        // Click path: open character select, choose element number character, apply, open mode
        // select, toggle each named mode, apply; Pick(1, "Blood") toggles Change_Blood_Mode.
        string[] Pick(int character, params string[] modes) => new[] { "Prepair_Game_Mgr.Open_Character_Select_Pop",
            "Character_Element#" + character + ".Select_Click", "Character_Select_Mgr.Apply_Click", "Prepair_Game_Mgr.Open_Mode_Select_Pop" }
            .Concat(modes.Select(m => "Mode_Select_Mgr.Change_" + m + "_Mode")).Append("Mode_Select_Mgr.Apply_Mode_Select").ToArray();

        // Father: tap damage 10 + 3 a level; One_Blood: one life; Double_Hp: mosquitoes with twice the HP.
        Enter("1", prefs, Pick(1, "Blood", "Hp"));
        Assert.Equal("1", Blood);
        Mosquito m = Alive.Single();
        Assert.Equal(2 * m.mosquito_data.HP, m.max_hp);
        Tap(m);
        // Strength level 5: 10 + 3 x 5 = 25 a tap, against twice the HP.
        Assert.Equal(m.max_hp - 25, m.hp);
        Wait(() => GM.is_game_end);

        // Mother: gold x (1 + 5% a level); Double_Amount: twice the mosquitoes, reward x 1.35.
        Enter("1", prefs, Pick(2, "Amount"));
        // Mother starts with 12 blood.
        Assert.Equal("12", Blood);
        Win();
        Assert.Equal(26, GM.kills_count);
        // Charm level 5 gives 1.25; with kill_reward 260, 26 x 1.35 x 1.25 = 43.875, rounded up to
        // 44.
        Assert.Equal(300 + Mathf.CeilToInt(GM.kill_reward / 10 * 1.35f * 1.25f), Game_Data.Ins().Gold);
        // Stage 1's Achieve_Stage reads 1 after this Double_Amount clear; a plain clear leaves 0.
        Assert.Equal(1, Game_Data.Ins().Achieve_Stage["1"]);

        // Older sister: cooldowns x (1 + 5% a level); Blind: the lit eye narrows and follows the tap.
        Enter("1", prefs, Pick(3, "Blind"));
        Assert.Equal("8", Blood);
        Assert.True(Active(Camera_Manager.Ins(), "light_obj"));
        Click("Game_Manager.Do_Skill", "1");
        Run(0.2f);
        // Skill button 1's cover is half full 0.2 s after use, checked to one decimal place.
        Assert.Equal(0.5f, Scenes.Get<Image>(Game_UI_Root.Ins().btn_list[1], "cover").fillAmount, 1);
        Vector3 point = new Vector3(150, 300, 0), eye = GM.blind_eye.transform.position;
        Tap(point);
        Run(0.3f);
        // Within 0.3 s the eye must move toward the tapped point, and its scale must be below 220.
        Assert.True((GM.blind_eye.transform.position - point).magnitude < (eye - point).magnitude);
        Assert.True(GM.blind_eye.transform.localScale.x < 220);

        // Cat: a life back every 60 / level seconds.
        Enter("1", prefs, Pick(4));
        Assert.Equal("6", Blood);
        // Will level 60 gives 60 / 60 = a life back each second, so within 5 s of fighting the
        // blood is back at 6.
        Wait(() => GM.blood < 6);
        Fight(() => GM.blood == 6, 5);
        No_Errors();
    }

    [Fact]
    public void Ad_Gates_Offer_The_Buff_And_The_Double_Gold_When_An_Ad_Is_Ready()
    {
        // Two ads are queued: one for the start offer and one loaded after it closes.
        string prefs = Save(g => g.Stage_Lock["4"].Unlock_Normal = true);
        ByteDance.Union.SDK.Test_Give_Ad();
        ByteDance.Union.SDK.Test_Give_Ad();
        Enter("1", prefs);
        Assert.NotNull(Open<Ad_On_Start>());
        Run(2f);
        // While the offer is open no mosquito comes, even after 2 s.
        Assert.Empty(Alive);
        Click("Ad_On_Start.Damage_Up");
        Assert.Null(Open<Ad_On_Start>());
        Run(0.1f);
        Mosquito m = Alive.Single();
        Tap(m);
        // Damage_Up doubles the tap: 26 instead of 13.
        Assert.Equal(m.max_hp - 26, m.hp);

        // The next ad, loaded once the first one closed, is still there at the victory.
        Victory_Stage victory = Win();
        int gold = GM.kill_reward / 10;
        Assert.True(Active(victory, "reward_up_obj"));
        Click("Victory_Stage.Gold_Up");
        Assert.False(Active(victory, "reward_up_obj"));
        // Gold_Up doubles the victory gold.
        Assert.Equal(300 + 2 * gold, Game_Data.Ins().Gold);
        No_Errors();
    }

    [Fact]
    public void Without_An_Ad_The_Stage_Starts_At_Once_And_No_Double_Is_Offered()
    {
        // With no ad queued every load reports an error, so the offer never opens and the first
        // mosquito is already flying.
        Enter("1", Save(g => g.Stage_Lock["4"].Unlock_Normal = true));
        Assert.Null(Open<Ad_On_Start>());
        Assert.Single(Alive);
        Assert.False(Active(Win(), "reward_up_obj"));
    }

    [Fact]
    public void A_Dodging_Mosquito_Shows_Miss_But_The_Cat_Never_Misses()
    {
        foreach (bool cat in new[] { false, true })
        {
            Enter("1", cat ? Save(g => g.Fighting_Character = Define.Character.Cat) : null);
            // Set on the shared monster data after entering; at dodge rate 1 a tap misses, except
            // the cat's, which takes 10 and shows no Miss.
            Sys_Data.Ins().Monster["Normal_1"].Dodge_Rate = Sys_Data.Ins().Monster["Normal_2"].Dodge_Rate = 1;
            Mosquito m = Alive.Single();
            Tap(m);
            Assert.Equal(cat ? m.max_hp - 10 : m.max_hp, m.hp);
            Assert.Equal(cat ? null : "Miss", Shown("Float_Miss(Clone)"));
        }
    }

    [Fact]
    public void A_Death_Ability_Runs_When_The_Mosquito_Dies()
    {
        Enter("1");
        foreach (string k in new[] { "Normal_1", "Normal_2" })
        {
            // Each stage-1 kind summons one Normal_2 on death, so the killed mosquito is replaced
            // by exactly one.
            Sys_Data.Ins().Monster[k].Dead_Ability.Summon_Amount = 1;
            Sys_Data.Ins().Monster[k].Dead_Ability.Summon_Id = "Normal_2";
        }
        Mosquito m = Alive.Single();
        while (m.hp > 0) Tap(m);
        Assert.Equal("Normal_2", Alive.Single().mosquito_data.Index);
        No_Errors();
    }

    [Fact]
    public void At_Most_25_Mosquitoes_Fly_At_Once()
    {
        // Boot.Start rather than Enter, so no log is captured; the stage data is edited before
        // entering, giving 30 mosquitoes every 0.05 s, of which 25 are alive after 3 s.
        Boot.Start();
        Rule.Stage_Data stage = Sys_Data.Ins().Stage["1"];
        stage.Monster_Amount = 30;
        stage.Generate_Speed = 0.05f;
        Click("Start_UI_Root.enter_stage", "1");
        Click("Prepair_Game_Mgr.Start_Game");
        Run(3f);
        Assert.Equal(25, Alive.Count);
    }
}
