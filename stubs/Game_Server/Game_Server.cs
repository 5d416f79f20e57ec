// Stand-in for the maker's ranking server and the NTP time server: answers the game's ranking
// client (WebOperator.WebOperatorFunctions) over HTTP and NTP requests over UDP, both on
// 127.0.0.1:PORT, from what it keeps in memory. Run: dotnet run --project stubs/Game_Server -- PORT
//
// HTTP API (GET reads the query string, POST an url-encoded form; answers are JSON):
//   GET  /tp                               {"affected_row":0}
//   GET  /time                             {"y","m","d","h","i","s","ms"}  (ms: microseconds of the second)
//   POST /user/update   device_id password score kill time wave          -> {"user_status","affected_row"}
//   POST /user/register device_id password nickname new_password         -> {"user_status","affected_row"}
//   POST /user/upload   device_id password nickname score kill time wave -> {"user_status","affected_row"}
//   GET  /rank/top?count=N                 this week's first N players
//   GET  /rank/near?count=N&device_id=ID   the N players around ID (404 if ID is not on this week's list)
//   GET  /hof?offset=R&count=N             the players of Hall-of-Fame rooms R..R+N-1 (newest room first)
// user_status: NOT_EXIST (unknown device id), PASSWORD_MISMATCH, LESS_THEN_RECORD (not above this
// week's record), OK. Weeks start on Monday; when one ends, its first HOF_SIZE players become a room.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class Game_Server
{
    public record Player
    {
        public string Device_Id, Password, Nickname = "";
        public int Score, Kill, Time, Wave;
        public DateTime Week;   // the week of the last record; on the weekly list while it is this week
        public long Stamp;      // order of records, for equal scores
    }
    public record Room(int Id, DateTime Start, List<Player> Top);

    public const int HOF_SIZE = 10;
    public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
    public readonly List<Room> Rooms = new List<Room>();
    // The server's clock: this machine's clock moved by Clock_Shift (tests move it); NTP answers it too.
    public TimeSpan Clock_Shift;
    public DateTime Now => DateTime.Now + Clock_Shift;

    DateTime week;
    long stamp;
    HttpListener http;
    UdpClient udp;

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        Start(port);
        Console.WriteLine("Game_Server on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    public static Game_Server Start(int port)
    {
        Game_Server s = new Game_Server();
        s.week = Week_Of(s.Now);
        s.http = new HttpListener();
        s.http.Prefixes.Add("http://127.0.0.1:" + port + "/");
        s.http.Start();
        s.udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        Task.Run(s.Serve_Http);
        Task.Run(s.Serve_Ntp);
        return s;
    }

    static DateTime Week_Of(DateTime t) => t.Date.AddDays(-(((int)t.DayOfWeek + 6) % 7));

    async Task Serve_Http()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = await http.GetContextAsync(); } catch { return; }
            HttpListenerResponse res = c.Response;
            try
            {
                NameValueCollection f = c.Request.HttpMethod == "POST"
                    ? HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd())
                    : c.Request.QueryString;
                int code; object body;
                lock (Players) (code, body) = Answer(c.Request.Url.AbsolutePath, f);
                byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(body);
                res.StatusCode = code;
                res.ContentType = "application/json";
                res.OutputStream.Write(bytes);
            }
            catch (Exception e) { Console.WriteLine(e); res.StatusCode = 500; }
            finally { res.Close(); }
        }
    }

    (int, object) Answer(string path, NameValueCollection f)
    {
        Roll_Week();
        string id = f["device_id"] ?? "";
        Players.TryGetValue(id, out Player p);
        int Int(string key) => int.TryParse(f[key], out int v) ? v : 0;
        (int, object) Status(string s, int n) => (200, new { user_status = s, affected_row = n });
        List<Player> list = Weekly();
        switch (path)
        {
            case "/tp": return (200, new { affected_row = 0 });
            case "/time":
                DateTime t = Now;
                return (200, new { y = t.Year, m = t.Month, d = t.Day, h = t.Hour, i = t.Minute, s = t.Second,
                    ms = (int)(t.Ticks % TimeSpan.TicksPerSecond / 10) });
            case "/user/upload":
                if (p == null) Players[id] = p = new Player { Device_Id = id, Password = f["password"] };
                else if (p.Password != f["password"]) return Status("PASSWORD_MISMATCH", 0);
                p.Nickname = f["nickname"] ?? "";
                break;
            case "/user/update":
            case "/user/register":
                if (p == null) return Status("NOT_EXIST", 0);
                if (p.Password != f["password"]) return Status("PASSWORD_MISMATCH", 0);
                if (path == "/user/update") break;
                p.Nickname = f["nickname"] ?? "";
                p.Password = f["new_password"] ?? p.Password;
                return Status("OK", 1);
            case "/rank/top":
                return (200, list.Take(Int("count")).Select((q, i) => View(q, i + 1)));
            case "/rank/near":
                int at = list.IndexOf(p), n = Int("count");
                if (p == null || at < 0) return (404, new { error = "not on the list" });
                int from = Math.Max(0, Math.Min(at - n / 2, list.Count - n));
                return (200, list.Skip(from).Take(n).Select((q, i) => View(q, from + i + 1)));
            case "/hof":
                return (200, Enumerable.Reverse(Rooms).Skip(Int("offset")).Take(Int("count")).SelectMany(r =>
                    r.Top.Select((q, i) => new { hof_room_id = r.Id, start_date = r.Start.ToString("yyyy-MM-dd"),
                        end_date = r.Start.AddDays(6).ToString("yyyy-MM-dd"), nickname = q.Nickname, device_id = q.Device_Id,
                        order_index = i + 1, game_score = q.Score, game_killed_num = q.Kill, game_wave_num = q.Wave })));
            default: return (404, new { error = "no such path" });
        }
        // a record from upload or update: kept if it beats this week's one
        int score = Int("score");
        if (p.Week == week && score <= p.Score) return Status("LESS_THEN_RECORD", 0);
        p.Score = score; p.Kill = Int("kill"); p.Time = Int("time"); p.Wave = Int("wave");
        p.Week = week; p.Stamp = ++stamp;
        return Status("OK", 1);
    }

    static object View(Player q, int order) => new { nickname = q.Nickname, device_id = q.Device_Id, order_index = order,
        game_score = q.Score, game_killed_num = q.Kill, game_wave_num = q.Wave };

    List<Player> Weekly() => Players.Values.Where(q => q.Week == week).OrderByDescending(q => q.Score).ThenBy(q => q.Stamp).ToList();

    // When the server's clock has entered a new week, the finished week's first players become a room.
    void Roll_Week()
    {
        DateTime now = Week_Of(Now);
        if (now <= week) return;
        List<Player> top = Weekly().Take(HOF_SIZE).Select(q => q with { }).ToList();
        if (top.Count > 0) Rooms.Add(new Room(Rooms.Count + 1, week, top));
        week = now;
    }

    // NTP (RFC 5905) server mode answers with the server's clock.
    async Task Serve_Ntp()
    {
        while (true)
        {
            UdpReceiveResult r;
            try { r = await udp.ReceiveAsync(); } catch (ObjectDisposedException) { return; } catch (SocketException) { continue; }
            if (r.Buffer.Length < 48) continue;
            byte[] a = new byte[48];
            a[0] = 0x24; a[1] = 1; a[2] = r.Buffer[2]; a[3] = 0xEC;   // version 4, server, stratum 1
            Array.Copy(r.Buffer, 40, a, 24, 8);                        // originate = the client's transmit time
            TimeSpan t = Now.ToUniversalTime() - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            for (int at = 32; at <= 40; at += 8)                       // receive and transmit time
            {
                BinaryPrimitives.WriteUInt32BigEndian(a.AsSpan(at), (uint)(t.Ticks / TimeSpan.TicksPerSecond));
                BinaryPrimitives.WriteUInt32BigEndian(a.AsSpan(at + 4), (uint)((t.Ticks % TimeSpan.TicksPerSecond << 32) / TimeSpan.TicksPerSecond));
            }
            try { await udp.SendAsync(a, a.Length, r.RemoteEndPoint); } catch (ObjectDisposedException) { return; }
        }
    }
}
