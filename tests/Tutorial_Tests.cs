// Issue 13: the battle tutorial from the start (cover, enter, stage select, Tutorial), its panels and
// buttons, and its end.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using E = Stubs.Engine;
using Step = Define.Tutorial_Step;

public class Tutorial_Tests
{
    static Game_Manager Gm => Game_Manager.Ins();
    /// <summary>
    /// Fetches the tutorial manager's panel list by the member name tutorial_list through
    /// Scenes.Get, so every index below is a position in that list.
    /// </summary>
    static List<GameObject> Panels => Scenes.Get<List<GameObject>>(Game_UI_Root.Ins().tutorial_mgr, "tutorial_list");
    /// <summary>
    /// A panel counts as shown only when it is active in the hierarchy, so a panel under an
    /// inactive parent reads as hidden.
    /// </summary>
    static bool Panel(int i) => Panels[i].activeInHierarchy;

    // Boot, enter, the stage select, and its first element: the tutorial.
    static void Enter(string prefs = null)
    {
        Boot.Start(prefs);
        Game_Host.Click("Start_UI_Root.stage_select");
        Game_Host.Click("Stage_Element.Click");
        // One second of engine time lets the scene switch finish before the active scene is
        // checked.
        E.Run(1f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.True(Game_Manager.Is_Tutorial);
    }

    [Fact]
    public void The_Tutorial_Runs_Its_Panels_Items_And_Boss_From_First_Step_To_Last()
    {
        Enter();
        var seen = new Dictionary<Step, HashSet<int>>();
        string[] items = null;
        bool boss = false, revived = false;
        float rest = 0;
        int blood = Gm.blood;
        // Runs at most 60 * 300 = 18000 frames and stops early once the scene is no longer game,
        // which is how the tutorial's end is detected.
        for (int f = 0; f < 60 * 300 && SceneManager.GetActiveScene().name == "game"; f++)
        {
            Step s = Tutorial_Mgr.tutorial_step;
            if (!seen.ContainsKey(s)) seen[s] = new HashSet<int>();
            // Unions, per step, every panel index 0 to 13 shown on any frame of that step, so a
            // panel shown for a single frame still counts.
            seen[s].UnionWith(Enumerable.Range(0, 14).Where(Panel));
            // Any frame where blood rises above the previous frame's value marks a revival.
            revived |= Gm.blood > blood;
            blood = Gm.blood;
            boss |= Gm.mosquito_list.Any(m => m != null && m.is_boss && m.hp > 0);
            // Overwritten on each Victory frame, so items ends as the skill list without its first
            // entry, as it stood on the last Victory frame.
            if (s == Step.Victory) items = Gm.skill_list.Skip(1).Select(k => k.skill_data.Index).ToArray();
            // Accumulates seconds spent in Free_Kill_1; taps resume only after 20 of them, so the
            // player must survive that stretch untouched.
            if (s == Step.Free_Kill_1) rest += Time.deltaTime;
            // Acts only every 20th frame, leaving the UI frames to react between inputs.
            if (f % 20 == 0)
            {
                // Panels 1, 4, 9, 10 and 11 advance through Go_Next, while panels 6, 7 and 8 are
                // answered by buttons 1, 2 and 3 of btn_list.
                if (new[] { 1, 4, 9, 10, 11 }.Any(Panel)) Game_Host.Click("Tutorial_Mgr.Go_Next");
                else if (Panel(6) || Panel(7) || Panel(8)) Game_UI_Root.Ins().btn_list[Panel(6) ? 1 : Panel(7) ? 2 : 3].Click();
                // Taps where it asks for kills; at the boss, 20 s without taps first: the player cannot die.
                else if (Panel(3) || s == Step.Normal_Hit || s == Step.Monster_Group || s == Step.Free_Kill || rest > 20) Boot.Tap_Nearest();
            }
            E.Run_Frame();
        }
        // Every step from 0 through Victory must have been seen, and no other step.
        Assert.Equal(Enumerable.Range(0, (int)Step.Victory + 1).Select(i => (Step)i), seen.Keys);
        var panels = new Dictionary<Step, int[]> {
            [Step.Mosquito_Create] = new[] { 0 }, [Step.Mosquito_Bite] = new[] { 1 }, [Step.Lose_Blood] = new[] { 2 },
            [Step.Tap_Kill] = new[] { 3 }, [Step.Show_Item] = new[] { 4 }, [Step.Get_Item] = new[] { 5 },
            [Step.Force_Use] = new[] { 6 }, [Step.Item_Buff] = new[] { 12 }, [Step.Item_CD] = new[] { 9, 12 },
            [Step.Get_Item_1] = new[] { 5 }, [Step.Force_Use_1] = new[] { 7 }, [Step.Protect_Item] = new[] { 10 },
            [Step.Get_Item_2] = new[] { 5 }, [Step.Force_Use_2] = new[] { 8 }, [Step.Item_Package] = new[] { 5 },
            [Step.Boss_Show] = new[] { 13 }, [Step.Victory] = new[] { 11 } };
        // A step missing from the map must show no panel at all; the others must show exactly the
        // listed panels, compared in ascending order.
        foreach (var kv in seen)
            Assert.Equal(panels.TryGetValue(kv.Key, out int[] p) ? p : new int[0], kv.Value.OrderBy(i => i));
        Assert.Equal(new[] { "Scent_Bag", "Handkerchief", "Vacuum_Cleaner", "Firework" }, items);
        Assert.True(boss);
        Assert.True(revived);
        // Passing here requires that the loop ended by the scene switch rather than by the frame
        // cap.
        Assert.Equal("start", SceneManager.GetActiveScene().name);
    }

    // From the tutorial's last panel (the victory) its button ends it.
    static void Finish()
    {
        // Sets the step to Victory and runs it directly, reaching the last panel without playing
        // the earlier steps.
        Tutorial_Mgr.tutorial_step = Step.Victory;
        Game_UI_Root.Ins().tutorial_mgr.Do_Step();
        Assert.True(Panel(11));
        Game_Host.Click("Tutorial_Mgr.Go_Next");
        E.Run(1f);
        Assert.Equal("start", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Its_End_Unlocks_And_Saves_Stage_1_And_Starts_The_Factory_Guide()
    {
        // A fresh prefs store lets Boot.Saved check what the end of the tutorial saved, not only
        // the in-memory data.
        string prefs = Boot.New_Prefs();
        Enter(prefs);
        Assert.False(Game_Data.Ins().Stage_Lock["1"].Unlock_Normal);
        Finish();
        Assert.True(Game_Data.Ins().Stage_Lock["1"].Unlock_Normal);
        Assert.True(Boot.Saved(prefs).Stage_Lock["1"].Unlock_Normal);
        Assert.Equal(2, Game_Manager.Auto_Enter_ID);
        Assert.Equal(Step.Factory_Enter, Tutorial_Mgr.tutorial_step);
        Assert.Contains("speech_txt: UI_Tutorial_Factory_1", Game_Host.Show());
        Assert.Equal(800, Game_Data.Ins().Gold);
        // Clicking the factory entry moves the guide on from Factory_Enter to Factory_New_Line_1.
        Game_Host.Click("Start_UI_Root.factory");
        Assert.Equal(Step.Factory_New_Line_1, Tutorial_Mgr.tutorial_step);
    }

    [Fact]
    public void With_The_Factory_Built_The_End_Starts_Without_The_Guide()
    {
        string prefs = Boot.New_Prefs();
        // Factory_Lv 1 is saved into the same prefs before Enter boots from them, so the
        // tutorial's end sees the factory as built.
        Boot.Cover(false, prefs);
        Game_Data.Ins().Factory_Lv = 1;
        Save_Load_Manager.Ins().Save_Game();
        Enter(prefs);
        Finish();
        Assert.True(Game_Data.Ins().Stage_Lock["1"].Unlock_Normal);
        // With the factory built, no auto-enter target is set and the start scene's tutorial
        // manager stays inactive.
        Assert.Equal(0, Game_Manager.Auto_Enter_ID);
        Assert.False(Start_UI_Root.Ins().tutorial_mgr.gameObject.activeInHierarchy);
        Assert.DoesNotContain("UI_Tutorial_Factory", Game_Host.Show());
    }
}
