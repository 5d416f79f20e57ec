// Stand-in for UnityEngine.Transform, RectTransform and RectTransformUtility (Unity engine): the object
// hierarchy; world position = parent's position + local position; every Transform is a RectTransform.
using System.Collections.Generic;
using E = Stubs.Engine;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> kids = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one, localEulerAngles;
        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public Vector3 position
        {
            // Ignores the parent's rotation and scale, which Unity applies when turning a local
            // position into a world one.
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }
        public Vector3 eulerAngles
        {
            // Angles are simply added per axis, where Unity composes the rotations.
            get => _parent is null ? localEulerAngles : _parent.eulerAngles + localEulerAngles;
            set => localEulerAngles = _parent is null ? value : value - _parent.eulerAngles;
        }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            Vector3 pos = position, rot = eulerAngles;
            _parent?.kids.Remove(this);
            _parent = p;
            p?.kids.Add(this);
            if (worldPositionStays) { position = pos; eulerAngles = rot; }
            E.Sync(go);
        }
        public void SetSiblingIndex(int index)
        {
            if (_parent is null) return;
            _parent.kids.Remove(this);
            _parent.kids.Insert(System.Math.Clamp(index, 0, _parent.kids.Count), this);
        }
        internal Transform Root() => _parent is null ? this : _parent.Root();
        // Self first, then children depth first; active ones first, then inactive ones.
        public new T GetComponentInChildren<T>() => Find_In_Children<T>(true) ?? Find_In_Children<T>(false);
        T Find_In_Children<T>(bool active_only)
        {
            if (active_only && !go.active_self) return default;
            var c = go.GetComponent<T>();
            if (c != null) return c;
            foreach (var k in kids) if ((c = k.Find_In_Children<T>(active_only)) != null) return c;
            return default;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            // Ignores anchors, which Unity measures anchoredPosition from; here it is the local
            // position itself.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set { var max = offsetMax; Set_Offsets(value, max); }
        }
        public Vector2 offsetMax
        {
            get => offsetMin + sizeDelta;
            set { var min = offsetMin; Set_Offsets(min, value); }
        }
        void Set_Offsets(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = min + new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
        }
    }

    public static class RectTransformUtility
    {
        // The canvas is the screen, its origin at the screen's centre.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Ignores cam, rotation and scale and always returns true, where Unity can return
            // false when the point misses the rectangle's plane.
            localPoint = screenPoint - new Vector2(Screen.width / 2f, Screen.height / 2f) - (Vector2)rect.position;
            return true;
        }
    }
}
