// Boots the game as the host does, on a fresh PlayerPrefs file, with or without the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Boot
{
    static Game_Server server;
    static int port;

    // The server stand-in, started once in this process; without it the setting points at a closed port.
    public static string Server(bool up)
    {
        // A port found free and then released: nothing listens there, so every call fails to
        // connect.
        if (!up) return "127.0.0.1:" + Free_Port();
        // Started at most once and reused by every later boot in the process.
        if (server == null) { port = Free_Port(); server = Game_Server.Start(port); }
        return "127.0.0.1:" + port;
    }

    // The server stand-in that Server(true) starts.
    public static Game_Server Running_Server()
    {
        Server(true);
        return server;
    }

    static int Free_Port()
    {
        // Port 0 lets the system pick a free port.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    // One key of the prefs file; the game as it holds it.
    public static string Prefs(string prefs, string key) => JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(prefs))[key];
    /// <summary>
    /// The "Save" key holds a Game_Data as JSON.
    /// </summary>
    public static Game_Data Saved(string prefs) => JsonConvert.DeserializeObject<Game_Data>(Prefs(prefs, "Save"));

    public static string New_Prefs()
    {
        // A unique path; the file is not created here.
        return Path.Combine(Path.GetTempPath(), "mosquito-test-" + Guid.NewGuid().ToString("N") + ".json");
    }

    // Each run of the game is a new process: the game's statics go back to what they held before the first boot.
    static Dictionary<FieldInfo, object> first_statics;
    static void Fresh_Statics()
    {
        // The snapshot is taken at the first call, before the first boot.
        if (first_statics == null)
        {
            first_statics = new Dictionary<FieldInfo, object>();
            // Open generic types are skipped, as their statics can't be read; const and readonly
            // fields are left as they are. A restored field gets its first reference back, so an
            // object changed in place stays changed.
            foreach (Type t in typeof(Game_Data).Assembly.GetTypes())
                if (!t.ContainsGenericParameters)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) first_statics[f] = f.GetValue(null);
        }
        foreach (var kv in first_statics) kv.Key.SetValue(null, kv.Value);
    }

    // Boot into the cover and run the first frames.
    public static void Cover(bool server_up = true, string prefs = null)
    {
        // Engine reset first, then statics, then the boot that runs game code.
        Stubs.Engine.Reset();
        Fresh_Statics();
        Game_Host.Boot(Server(server_up), prefs ?? New_Prefs());
        Stubs.Engine.Run(0.5f);
    }

    // Cover, then enter as the tap on the cover does, until scene "start" is up.
    public static void Start(string prefs = null)
    {
        Cover(true, prefs);
        Game_Host.Click("Cover_UI_Root.enter_game");
        Stubs.Engine.Run(3f);
        Assert.Equal("start", SceneManager.GetActiveScene().name);
    }

    // A tap of the hand at a point of the canvas, whose origin is the screen's centre.
    public static void Tap(UnityEngine.Vector3 at)
    {
        // (320, 568) is half of 640 × 1136, so canvas (0, 0) maps to the screen centre.
        UnityEngine.Input.mousePosition = at + new UnityEngine.Vector3(320, 568, 0);
        // Skill 0 is the tap, fired after the position is set.
        Game_Host.Click("Game_Manager.Do_Skill", "0");
    }

    // Taps the nearest mosquito (of those chosen).
    public static void Tap_Nearest(Func<Mosquito, bool> which = null)
    {
        Mosquito m = Game_Manager.Ins().mosquito_list.Where(x => x != null && x.hp > 0 && (which == null || which(x))).OrderByDescending(x => x.dis).FirstOrDefault();
        if (m != null) Tap(m.transform.localPosition);
    }
}
