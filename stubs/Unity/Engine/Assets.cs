// Stand-in for UnityEngine's asset and rendering types (Unity engine): TextAsset, Sprite, Texture, Material,
// Renderer, Camera, audio, particles, 2D colliders, GUI. Art is blank: these hold their values and draw nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture { }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7 }
    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        { this.width = width; this.height = height; this.depth = depth; this.format = format; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        /// <summary>
        /// Both setters drop their value here, whereas Unity stores it on the material.
        /// </summary>
        public void SetColor(string name, Color value) { }
        public void SetTexture(string name, Texture value) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material _material;
        /// <summary>
        /// The first read makes a blank Material named after the object, whereas Unity returns a
        /// copy of the renderer's shared material.
        /// </summary>
        public Material material { get => _material ??= new Material { name = name }; set => _material = value; }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class Camera : Behaviour { public RenderTexture targetTexture; }

    public class AudioClip : Object { }
    public class AudioListener : Behaviour { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, time;
        public bool loop;
        /// <summary>
        /// This flag stays true until Stop or Pause, whereas Unity clears it when a non-looping
        /// clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        bool paused;
        public void Play() => isPlaying = true;
        /// <summary>
        /// The delay is ignored and isPlaying turns true at once; Unity starts the sound only after
        /// the delay.
        /// </summary>
        public void PlayDelayed(float delay) => isPlaying = true;
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { isPlaying = paused = false; time = 0; }
        public void Pause() { paused = isPlaying; isPlaying = false; }
        public void UnPause() { isPlaying |= paused; paused = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Collider2D : Behaviour
    {
        // The area's extent around the transform's position (an ellipse), scaled by the object's scale; zero: a point.
        public Vector2 size;
        internal bool Overlaps(Vector2 p, float radius)
        {
            Vector2 d = p - (Vector2)transform.position;
            float sx = 1, sy = 1;
            for (var t = transform; t != null; t = t.parent) { sx *= t.localScale.x; sy *= t.localScale.y; }
            float rx = size.x * sx / 2 + radius, ry = size.y * sy / 2 + radius;
            return (d.x * d.x) / (rx * rx) + (d.y * d.y) / (ry * ry) <= 1;
        }
    }
    public class CapsuleCollider2D : Collider2D { public CapsuleCollider2D() { size = new Vector2(0.5f, 1); } }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var l = new List<Collider2D>();
            foreach (var c in Stubs.Engine.Active_Components())
                if (c is Collider2D col && col.enabled && col.Overlaps(point, radius)) l.Add(col);
            return l.ToArray();
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState { public Texture2D background; public Color textColor; }
    public class GUIStyle { public int fontSize; public GUIStyleState normal = new GUIStyleState(); }
    public static class GUI { public static void Label(Rect position, string text, GUIStyle style) { } }
}
