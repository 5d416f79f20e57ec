// The start: Unity's part as host. Loads scene "cover", runs frames of 1/60 s and reads
// commands from standard input (wait S, click Type[#n].Method [arg], mouse X Y, drag DY SPEED, show, active NAME).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game_Host
{
    // What Unity does before the first frame; tests boot through this too.
    public static void Boot(string server, string prefs)
    {
        Stubs.Engine.Reset();
        if (server != null) WebOperator.WebOperatorFunctions.Server_Address = server;
        Stubs.Engine.Prefs_File = prefs;
        Stubs.Engine.Screen_Width = 640;
        Stubs.Engine.Screen_Height = 1136;
        Stubs.Engine.Frame_Time = 1f / 60;
        Stubs.Engine.Scene_Builder = Scenes.Build;
        Stubs.Engine.Load_Scene("cover");
    }

    // click Type.Method [arg] or Type#n.Method [arg]: a public method of the n-th active component,
    // or a public UnityEvent field of it (a button's onClick, a field's onEndEdit), invoked with arg as its string.
    public static object Click(string target, string arg = null)
    {
        int dot = target.LastIndexOf('.');
        string type = target.Substring(0, dot), method = target.Substring(dot + 1);
        int n = 1, hash = type.IndexOf('#');
        if (hash >= 0) { n = int.Parse(type.Substring(hash + 1)); type = type.Substring(0, hash); }
        Component c = Stubs.Engine.Active_Components().Where(x => x.GetType().Name == type).Skip(n - 1).FirstOrDefault();
        if (c == null) throw new ArgumentException("no active " + type + (hash >= 0 ? "#" + n : ""));
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
        if (m == null && c.GetType().GetField(method)?.GetValue(c) is object ev && ev.GetType().Name.StartsWith("UnityEvent"))
            return ev.GetType().GetMethod("Invoke").Invoke(ev, arg == null ? new object[0] : new object[] { arg });
        if (m == null) throw new ArgumentException("no public " + type + "." + method);
        object[] args = arg == null ? new object[0] : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        return m.Invoke(c, args);
    }

    // show: the active scene's name, then each active Text as path: text.
    public static string Show()
    {
        var lines = new System.Collections.Generic.List<string> { SceneManager.GetActiveScene().name };
        foreach (Text t in Stubs.Engine.Active_Components().OfType<Text>().Where(t => t.enabled))
            lines.Add(Stubs.Engine.Path(t.transform) + ": " + t.text);
        return string.Join("\n", lines);
    }

    // drag DY SPEED: the active scroll view's content dragged to y = DY and let go with this vertical speed; after
    // a frame it springs back within its bounds. The view reports its normalized position as it moves.
    public static void Drag(float y, float speed)
    {
        ScrollRect scroll = Stubs.Engine.Active_Components().OfType<ScrollRect>().First();
        var content = (RectTransform)scroll.viewport.GetChild(0);
        void Move(float to, float v)
        {
            content.anchoredPosition = new Vector2(0, to);
            scroll.velocity = new Vector2(0, v);
            float range = content.rect.height - scroll.viewport.rect.height;
            scroll.onValueChanged.Invoke(new Vector2(0, range > 0 ? 1 - to / range : 1));
        }
        Move(y, speed);
        scroll.OnEndDrag(null);
        Stubs.Engine.Run_Frame();
        Move(Math.Clamp(y, 0, Math.Max(0, content.rect.height - scroll.viewport.rect.height)), 0);
    }

    // active NAME: each object named NAME with its path, and whether it is active in the hierarchy.
    public static string Active(string name)
    {
        var lines = new System.Collections.Generic.List<string>();
        void Walk(Transform t)
        {
            if (t.name == name) lines.Add(Stubs.Engine.Path(t) + ": " + t.gameObject.activeInHierarchy);
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i));
        }
        foreach (GameObject g in Stubs.Engine.Roots()) Walk(g.transform);
        return string.Join("\n", lines);
    }

    public static void Command(string line)
    {
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        switch (w[0])
        {
            case "wait": Stubs.Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
            case "click": Click(w[1], w.Length > 2 ? w[2] : null); break;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), 0);
                break;
            case "drag": Drag(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)); break;
            case "show": Console.WriteLine(Show()); break;
            case "active": Console.WriteLine(Active(w[1])); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    static void Main(string[] args)
    {
        string server = null, prefs = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--server") server = args[++i];
            else if (args[i] == "--prefs") prefs = args[++i];
        }
        Boot(server, prefs);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { Command(line); }
            catch (Exception e) { Console.WriteLine((e.InnerException ?? e).ToString()); }
        }
        Stubs.Engine.Quit();
    }
}
