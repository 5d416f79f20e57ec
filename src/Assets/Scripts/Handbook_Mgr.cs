/*
 * Builds and drives a monster handbook grid. On first show it collects monster entries from
 * Sys_Data, sorts them by Priority, creates one grid element per entry keyed by Index and sizes
 * the scroll content. Later shows only refresh the existing elements. The detail popup is opened
 * through the static instance and can step left or right through the sorted list, skipping
 * monsters without kills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DarkTonic.MasterAudio;

public class Handbook_Mgr : Menu_Manager
{
    /// <summary>
    /// Set in Awake to the latest instance, and other code reaches the screen through Ins().
    /// </summary>
    private static Handbook_Mgr instance;

    public static Handbook_Mgr Ins()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    [SerializeField]
    RectTransform view_rect;
    [SerializeField]
    RectTransform content_trans;
    [SerializeField]
    GridLayoutGroup grid;
    [SerializeField]
    Scroll_Tip scroll_tip;
    [SerializeField]
    GameObject element_prefab;
    [SerializeField]
    GameObject pop_cover;
    [SerializeField]
    Handbook_Pop pop_mgr;

    /// <summary>
    /// Position in list of the entry the detail popup shows; Turn_Left and Turn_Right step from it.
    /// </summary>
    int show_id;

    Dictionary<string, Handbook_Element> ele_list;

    List<Rule.Monster_Data> list;
    bool has_init;
    void Init()
    {
        ele_list = new Dictionary<string, Handbook_Element>();
        list = new List<Rule.Monster_Data>();
        foreach (var pair in Sys_Data.Ins().Monster)
        {
            // Entries with a negative Achieve_Type or the key NoUse are left out.
            if (pair.Value.Achieve_Type >= 0 && pair.Key != "NoUse")
            {
                list.Add(pair.Value);
            }
        }
        list.Sort((Rule.Monster_Data p1, Rule.Monster_Data p2) => {
            return p1.Priority.CompareTo(p2.Priority);
        });
        for (int i = 0; i < list.Count; i++)
        {
            Handbook_Element temp = Instantiate(element_prefab).GetComponent<Handbook_Element>();
            temp.transform.SetParent(content_trans, false);
            temp.Set_Mosquito(list[i].Index, i);
            // Add throws if two entries share an Index.
            ele_list.Add(list[i].Index, temp);
        }
        Vector2 size = content_trans.rect.size;
        // Rounds up to whole rows of three, so 7 entries give (7+2)/3 = 3 rows.
        int row = (list.Count + 2) / 3;
        // Height covers all rows with spacing only between them, plus a margin of 20. It is never
        // less than the viewport, so short lists still fill it.
        size.y = Mathf.Max(view_rect.rect.height, row * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + 20);
        content_trans.sizeDelta = size;
        scroll_tip.On_Value_Change();
    }

    public override void Do_Show()
    {
        base.Do_Show();
        if (!has_init)
        {
            has_init = true;
            Init();
        }
        else
        {
            Refresh();
        }
    }

    void Refresh()
    {
        foreach(Handbook_Element ele in ele_list.Values)
        {
            ele.Refresh();
        }   
    }

    public void Show_Detail(Rule.Monster_Data md, int id)
    {
        show_id = id;
        pop_cover.SetActive(true);
        pop_mgr.gameObject.SetActive(true);
        pop_mgr.Do_Show(md);
    }

    public void Close_Pop()
    {
        pop_cover.SetActive(false);
        pop_mgr.gameObject.SetActive(false);
    }

    public void Turn_Left()
    {
        // Steps back with wraparound until it finds an entry with a positive kill count; from 0 in
        // a list of 5, the next entry checked is 4. It relies on at least one such entry existing.
        bool found = false;
        while (!found)
        {
            show_id--;
            if (show_id < 0)
            {
                show_id = list.Count - 1;
            }
            Rule.Monster_Data md = list[show_id];
            if (Game_Data.Ins().Achieve_Kill_Type[md.Index] > 0)
            {
                found = true;
                pop_mgr.Do_Show(md);
            }
        }
        
    }

    public void Turn_Right()
    {
        // Same search going forward, wrapping from the last entry to 0.
        bool found = false;
        while (!found)
        {
            show_id++;
            if (show_id >= list.Count)
            {
                show_id = 0;
            }
            Rule.Monster_Data md = list[show_id];
            if (Game_Data.Ins().Achieve_Kill_Type[md.Index] > 0)
            {
                found = true;
                pop_mgr.Do_Show(md);
            }
        }
        
    }
}
