// Issue 3: the game data and the save, as Init_Game loads them when the game boots; the rules of Utils.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Game_Data_Tests
{
    [Fact]
    public void Boot_Loads_Every_Stage_Monster_And_Skill()
    {
        Boot.Cover(false);
        Sys_Data data = Sys_Data.Ins();
        Assert.Equal(46, data.Stage.Count);
        Assert.Contains("Tutorial", data.Stage.Keys);
        foreach (var stage in data.Stage.Values)
        {
            Assert.All(stage.Monster_List.Keys.Concat(stage.Follower_List.Keys), m => Assert.Contains(m, data.Monster.Keys));
            if (stage.Boss != "" && stage.Boss != "NoUse") Assert.Contains(stage.Boss, data.Monster.Keys);
        }
        Assert.Equal("Final_Boss_1", data.Stage["45"].Boss);
        Assert.All(data.Skill.Values, s => Assert.Equal(10, s.Level_Power.Count));
        Assert.All(data.Skill.Values, s => Assert.NotNull(System.Type.GetType(s.Class_Name + ", Assembly-CSharp")));
    }

    [Fact]
    public void First_Start_Makes_And_Saves_A_New_Game()
    {
        string prefs = Boot.New_Prefs();
        Boot.Cover(false, prefs);
        Game_Data g = Game_Data.Ins();
        Assert.Equal(300, g.Gold);
        Assert.Equal(1, g.Skill_Storage["Hand"]);
        Assert.Equal(30, g.Skill_Storage["Swatter"]);
        Assert.Equal(6, g.Factory_Lines.Count);
        Assert.Equal(Define.STORE_TYPE_COUNT, g.Store_List.Count);
        Assert.NotEqual("", g.Password);
        Assert.Equal(0.5f, Configure_Data.Ins().Bgm_Volume);
        string file = File.ReadAllText(prefs);
        Assert.Contains("\"Save\"", file);
        Assert.Contains("\"Option\"", file);
    }

    [Fact]
    public void Later_Start_Gives_Back_What_Was_Saved()
    {
        string prefs = Boot.New_Prefs();
        Boot.Cover(false, prefs);
        Game_Data g = Game_Data.Ins();
        g.Gold = 12345;
        g.Skill_Storage["Firework"] = 7;
        g.Stage_Lock["3"].Unlock_Normal = true;
        g.Character_Lock[Define.Character.Cat] = true;
        g.Fighting_Character = Define.Character.Cat;
        g.Strength_Lv = 4;
        g.Stage_Pos = new Vector2(3, -40);
        string password = g.Password;
        Configure_Data.Ins().Bgm_Volume = 0.2f;
        Save_Load_Manager.Ins().Save_Configure();
        Save_Load_Manager.Ins().Save_Game();
        Stubs.Engine.Quit();

        Boot.Cover(false, prefs);
        g = Game_Data.Ins();
        Assert.Equal(12345, g.Gold);
        Assert.Equal(7, g.Skill_Storage["Firework"]);
        Assert.True(g.Stage_Lock["3"].Unlock_Normal);
        Assert.True(g.Character_Lock[Define.Character.Cat]);
        Assert.Equal(Define.Character.Cat, g.Fighting_Character);
        Assert.Equal(4, g.Strength_Lv);
        Assert.Equal(new Vector2(3, -40), g.Stage_Pos);
        Assert.Equal(password, g.Password);
        Assert.Equal(0.2f, Configure_Data.Ins().Bgm_Volume);
    }

    [Fact]
    public void Store_Draws_Distinct_Items_Of_The_Shop_Weights()
    {
        Boot.Cover(false);
        for (int i = 0; i < 20; i++)
        {
            List<Store_Item> store = Utils.Refresh_Store();
            Assert.Equal(Define.STORE_TYPE_COUNT, store.Select(s => s.Item_Index).Distinct().Count());
            Assert.All(store, s => Assert.True(Sys_Data.Ins().Shop_Weight[s.Item_Index] > 0));
        }
    }

    [Fact]
    public void Chest_Draws_Only_Weighted_Items()
    {
        Boot.Cover(false);
        var weights = new Dictionary<string, float> { { "Firework", 1 }, { "Dry_Ice", 0 } };
        List<Store_Item> chest = Utils.Get_Chest(weights);
        Assert.Equal(Define.CHEST_TYPE_COUNT, chest.Count);
        Assert.All(chest, c => Assert.Equal("Firework", c.Item_Index));
    }

    [Fact]
    public void Item_Use_And_Upgrade_Cost_Follow_The_Data()
    {
        Boot.Cover(false);
        Assert.False(Utils.Can_Charater_Use_Item(Define.Character.Cat, "Closestool"));
        Assert.True(Utils.Can_Charater_Use_Item(Define.Character.Father, "Closestool"));
        Assert.True(Utils.Can_Charater_Use_Item(Define.Character.Cat, "Swatter"));
        Game_Data.Ins().Charm_Lv = 1;
        int cost = Utils.Get_Character_Upgrade_Cost(Define.Character.Mother);
        Game_Data.Ins().Charm_Lv = 2;
        Assert.True(Utils.Get_Character_Upgrade_Cost(Define.Character.Mother) > cost);
    }
}
