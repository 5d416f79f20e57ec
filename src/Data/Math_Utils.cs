/*
 * Static helpers that pick a reward multiplier from the game's modifier flags, plus 2D distance
 * and angle math.
 */
using UnityEngine;

public class Math_Utils
{
    /// <summary>
    /// 获取当前奖励修正系数
    /// </summary>
    public static float Get_Reward_Factor()
    {
        // Each enabled flag, checked in the order shown, adds the current bonus, and the bonus
        // then grows by 0.1. With Is_Double_Hp and Is_One_Blood set: 1 + 0.35 + 0.45 = 1.8. With
        // all four set: 1 + 0.35 + 0.45 + 0.55 + 0.65 = 3.0.
        float reward_factor = 1;
        float bonus = 0.35f;
        if (Game_Manager.Is_Double_Amount)
        {
            reward_factor += bonus;
            bonus += 0.1f;
        }
        if (Game_Manager.Is_Double_Hp)
        {
            reward_factor += bonus;
            bonus += 0.1f;
        }
        if (Game_Manager.Is_Blind)
        {
            reward_factor += bonus;
            bonus += 0.1f;
        }
        if (Game_Manager.Is_One_Blood)
        {
            reward_factor += bonus;
        }
        return reward_factor;
    }

    /// <summary>
    /// 判断是否处于范围值
    /// </summary>
    public static bool Is_In_Range(Vector2 p1, Vector2 p2, float range)
    {
        Vector2 v = p1 - p2;
        // Compares squared lengths so no square root is needed; a point exactly on the boundary
        // counts as in range.
        return v.x * v.x + v.y * v.y <= range * range;
    }

    /// <summary>
    /// 取得平方距离
    /// </summary>
    public static float Get_Dis_SQR(Vector2 dis_v2)
    {
        return dis_v2.x * dis_v2.x + dis_v2.y * dis_v2.y;
    }

    /// <summary>
    /// 取得两点的平方距离
    /// </summary>
    public static float Get_Dis_SQR(Vector2 start_v2, Vector2 end_v2)
    {
        Vector2 v = start_v2 - end_v2;
        return v.x * v.x + v.y * v.y;
    }

    /// <summary>
    /// 取得距离
    /// </summary>
    public static float Get_Dis(Vector2 dis_v2)
    {
        return Mathf.Sqrt(dis_v2.x * dis_v2.x + dis_v2.y * dis_v2.y);
    }

    /// <summary>
    /// 取得两点的距离
    /// </summary>
    public static float Get_Dis(Vector2 start_v2, Vector2 end_v2)
    {
        Vector2 v = start_v2 - end_v2;
        return Mathf.Sqrt(v.x * v.x + v.y * v.y);
    }

    /// <summary>
    /// 由二维向量获取角度
    /// </summary>
    public static float Vector_To_Angle(Vector2 v2)
    {
        // A zero vector has no direction, so 0 is returned in that case instead of calling Atan2.
        if (v2 != Vector2.zero)
        {
            // Passing x and y to Atan2 in swapped order and negating gives degrees measured from
            // +Y, counterclockwise positive, between -180 and 180. For example, (1,0) gives -90
            // and (-1,0) gives 90.
            return -Mathf.Atan2(v2.x, v2.y) * Mathf.Rad2Deg;
        }
        return 0;
    }

    /// <summary>
    /// 由两点位置计算夹角
    /// </summary>
    public static float Vector_To_Angle(Vector2 start_pos, Vector2 end_pos)
    {
        if (start_pos != end_pos)
        {
            // The vector runs from end_pos to start_pos, so the angle is the direction from end
            // toward start.
            Vector2 v = start_pos - end_pos;
            return -Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
        }
        return 0;
    }
}
