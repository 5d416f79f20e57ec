// Issue 3: the game data and the save, as Init_Game loads them when the game boots.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the save across boots. A first cover boot on a fresh prefs file creates default data and
/// writes both the game and the options into the file. A later boot on the same file restores every
/// field that was changed.
/// </summary>
public class Game_Data_Tests
{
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
        // The prefs file holds the game under the "Save" key and the settings under "Option".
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
        // Settings and game are saved by separate calls, and both are needed for the checks below.
        Save_Load_Manager.Ins().Save_Configure();
        Save_Load_Manager.Ins().Save_Game();
        // The engine is quit, so the second boot reads the saved file.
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
}
