/*
 * A data-only component that pairs an icon type with atlas sprite metrics.
 */
using UnityEngine;

public class Icon_Collection : MonoBehaviour
{
    public Define.Icon_Type type;
    public Sprite atlas_sprite;
    public Vector2 size;
    public Vector2 space;
}
