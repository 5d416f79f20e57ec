// Issue 12: endless mode from the start (a save with stage 30 cleared, endless, character select, Apply):
// waves, reinforcements, death and revive, the record.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using E = Stubs.Engine;

/// <summary>
/// Drives endless mode through the same clicks a player makes. Enter boots from a prepared save
/// into the game scene, and Run_Until steps frames while tapping and taking any reinforcement that
/// shows. The tests then read Game_Manager and the UI dump to check waves, offers and slots,
/// revives, the result gold and the record. Offered, Slots and Active are properties read afresh on
/// each use, so they reflect the current frame. All helpers work on Game_Manager's singleton, so
/// each test calls Enter before anything else.
/// </summary>
public class Endless_Tests
{
    static Game_Manager Gm => Game_Manager.Ins();
    /// <summary>
    /// Reads Reinforce_Mgr's current offer list through Scenes.Get; refresh and double clicks are
    /// checked by comparing it before and after.
    /// </summary>
    static List<Rule.Skill_Data> Offered => Scenes.Get<List<Rule.Skill_Data>>(Reinforce_Mgr.Ins(), "reinforce_item");
    /// <summary>
    /// Drops skill_list[0] and writes each other slot as "Index:equip_count", an empty slot as "".
    /// One slot filled once reads {"X:20", "", "", ""}.
    /// </summary>
    static string[] Slots => Gm.skill_list.Skip(1).Select(s => s == null ? "" : s.skill_data.Index + ":" + s.equip_count).ToArray();
    /// <summary>
    /// Matches on GameObject name among active components, so one name check stands for a whole
    /// panel or button being shown.
    /// </summary>
    static bool Active(string name) => E.Active_Components().Any(c => c.gameObject.name == name);

