// Stand-in for UnityEngine.UI (Unity engine): UI components hold their values; Slider raises onValueChanged
// when its value changes; Text measures its preferred size from its text (no font rendering).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
    }

    public class Text : Graphic
    {
        string str = "";
        public string text { get => str; set => str = value ?? ""; }
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        // About 0.6 of the font size a character, 1.2 a line.
        string[] Lines => str.Replace("\r", "").Split('\n');
        public float preferredWidth
        {
            get
            {
                int max = 0;
                foreach (var l in Lines) max = Math.Max(max, l.Length);
                return max * fontSize * 0.6f;
            }
        }
        public float preferredHeight => Lines.Length * fontSize * 1.2f;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        float val, min, max = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float minValue { get => min; set { min = value; Set(val); } }
        public float maxValue { get => max; set { max = value; Set(val); } }
        public float value { get => val; set => Set(value); }
        // Clamped to [minValue, maxValue]; the event is raised only when the value changes.
        void Set(float v)
        {
            v = v < min ? min : v > max ? max : v;
            if (v == val) return;
            val = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : MonoBehaviour
    {
        string str = "";
        public string text { get => str; set => str = value ?? ""; }
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform viewport;
        public bool vertical = true;
        public Vector2 velocity;
        /// <summary>
        /// A plain field: setting it moves no content and raises no onValueChanged, where Unity's
        /// setter scrolls the content.
        /// </summary>
        public float verticalNormalizedPosition;
        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// Lays out nothing; Unity's GridLayoutGroup places the children in cells of this size with
        /// this spacing.
        /// </summary>
        public Vector2 cellSize = new Vector2(100, 100), spacing;
    }
}
