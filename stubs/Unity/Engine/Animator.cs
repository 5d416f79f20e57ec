// Stand-in for UnityEngine.Animator (Unity engine): plays a state's clip from the clip table
// Resources/Animations (every .json file there, one per scene) and calls its animation events by method name, in game time.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal sealed class Clip
        {
            public float length; public bool loop;
            public List<(float time, string function, object arg)> events = new List<(float, string, object)>();
        }
        static Dictionary<string, Clip> table;
        internal static void Drop() => table = null;

        public float speed = 1;
        Clip clip;
        float t;
        int ev;

        // Keys "ObjectName/Key" first, then "Key".
        Clip Lookup(string key)
        {
            if (table == null)
            {
                table = new Dictionary<string, Clip>();
                var dir = System.IO.Path.Combine(Stubs.Engine.Data_Path, "Resources", "Animations");
                if (System.IO.Directory.Exists(dir))
                    foreach (var file in System.IO.Directory.GetFiles(dir, "*.json").OrderBy(f => f))
                        foreach (var p in JsonDocument.Parse(System.IO.File.ReadAllText(file)).RootElement.EnumerateObject()) table[p.Name] = Parse(p.Value);
            }
            return table.TryGetValue(name.Replace("(Clone)", "") + "/" + key, out var c) || table.TryGetValue(key, out c) ? c : null;
        }

        static Clip Parse(JsonElement e)
        {
            var c = new Clip();
            foreach (var p in e.EnumerateObject())
                switch (p.Name)
                {
                    case "length": c.length = p.Value.GetSingle(); break;
                    case "loop": c.loop = p.Value.GetBoolean(); break;
                    case "events":
                        foreach (var v in p.Value.EnumerateArray())
                        {
                            object arg = null;
                            if (v.TryGetProperty("arg", out var a))
                                arg = a.ValueKind switch
                                {
                                    JsonValueKind.String => a.GetString(),
                                    JsonValueKind.Number => a.TryGetInt32(out var i) ? i : (object)a.GetSingle(),
                                    JsonValueKind.True => true, JsonValueKind.False => false, _ => null
                                };
                            c.events.Add((v.GetProperty("time").GetSingle(), v.GetProperty("function").GetString(), arg));
                        }
                        break;
                }
            c.events.Sort((x, y) => x.time.CompareTo(y.time));
            return c;
        }

        public void Play(string stateName) => Play(stateName, -1, 0);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            // An unknown state leaves the animator idle and logs nothing, whereas Unity logs a
            // warning that the state could not be found.
            clip = Lookup(stateName);
            // The layer argument is ignored, and every state plays in one clip slot. Unity plays
            // the state on the given layer.
            t = clip == null ? 0 : normalizedTime * clip.length;
            ev = clip == null ? 0 : clip.events.Count(e => e.time < t);
        }
        // No clip table has transitions: parameters change nothing.
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }

        void Update()
        {
            if (clip == null) return;
            t += Time.deltaTime * speed;
            for (int guard = 0; clip != null && guard < 100; guard++)
            {
                var c = clip;
                while (ev < c.events.Count && c.events[ev].time <= t)
                {
                    Fire(c.events[ev++]);
                    if (clip != c) return;
                }
                if (t < c.length) return;
                if (c.loop && c.length > 0) { t -= c.length; ev = 0; }
                else { clip = null; return; }
            }
        }

        // An animation event: the method of that name on each component of this object.
        void Fire((float time, string function, object arg) e)
        {
            bool found = false;
            foreach (var c in go.comps.ToArray())
            {
                var m = Stubs.Engine.Method(c.GetType(), e.function, e.arg == null ? 0 : 1) ?? Stubs.Engine.Method(c.GetType(), e.function, 1);
                if (m == null || c.destroyed) continue;
                found = true;
                var args = m.GetParameters().Length == 0 ? new object[0]
                    : new[] { e.arg == null ? null : System.Convert.ChangeType(e.arg, m.GetParameters()[0].ParameterType) };
                try { m.Invoke(c, args); }
                catch (System.Reflection.TargetInvocationException x) { Stubs.Engine.Log_Exception(x.InnerException); }
            }
            if (!found) Debug.LogError($"AnimationEvent '{e.function}' on '{name}' has no receiver");
        }
    }
}
