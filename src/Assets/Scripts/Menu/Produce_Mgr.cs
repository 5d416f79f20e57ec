/*
 * Advances every factory line in game time: each frame with a valid game clock it turns the time
 * elapsed since a line's Start_Produce_Time into finished packages, capped by that line's storage.
 * Two temporary boosts, faster production and doubled storage, are switched on for 24 hours after
 * their start times. A short speed-up, bought with gold or an ad, pulls one line's start time
 * backwards for a few seconds so it catches up quickly. is_full and is_idle report, after each
 * Do_Produce, whether any line hit its cap and whether any unlocked line is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class Produce_Mgr : MonoBehaviour
{
    static Produce_Mgr instance;
    /// <summary>
    /// Holds at most one line, since both speed-up methods clear it before adding.
    /// </summary>
    List<int> speed_up_lines = new List<int>();
    int speed_up_factor;
    float speed_up_timer;

    [HideInInspector] public bool is_full = false;
    [HideInInspector] public bool is_idle = false;

    public static Produce_Mgr Ins()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    public bool Is_Speeding()
    {
        return speed_up_lines.Count > 0;
    }

    public void Gold_Speed_Up_Line(int line_id)
    {
        speed_up_lines.Clear();
        speed_up_lines.Add(line_id);
        // 1200 game seconds per real second for 1.5 s, about 1800 seconds of production; the ad
        // variant below gives 2400 for 3 s, about 7200.
        speed_up_factor = 1200;
        speed_up_timer = 1.5f;

    }

    public void Ad_Speed_Up_Line(int line_id)
    {
        speed_up_lines.Clear();
        speed_up_lines.Add(line_id);
        speed_up_factor = 2400;
        speed_up_timer = 3f;
    }

    void Update()
    {
        if (Game_Timer.Has_Update_Time)
        {
            float delta_time = Time.deltaTime;
            if (Game_Data.Ins().Is_Factory_Efficiency_Up)
            {
                delta_time *= 1.25f;
            }

            if (speed_up_lines.Count > 0)
            {
                foreach (var item in speed_up_lines)
                {
                    Factory_Line cur_line = Game_Data.Ins().Factory_Lines[item];
                    if (cur_line.Item_Index.Length > 0 && cur_line.Item_Index != "NoUse")
                    {
                        // Moving the start time earlier makes Do_Produce see more elapsed time, so
                        // the same floor division yields the extra packages.
                        cur_line.Start_Produce_Time = cur_line.Start_Produce_Time.AddSeconds(-Time.deltaTime * speed_up_factor);
                    }
                }
                speed_up_timer -= Time.deltaTime;
                if (speed_up_timer <= 0)
                {
                    speed_up_lines.Clear();
                }
            }
            Do_Produce();
        }

    }

    public List<Store_Item> Do_Produce()
    {
        is_full = false;
        is_idle = false;
        List<Store_Item> result = new List<Store_Item>();
        int line_count = 0;
        foreach (var line in Game_Data.Ins().Factory_Lines)
        {
            if (line.Item_Index.Length > 0 && line.Item_Index != "NoUse")
            {
                // Cost is the seconds per package; during the efficiency boost it is divided by
                // 1.25, so a cost of 60 becomes 48.
                float Produce_Time_Limit = Sys_Data.Ins().Skill[line.Item_Index].Cost;
                if (Game_Data.Ins().Is_Factory_Efficiency_Up)
                {
                    Produce_Time_Limit /= 1.25f;
                }

                // Storage cap grows linearly with the line's storage level and doubles while the
                // storage boost is active.
                int Limit_Count = line.Storage_Limit_Lv * Define.FACTORY_STORAGE_UPGRADE + Define.FACTORY_STORAGE_BASE;
                if (Game_Data.Ins().Is_Factory_Storage_Up)
                {
                    Limit_Count *= 2;
                }

                TimeSpan time = Game_Timer.GameTimer - line.Start_Produce_Time;
                if (time.TotalSeconds >= Produce_Time_Limit)
                {
                    // Whole packages only; advancing the start by just those keeps the leftover
                    // progress. Cost 60 and 150 s elapsed give 2 packages with 30 s carried over.
                    int package_count = Mathf.FloorToInt((float)time.TotalSeconds / Produce_Time_Limit);
                    line.Start_Produce_Time = line.Start_Produce_Time.AddSeconds(package_count * Produce_Time_Limit);
                    if (line.Produced_Count < Limit_Count)
                    {
                        Store_Item store = new Store_Item();
                        store.Item_Index = line.Item_Index;
                        // When more packages are ready than the room left, only the room is
                        // filled. With cap 5, 3 stored and 4 ready, 2 are added. The start time is
                        // then set one period back, so leftover time is dropped and the line stays
                        // one period behind now.
                        if (package_count > Limit_Count - line.Produced_Count)
                        {
                            store.Package_Count = Limit_Count - line.Produced_Count;
                            result.Add(store);
                            line.Produced_Count += Limit_Count - line.Produced_Count;
                            line.Start_Produce_Time = Game_Timer.GameTimer.AddSeconds(-Produce_Time_Limit);
                        }
                        else
                        {
                            store.Package_Count = package_count;
                            result.Add(store);
                            line.Produced_Count += package_count;
                        }

                    }
                    else
                    {
                        // At the cap, time keeps being reset instead of piling up, so a full line
                        // produces nothing extra when emptied.
                        is_full = true;
                        line.Start_Produce_Time = Game_Timer.GameTimer.AddSeconds(-Produce_Time_Limit);
                    }
                }
            }
            else
            {
                // An empty line counts as idle only if its position is below Factory_Lv.
                if (line_count < Game_Data.Ins().Factory_Lv)
                {
                    is_idle = true;
                }
            }
            line_count++;
        }

        TimeSpan up_time = Game_Timer.GameTimer - Game_Data.Ins().Factory_Storage_Up_Time;
        // A boost is on from just after its start time until 24 hours later. Update reads the
        // efficiency flag before this refresh, so it uses the previous frame's value.
        if (up_time.TotalHours < 24 && up_time.TotalSeconds > 0)
        {
            Game_Data.Ins().Is_Factory_Storage_Up = true;
        }
        else
        {
            Game_Data.Ins().Is_Factory_Storage_Up = false;
        }

        up_time = Game_Timer.GameTimer - Game_Data.Ins().Factory_Efficiency_Up_Time;
        if (up_time.TotalHours < 24 && up_time.TotalSeconds > 0)
        {
            Game_Data.Ins().Is_Factory_Efficiency_Up = true;
        }
        else
        {
            Game_Data.Ins().Is_Factory_Efficiency_Up = false;
        }

        return result;
    }

}