    // A save with stage 30 cleared, then the start scene, endless, character select, Apply.
    static string Enter(Action<Game_Data> save = null, string pick = null)
    {
        string prefs = Boot.New_Prefs();
        Boot.Cover(false, prefs);
        Game_Data.Ins().Endless_Unlock = true;
        Game_Data.Ins().Stage_Lock["31"].Unlock_Normal = true;
        save?.Invoke(Game_Data.Ins());
        // The save must be written before Boot.Start, because the start scene boots from the prefs
        // file and later changes would not reach the run.
        Save_Load_Manager.Ins().Save_Game();
        Boot.Start(prefs);
        Game_Host.Click("Start_UI_Root.endless");
        if (pick != null) Game_Host.Click(pick);
        Game_Host.Click("Character_Select_Mgr.Apply_Click");
        // One second lets the game scene load; the assert fails at once if Apply did not start the
        // run.
        E.Run(1f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        // The prefs path is returned so a test can read the written save back with Boot.Saved.
        return prefs;
    }

    // Picks the n-th offered item and applies it.
    static void Take(int n)
    {
        // Element names count from 1, so n = 0 clicks Reinforce_Element#1.
        Game_Host.Click("Reinforce_Element#" + (n + 1) + ".Click");
        Game_Host.Click("Reinforce_Mgr.Apply");
    }

    // Runs frames until done, tapping or not, taking the first item whenever a wave's reinforcement shows.
    static void Run_Until(Func<bool> done, float seconds, bool tap)
    {
        // Frames are counted at 60 a second, so seconds = 120 allows 7200 frames; the loop stops
        // early once done holds.
        for (int f = 0; f < seconds * 60 && !done(); f++)
        {
            // Taking any offer keeps a wave moving, since living mosquitoes do not change while an
            // offer is open (see the 2-second check in the reinforcement test).
            if (Active("reinforce_mgr")) Take(0);
            // With tap set, taps fall on every tenth frame, six a second.
            if (tap && f % 10 == 0) Boot.Tap_Nearest();
            E.Run_Frame();
        }
        // Checked again after the loop so running out of frames fails the test instead of passing
        // silently.
        Assert.True(done());
    }

    static void Clear_Wave()
    {
        int wave = Gm.endless_stage_count;
        // Waits up to 120 s of tapping for the wave counter to pass the value read before, that
        // is, one wave cleared.
        Run_Until(() => Gm.endless_stage_count > wave, 120, true);
    }

    // Some kills, then no more taps until the player dies and the revive shows.
    static void Die()
    {
        // The first phase taps until some kill reward exists, so score and result gold are above
        // zero; the second stops tapping and leaves the player to die.
        Run_Until(() => Gm.kill_reward > 0, 30, true);
        Run_Until(() => Active("Endless_Revive"), 120, false);
    }

    [Fact]
    public void Waves_Come_From_The_Endless_Stages_Harder_Each_Wave_And_The_Count_Shows()
    {
        Enter();
        Assert.Contains(Game_Manager.Stage_Index, Define.Endless_Stage[0]);
        Assert.Contains("kill_count: UI_Endless_Wave\n1\n", Game_Host.Show());
        Take(0);
        Clear_Wave();
        Assert.Contains(Game_Manager.Stage_Index, Define.Endless_Stage[0]);
        // One cleared wave raises the HP factor by 5%, so wave 2 expects 1.05.
        Assert.Equal(1.05f, Gm.Hp_factor, 3);
        // The spawn count scales by the same factor and rounds up: a stage with 20 mosquitoes
        // gives ceil(21.0) = 21, one with 10 gives ceil(10.5) = 11.
        Assert.Equal(Mathf.CeilToInt(Sys_Data.Ins().Stage[Game_Manager.Stage_Index].Monster_Amount * 1.05f), Scenes.Get<int>(Gm, "create_count"));
        Take(0);
        E.Run(1f);
        Mosquito m = Gm.mosquito_list.First(x => x != null);
        // Each spawned mosquito's max HP is its base HP times the same factor.
        Assert.Equal(m.mosquito_data.HP * 1.05f, m.max_hp, 2);
        Assert.Contains("kill_count: UI_Endless_Wave\n2\n", Game_Host.Show());
        Clear_Wave();
        Assert.Contains(Game_Manager.Stage_Index, Define.Endless_Stage[2]);
        Assert.Contains("kill_count: UI_Endless_Wave\n3\n", Game_Host.Show());
    }

    [Fact]
    public void Reinforcement_Offers_Four_Usable_Items_Refreshes_For_Gold_And_Fills_A_Slot()
    {
        // Unlocking the Cat and picking the fourth character element makes the Cat the fighter;
        // the 1000 gold pays for the two gold refreshes below.
        Enter(g => { g.Character_Lock[Define.Character.Cat] = true; g.Gold = 1000; }, "Character_Element#4.Select_Click");
        Assert.Equal(Define.Character.Cat, Game_Data.Ins().Fighting_Character);
        Assert.Equal(6, Gm.blood_limit);
        Assert.Equal(4, Offered.Distinct().Count());
        // Every offer must be an item the picked character can use.
        Assert.All(Offered, s => Assert.True(s.Is_Item && Utils.Can_Charater_Use_Item(Define.Character.Cat, s.Index)));
        Assert.Equal(4, Game_Host.Show().Split('\n').Count(l => l.EndsWith("amount_txt: +20")));
        int alive = Gm.total_alive;
        E.Run(2f);
        // While the offer is open, the count of living mosquitoes stays the same for 2 s.
        Assert.Equal(alive, Gm.total_alive);

        var before = Offered.ToList();
        Game_Host.Click("Reinforce_Mgr.Refresh_Click");
        // Without an ad granted first, Refresh only shows the no-ad tip, and Double_Count leaves
        // both the offer and the +20 amounts as they were.
        Assert.Contains("float_tip_txt: UI_Warming_Not_Ad", Game_Host.Show());
        Game_Host.Click("Reinforce_Mgr.Double_Count");
        Assert.Equal(before, Offered);
        Assert.Equal(4, Game_Host.Show().Split('\n').Count(l => l.EndsWith("amount_txt: +20")));

        Game_Host.Click("Reinforce_Mgr.Gold_Refresh_Click");
        // Gold refreshes cost 300, then 600: 1000 − 300 = 700 with the label now at 600, then 700
        // − 600 = 100 with the label at 900.
        Assert.Equal(700, Game_Data.Ins().Gold);
        Assert.Contains("gold_txt: 600", Game_Host.Show());
        Game_Host.Click("Reinforce_Mgr.Gold_Refresh_Click");
        Assert.Equal(100, Game_Data.Ins().Gold);
        Assert.Contains("gold_txt: 900", Game_Host.Show());
        // After two gold refreshes the gold button hides and the ad refresh button shows instead.
        Assert.False(Active("gold_refresh_obj"));
        Assert.True(Active("refresh_obj"));

        string item = Offered[2].Index;
        Take(2);
        Assert.Equal(new[] { item + ":20", "", "", "" }, Slots);
        Assert.False(Active("reinforce_mgr"));
        // Closing the offer lets spawns resume within 5 s.
        Run_Until(() => Gm.total_alive > alive, 5, false);
    }

    [Fact]
    public void Apply_Adds_To_The_Same_Item_And_Asks_Which_To_Drop_When_The_Slots_Are_Full()
    {
        Enter();
        // Dry_Ice is kept out of the first pick because slot 2 is reserved for it below.
        string first = Offered.First(s => s.Index != "Dry_Ice").Index;
        Take(Offered.FindIndex(s => s.Index == first));
        // The next reinforcements (as between waves), refreshed by ads until they offer what is wanted.
        void Next(Func<Rule.Skill_Data, bool> want)
        {
            // Endless_Reinforce opens an offer directly, as between waves, without a wave being
            // cleared.
            Game_UI_Root.Ins().Endless_Reinforce();
            for (int i = 0; i < 100 && !Offered.Any(want); i++)
            {
                ByteDance.Union.SDK.Test_Give_Ad();
                Game_Host.Click("Reinforce_Mgr.Refresh_Click");
            }
            Game_Host.Click("Reinforce_Element#" + (Offered.FindIndex(s => want(s)) + 1) + ".Click");
            Game_Host.Click("Reinforce_Mgr.Apply");
        }
        Next(s => s.Index == first);
        // Taking an item already in a slot adds to that slot, 20 + 20 = 40, and uses no new slot.
        Assert.Equal(new[] { first + ":40", "", "", "" }, Slots);
        // Slot 2: dry ice, never used before it is dropped.
        for (int n = 2; n <= 4; n++) Next(s => n == 2 ? s.Index == "Dry_Ice" : !Slots.Any(x => x.StartsWith(s.Index + ":")));
        Assert.All(Slots.Skip(1), s => Assert.EndsWith(":20", s));
        string[] full = Slots;

        // The double (an ad) makes it 40; a fifth item asks which to drop.
        Game_UI_Root.Ins().Endless_Reinforce();
        ByteDance.Union.SDK.Test_Give_Ad();
        Game_Host.Click("Reinforce_Mgr.Double_Count");
        // After an ad, Double_Count turns every offered amount to +40.
        Assert.Equal(4, Game_Host.Show().Split('\n').Count(l => l.EndsWith("amount_txt: +40")));
        // Refreshes, each after an ad, until at least one offered item is not among the full
        // slots.
        while (Offered.All(s => full.Any(x => x.StartsWith(s.Index + ":")))) { ByteDance.Union.SDK.Test_Give_Ad(); Game_Host.Click("Reinforce_Mgr.Refresh_Click"); }
        Rule.Skill_Data fifth = Offered.First(s => !full.Any(x => x.StartsWith(s.Index + ":")));
        Game_Host.Click("Reinforce_Element#" + (Offered.IndexOf(fifth) + 1) + ".Click");
        Game_Host.Click("Reinforce_Mgr.Apply");
        // With four slots full, a fifth item opens the drop choice, and the slots stay unchanged
        // until one is picked.
        Assert.True(Active("drop_pop"));
        Assert.Equal(full, Slots);
        float speed = Gm.Speed_Factor;
        Game_Host.Click("Reinforce_Element#6.Click");   // the drop pop's second element: slot 2
        // The fifth item takes the dropped slot with its doubled 40 uses; the other slots keep
        // their contents.
        Assert.Equal(new[] { full[0], fifth.Index + ":40", full[2], full[3] }, Slots);
        // Dry_Ice was never used, so dropping it leaves Speed_Factor as it was.
        Assert.Equal(speed, Gm.Speed_Factor);
        Assert.False(Active("reinforce_mgr"));
    }

    [Fact]
    public void Death_Offers_One_Free_Revive_Then_The_Result_Shows_Once_After_15_Seconds_With_Its_Gold()
    {
        Enter();
        Take(0);
        Die();
        // The revive panel shows the kill reward as the score.
        Assert.Contains("Endless_Revive/score_txt: " + Gm.kill_reward, Game_Host.Show());
        Assert.True(Active("revive_obj") && Active("ad_revive_obj"));
        // Ad revive without a granted ad only shows the tip and keeps the panel up.
        Game_Host.Click("Endless_Revive.Ad_Revive");
        Assert.Contains("float_tip_txt: UI_Warming_Not_Ad", Game_Host.Show());
        Assert.True(Active("Endless_Revive"));

        Game_Host.Click("Endless_Revive.Free_Revive");
        // A revive sets blood to 16 and leaves no mosquito alive.
        Assert.Equal(16, Gm.blood);
        Assert.DoesNotContain(Gm.mosquito_list, m => m != null && m.hp > 0);
        Assert.False(Active("Endless_Revive"));
        Game_Host.Click("Game_UI_Root.System_Menu");
        // The pause menu stops the run by clearing is_game_start; Resume restarts it, and spawns
        // return within 5 s.
        Assert.True(Active("pause_obj") && !Scenes.Get<bool>(Gm, "is_game_start"));
        Game_Host.Click("Game_UI_Root.Resume");
        Run_Until(() => Gm.total_alive > 0, 5, false);

        Die();
        // The free revive is offered once per run; the second death offers only the ad revive.
        Assert.False(Active("revive_obj"));
        Assert.True(Active("ad_revive_obj"));
        int gold = Game_Data.Ins().Gold, reward = Gm.kill_reward;
        // The panel is still up at 14 s and gone by 15.5 s, so it closes on its own after about 15
        // s.
        E.Run(14f);
        Assert.True(Active("Endless_Revive"));
        E.Run(1.5f);
        Assert.False(Active("Endless_Revive"));
        // Result gold is kill_reward / 10 in integer division: a reward of 57 gives 5.
        Assert.Contains("Failure_Stage/result_gold_txt: " + reward / 10, Game_Host.Show());
        Assert.Equal(gold + reward / 10, Game_Data.Ins().Gold);
        E.Run(16f);
        // Another 16 s adds nothing, so the gold is paid once.
        Assert.Equal(gold + reward / 10, Game_Data.Ins().Gold);
    }

    // GAPS.md's reported slip: with both revives used, the revive skips at once.
    [Fact]
    public void With_Both_Revives_Used_The_Result_Shows_Once()
    {
        Enter();
        Take(0);
        Die();
        Game_Host.Click("Endless_Revive.Free_Revive");
        Die();
        ByteDance.Union.SDK.Test_Give_Ad();
        Game_Host.Click("Endless_Revive.Ad_Revive");
        Assert.Equal(16, Gm.blood);
        // ad_revive marks the ad revive as spent.
        Assert.True(Gm.ad_revive);
        int gold = Game_Data.Ins().Gold, reward = Gm.kill_reward;
        // With both revives spent, the next death goes straight to Failure_Stage without the
        // revive panel, and gold is still paid once.
        Run_Until(() => Active("Failure_Stage"), 120, false);
        Assert.False(Active("Endless_Revive"));
        E.Run(16f);
        Assert.True(Active("Failure_Stage"));
        Assert.Equal(gold + reward / 10, Game_Data.Ins().Gold);
    }

    [Fact]
    public void A_New_High_Score_Becomes_The_Record_Is_Saved_And_The_Ranking_List_Uploads_It()
    {
        // A record of 1 is beaten by any kill reward, which Die makes non-zero.
        string prefs = Enter(g => g.Highest_Score = 1);
        Take(0);
        Die();
        Game_Host.Click("Endless_Revive.Skip");
        Assert.True(Active("record_obj"));
        Game_Data g = Game_Data.Ins();
        // The record takes this run's reward, kills, time and wave, which is 1 because no wave was
        // cleared.
        Assert.Equal(Gm.kill_reward, g.Highest_Score);
        Assert.Equal(Gm.kills_count, g.Record_Kill);
        Assert.Equal(Gm.game_timer, g.Record_Time);
        Assert.Equal(1, g.Record_Wave);
        int score = g.Highest_Score;
        // Boot.Saved reads the prefs file, so the new record is already on disk.
        Assert.Equal(score, Boot.Saved(prefs).Highest_Score);

        Game_Host.Click("Failure_Stage.Close");
        E.Run(2f);
        Assert.Equal("start", SceneManager.GetActiveScene().name);
        // Closing the result returns to the start scene with Auto_Enter_ID 3 and the ranking list
        // open, and the list uploads the score to the server under the device's id.
        Assert.Equal(3, Game_Manager.Auto_Enter_ID);
        Assert.True(Active("RankingListManagerScript"));
        Assert.Contains("float_tip_txt: UI_Ranking_Error_Pop_Success", Game_Host.Show());
        Assert.Equal(score, Boot.Running_Server().Players[SystemInfo.deviceUniqueIdentifier].Score);

        Game_Host.Click("Start_UI_Root.Close_Menu");
        Game_Host.Click("Start_UI_Root.character_select");
        Game_Host.Click("Character_Select_Mgr.Apply_Click");
        E.Run(1f);
        // Afterwards, character select from the start menu stays in the start scene, and
        // Is_Endless is false.
        Assert.Equal("start", SceneManager.GetActiveScene().name);
        Assert.False(Game_Manager.Is_Endless);
    }

    [Fact]
    public void A_Score_Not_Above_The_Record_Leaves_It()
    {
        Enter(g => { g.Highest_Score = 1000000; g.Record_Wave = 7; });
        Take(0);
        Die();
        Game_Host.Click("Endless_Revive.Skip");
        // A score not above the record shows no record panel and leaves the saved score and wave
        // as they were.
        Assert.False(Active("record_obj"));
        Assert.Equal(1000000, Game_Data.Ins().Highest_Score);
        Assert.Equal(7, Game_Data.Ins().Record_Wave);
    }
}
