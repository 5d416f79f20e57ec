/*
 * Stores the user row and hall-of-fame room row templates for the list generator.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 这个脚本里面的东东仅用于排行榜生成器使用
/// 它起到一个简单的存储功能
/// </summary>
public class ScoreItemSelector : MonoBehaviour
{
    public RectTransform user_info_item;

    public RectTransform hof_room_item;
}
