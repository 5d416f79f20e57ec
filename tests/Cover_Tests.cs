// Issue 4: booting through Init_Game and the cover screen, with and without the server stand-in.
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Boots the game to its cover screen through Boot.Cover, whose flag turns the server on or off,
/// and checks what that boot leaves behind: network time and the ranking flag, the rotating tips,
/// the entry button and the data reset. Each test runs its own boot, and the reset test also passes
/// a fresh prefs file so the save it checks belongs to it alone.
/// </summary>
public class Cover_Tests
{
    [Fact]
    public void Boot_Gets_The_Tp_Flag_And_Network_Time_From_The_Server()
    {
        Boot.Cover(true);
        Assert.True(Game_Timer.Has_Update_Time);
        Assert.True(RankingListLongLiveData.a_uniq.is_tp_got);
        // The clock set from the server must fall on today's local date.
        Assert.Equal(System.DateTime.Now.Date, Game_Timer.GameTimer.Date);
    }

    [Fact]
    public void Boot_Without_The_Server_Has_No_Network_Time()
    {
        Boot.Cover(false);
        Assert.False(Game_Timer.Has_Update_Time);
        Assert.False(RankingListLongLiveData.a_uniq.is_tp_got);
    }

    [Fact]
    public void Tips_Change_Every_Three_Seconds()
    {
        Boot.Cover(false);
        string first = Game_Host.Show();
        Assert.Contains(": Tips_", first);
        // 3.1 s rather than 3 gives a small margin past the tip interval, so the tip has surely
        // changed by then.
        Stubs.Engine.Run(3.1f);
        Assert.NotEqual(first, Game_Host.Show());
    }

    [Fact]
    public void Enter_Without_The_Server_Shows_The_Internet_Error_And_Stays()
    {
        Boot.Cover(false);
        Game_Host.Click("Cover_UI_Root.enter_game");
        Stubs.Engine.Run(1f);
        Assert.Equal("cover", SceneManager.GetActiveScene().name);
        Assert.Contains(": UI_Internet_Error", Game_Host.Show());
    }

    [Fact]
    public void Entering_Opens_The_Start_Scene_On_The_Login_Route()
    {
        Boot.Start();
        Assert.Equal(0, Game_Manager.Auto_Enter_ID);
        Assert.NotNull(Start_UI_Root.Ins());
    }

    [Fact]
    public void Clean_Data_Deletes_The_Save_And_Starts_Anew()
    {
        string prefs = Boot.New_Prefs();
        Boot.Cover(false, prefs);
        Game_Data.Ins().Gold = 999;
        Save_Load_Manager.Ins().Save_Game();
        Game_Host.Click("Cover_UI_Root.Clean_Data");
        // 300 is the gold a new game starts with, so the 999 saved above is gone.
        Assert.Equal(300, Game_Data.Ins().Gold);
        Assert.DoesNotContain("\"Save\"", File.Exists(prefs) ? File.ReadAllText(prefs) : "");
    }
}
