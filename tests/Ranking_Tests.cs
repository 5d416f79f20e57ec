// Issue 9: the ranking list and the nickname, against the server stand-in started in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class Ranking_Tests
{
    // The server stand-in with no players and no Hall-of-Fame rooms.
    static Game_Server Server()
    {
        // The server runs in this process and is shared by every test, so its players and rooms
        // are cleared under the lock on s.Players that each helper here takes.
        var s = Boot.Running_Server();
        lock (s.Players) { s.Players.Clear(); s.Rooms.Clear(); }
        return s;
    }

    // Another player's record (or an earlier one of ours), sent as the game's client sends it.
    static void Upload(string id, string nick, int score, string password = "pw")
    {
        // Builds the same form fields the game's client posts. Result blocks until the reply
        // arrives, and a non-success status throws and fails the test.
        var form = new Dictionary<string, string> { { "device_id", id }, { "password", password }, { "nickname", nick },
            { "score", score.ToString() }, { "kill", "1" }, { "time", "1" }, { "wave", "1" } };
        new HttpClient().PostAsync("http://" + Boot.Server(true) + "/user/upload", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
    }

    static Game_Server.Player Me(Game_Server s)
    {
        // Looks the player up by this device's id, so it throws if the game never registered with
        // the server.
        lock (s.Players) return s.Players[SystemInfo.deviceUniqueIdentifier];
    }

    static T Comp<T>() where T : Component => Stubs.Engine.Active_Components().OfType<T>().First();

    static void Open()
    {
        // One second of engine time after opening lets the requests to the server finish before
        // any rows are read.
        Game_Host.Click("Start_UI_Root.rankingList");
        Stubs.Engine.Run(1f);
    }

    static void Tab(string method)
    {
        Game_Host.Click("ScoreSwitchButtonsEvents." + method);
        Stubs.Engine.Run(1f);
    }

    // A drag of the list's content to y, let go with this speed, as the host's drag does.
    static void Drag(float y, float speed)
    {
        // Invariant formatting writes a dot as the decimal separator whatever the culture is,
        // because the host parses the command text.
        Game_Host.Command(FormattableString.Invariant($"drag {y} {speed}"));
    }

    // The rows' texts of one kind, top down.
    static string[] Rows(string text)
    {
        // A row value is a line under a /Content/ path whose text object has the given name. The
        // value is whatever follows the first ": ".
        return Game_Host.Show().Split('\n').Where(l => l.Contains("/Content/") && l.Contains("/" + text + ": "))
            .Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
    }

    /// <summary>
    /// Returns null when no tip line exists, which the record test below relies on.
    /// </summary>
    static string Tip() => Game_Host.Show().Split('\n').Where(l => l.Contains("float_tip_txt: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).FirstOrDefault();

    [Fact]
    public void Opening_The_List_Uploads_The_Record_Registers_And_Sends_A_Changed_Nickname()
    {
        Game_Server s = Server();
        string prefs = Boot.New_Prefs();
        Boot.Start(prefs);
        Game_Data g = Game_Data.Ins();
        g.Highest_Score = 500; g.Record_Kill = 40; g.Record_Time = 90.5f; g.Record_Wave = 5; g.Nick_Name = "Tom";
        // Opening the list uploads the stored record. The time of 90.5 arrives on the server as
        // 90, and the client then zeroes all four record values.
        Open();
        Assert.Equal("UI_Ranking_Error_Pop_Success", Tip());
        Game_Server.Player me = Me(s);
        Assert.Equal(("Tom", 500, 40, 90, 5), (me.Nickname, me.Score, me.Kill, me.Time, me.Wave));
        Assert.Equal(0, g.Highest_Score + g.Record_Kill + g.Record_Time + g.Record_Wave);

        Game_Host.Click("Start_UI_Root.setting");
        Stubs.Engine.Run(0.1f);
        // Ending the settings nickname edit sets Register_Data_Changed in the save. The next
        // opening sends the new name, and the score stays 500.
        Game_Host.Command("click InputField#2.onEndEdit Jerry");
        Assert.True(Boot.Saved(prefs).Register_Data_Changed);
        Game_Host.Click("Start_UI_Root.rankingList");
        Stubs.Engine.Run(1f);
        Assert.Equal("Jerry", Me(s).Nickname);
        Assert.Equal(500, Me(s).Score);
    }

    [Fact]
    public void Top_Near_And_Hall_Of_Fame_Show_The_Servers_Rows_With_The_Players_Own_Name()
    {
        Game_Server s = Server();
        // Ann and Bob are on the server before boot. The player's own earlier record is uploaded
        // with the game's password under an old nickname.
        Upload("ann", "Ann", 900);
        Upload("bob", "Bob", 300);
        lock (s.Players) s.Rooms.Add(new Game_Server.Room(1, new DateTime(2024, 1, 1), new List<Game_Server.Player> {
            new Game_Server.Player { Device_Id = "cid", Nickname = "Cid", Score = 777 } }));
        Boot.Start();
        Upload(SystemInfo.deviceUniqueIdentifier, "Old_Name", 500, Game_Data.Ins().Password);
        Game_Data.Ins().Nick_Name = "Me";
        Open();
        // Rows are ordered by score and show the player's current local nickname, not the Old_Name
        // held on the server.
        Assert.Equal(new[] { "Ann", "Me", "Bob" }, Rows("name_text"));
        Assert.Equal(new[] { "900", "500", "300" }, Rows("score_text"));
        // With only three players, the list near the player holds the same three rows.
        Tab("NearListButtonClick");
        Assert.Equal(new[] { "Ann", "Me", "Bob" }, Rows("name_text"));
        // Hall of Fame rows come from rooms: the room number, its player, and the room's week,
        // shown as its start date to six days later.
        Tab("HofListButtonClick");
        Assert.Equal(new[] { "Cid" }, Rows("name_text"));
        Assert.Equal(new[] { "1" }, Rows("room_text"));
        Assert.Equal(new[] { "2024-01-01 - 2024-01-07" }, Rows("time_text"));
    }

    [Fact]
    public void Pull_Refreshes_At_Most_Once_In_Ten_Seconds_And_Hall_Of_Fame_Loads_More_Rooms_At_The_Bottom()
    {
        Game_Server s = Server();
        // Six rooms, each a week after the last, with P1 to P6 scoring 1 to 6.
        for (int r = 1; r <= 6; r++)
            s.Rooms.Add(new Game_Server.Room(r, new DateTime(2024, 1, 1).AddDays(7 * r), new List<Game_Server.Player> {
                new Game_Server.Player { Device_Id = "p" + r, Nickname = "P" + r, Score = r } }));
        Boot.Start();
        Game_Data.Ins().Nick_Name = "Me";
        Open();
        Upload("ann", "Ann", 900);
        // Ann was uploaded after the top list loaded. A drag to -200 with no speed is a pull, and
        // the first pull refreshes the list. A second pull within ten seconds does not, so Bob
        // stays missing.
        Drag(-200, 0);
        Assert.Equal(new[] { "Ann", "Me" }, Rows("name_text"));
        Upload("bob", "Bob", 800);
        Drag(-200, 0);
        Assert.Equal(new[] { "Ann", "Me" }, Rows("name_text"));
        // The pretended refresh ends under another tab: the top list still refreshes later.
        Tab("NearListButtonClick");
        Tab("TopListButtonClick");
        // The tab switches do not stop the refresh limit from expiring. After 11 seconds a pull
        // refreshes the top list again.
        Stubs.Engine.Run(11f);
        Drag(-200, 0);
        Assert.Equal(new[] { "Ann", "Bob", "Me" }, Rows("name_text"));
        // The menu closed while a refresh runs: its list refreshes again once reopened.
        Drag(-200, 0);
        Game_Host.Click("Start_UI_Root.Close_Menu");
        Open();
        Upload("cid", "Cid", 700);
        Stubs.Engine.Run(11f);
        Drag(-200, 0);
        Assert.Equal(new[] { "Ann", "Bob", "Cid", "Me" }, Rows("name_text"));

        Tab("HofListButtonClick");
        // Hall of Fame first loads five rooms, newest first. A drag to 400 with speed 20 reaches
        // the bottom and loads the remaining room, room 1.
        Assert.Equal(new[] { "6", "5", "4", "3", "2" }, Rows("room_text"));
        Drag(400, 20);
        Assert.Equal("1", Rows("room_text").Last());
        Assert.Equal("P1", Rows("name_text").Last());
    }

    [Fact]
    public void Nickname_Alert_Refuses_Empty_And_Illegal_Names_And_Saves_A_Valid_One_Then_Opens_The_List()
    {
        Game_Server s = Server();
        string prefs = Boot.New_Prefs();
        Boot.Start(prefs);
        Game_Host.Click("NickNameAlerterScript.OnClick");
        // Button#2 confirms the alert and InputField#1 holds its text. An empty name gives one
        // hint, while a space and "!" give the illegal hint and leave Nick_Name empty.
        Game_Host.Command("click Button#2.onClick");
        Assert.Equal("UI_Nickname_Hint_Not_Empty", Tip());
        Game_Host.Command("click InputField#1.set_text bad name!");
        Game_Host.Command("click Button#2.onClick");
        Assert.Equal("UI_Nickname_Hint_Illegal", Tip());
        Assert.Equal("", Game_Data.Ins().Nick_Name);
        Game_Host.Command("click InputField#1.set_text Tom_2");
        // A valid name is saved to the prefs file, registered on the server under that name and
        // opens the ranking list.
        Game_Host.Command("click Button#2.onClick");
        Stubs.Engine.Run(1f);
        Assert.Equal("Tom_2", Game_Data.Ins().Nick_Name);
        Assert.Contains("Tom_2", File.ReadAllText(prefs));
        Assert.True(Comp<RankingListManagerScript>().isActiveAndEnabled);
        Assert.Equal("Tom_2", Me(s).Nickname);
    }

    [Fact]
    public void Countdown_Runs_From_The_Servers_Time()
    {
        Game_Server s = Server();
        // The server clock is shifted five hours back, so the evaluated time must come from the
        // server and not the machine, within 60 seconds. The shift is reset in finally because
        // later tests share the server.
        s.Clock_Shift = TimeSpan.FromHours(-5);
        try
        {
            Boot.Start();
            Open();
            Assert.True(Math.Abs((RankingListLongLiveData.a_uniq.curr_time_evaluate - s.Now).TotalSeconds) < 60);
            DateTime before = RankingListLongLiveData.a_uniq.curr_time_evaluate;
            // Thirty seconds of engine time advance the evaluated time by 30 seconds, to
            // whole-second precision.
            Stubs.Engine.Run(30f);
            Assert.Equal(30, (RankingListLongLiveData.a_uniq.curr_time_evaluate - before).TotalSeconds, 0);
            Assert.Contains("/countdown_text: UI_Ranking_Countdown\n", Game_Host.Show() + "\n");
        }
        finally { s.Clock_Shift = TimeSpan.Zero; }
    }

    [Fact]
    public void Without_The_Server_The_Error_Shows_And_Loaded_Lists_Stay()
    {
        Server();
        Upload("ann", "Ann", 900);
        Boot.Start();
        Open();
        Assert.Equal(new[] { "Ann" }, Rows("name_text"));
        // Pointing the client at Boot.Server(false) makes every later request fail.
        WebOperator.WebOperatorFunctions.Server_Address = Boot.Server(false);
        // The near list was never loaded, so it shows error 01 and no rows.
        Tab("NearListButtonClick");
        Assert.Equal("UI_Ranking_Error_Pop_01", Tip());
        Assert.Empty(Rows("name_text"));
        Stubs.Engine.Run(3f);
        // After three seconds, a failed pull on the top list shows the error again but keeps the
        // Ann row that was already loaded.
        Tab("TopListButtonClick");
        Drag(-200, 0);
        Assert.Equal("UI_Ranking_Error_Pop_01", Tip());
        Assert.Equal(new[] { "Ann" }, Rows("name_text"));
    }

    // Rules the jobs rest on.
    [Fact]
    public void A_Record_Not_Above_The_Stored_One_Is_Kept_Out_But_Cleared()
    {
        Game_Server s = Server();
        Boot.Start();
        Game_Data.Ins().Highest_Score = 500;
        // The first opening uploads 500. After the menu closes and 3.5 seconds pass, 400 is not
        // above 500, so no upload tip appears and the server keeps 500. The local value is still
        // cleared to 0.
        Open();
        Game_Host.Click("Start_UI_Root.Close_Menu");
        Stubs.Engine.Run(3.5f);
        Game_Data.Ins().Highest_Score = 400;
        Open();
        Assert.Null(Tip());
        Assert.Equal(500, Me(s).Score);
        Assert.Equal(0, Game_Data.Ins().Highest_Score);
    }

    [Fact]
    public void Near_List_Of_A_Player_Not_On_This_Weeks_List_Shows_Error_06()
    {
        Game_Server s = Server();
        Boot.Start();
        Open();
        // Moving the server clock seven days ahead leaves the player off this week's list, which
        // gives error 06 and no rows.
        s.Clock_Shift = TimeSpan.FromDays(7);
        try
        {
            Tab("NearListButtonClick");
            Assert.Equal("UI_Ranking_Error_Pop_06", Tip());
            Assert.Empty(Rows("name_text"));
        }
        finally { s.Clock_Shift = TimeSpan.Zero; }
    }

    [Fact]
    public void Setting_Nickname_Refuses_Empty_And_Illegal_Names()
    {
        Server();
        Boot.Start();
        Game_Data.Ins().Nick_Name = "Tom";
        Game_Host.Click("Start_UI_Root.setting");
        Stubs.Engine.Run(0.1f);
        // An empty name in settings shows the suggestion hint and puts the old name back in the
        // field. The 19-character name gets the illegal hint and keeps Tom.
        Game_Host.Click("InputField#2.onEndEdit", "");
        Assert.Equal("UI_Nickname_Hint_Sugg_Not_Empty", Tip());
        Assert.Equal("Tom", Comp<NickNameInSetting>().input_field.text);
        Game_Host.Command("click InputField#2.onEndEdit nineteen_characters");
        Assert.Equal("UI_Nickname_Hint_Illegal", Tip());
        Assert.Equal("Tom", Game_Data.Ins().Nick_Name);
    }

    [Fact]
    public void Countdown_Without_The_Servers_Time_Shows_The_Error()
    {
        Server();
        Boot.Start();
        // With no server the countdown cannot get its time, so it shows its error text along with
        // tip 01.
        WebOperator.WebOperatorFunctions.Server_Address = Boot.Server(false);
        Open();
        Assert.Equal("UI_Ranking_Error_Pop_01", Tip());
        Assert.Contains("/countdown_text: UI_Ranking_Countdown_Error", Game_Host.Show());
    }
}
