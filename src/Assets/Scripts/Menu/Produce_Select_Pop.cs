/*
 * Popup for choosing which item a factory line should produce. On first showing it builds one
 * element per owned item-type skill, in Priority order. Every showing stores the line id and
 * refreshes each element against that line. The scroll content then grows to fit the elements that
 * report themselves active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rule;

public class Produce_Select_Pop : Shop_Pop
{
    [SerializeField] private RectTransform view_rect;
    [SerializeField] private RectTransform content_trans;
    [SerializeField] private GridLayoutGroup grid;
    [SerializeField] private Scroll_Tip scroll_tip;
    [SerializeField] private GameObject element_prefab;
    List<Produce_Select_Element> ele_list;
    bool has_init;
    /// <summary>
    /// Line the popup was opened for; set before Refresh so elements refresh against the right
    /// line.
    /// </summary>
    int line_id;

    void Init()
    {
        ele_list = new List<Produce_Select_Element>();
        List<Skill_Data> skill_list = new List<Skill_Data>();
        foreach (var item in Game_Data.Ins().Skill_Storage)
        {
            Skill_Data skill = Sys_Data.Ins().Skill[item.Key];
            if (skill.Achieve_Type >= 0 && skill.Is_Item)
            {
                skill_list.Add(skill);
            }
        }
        skill_list.Sort((p1, p2) => { return p1.Priority.CompareTo(p2.Priority); });
        foreach (var item in skill_list)
        {
            Produce_Select_Element ele = Instantiate(element_prefab).GetComponent<Produce_Select_Element>();
            ele.transform.SetParent(content_trans, false);
            ele.Init(item.Index);
            ele_list.Add(ele);
        }
    }

    public override void Do_Show(int id)
    {
        base.Do_Show(id);

        line_id = id;

        // Elements are created once and reused on later showings for any line.
        if (!has_init)
        {
            has_init = true;
            Init();
        }

        Refresh();
    }

    public override void Do_Hide()
    {
        base.Do_Hide();
    }

    void Refresh()
    {
        int active_count = 0;
        foreach (var item in ele_list)
        {
            item.Refresh(line_id);
            if (item.is_active)
            {
                active_count++;
            }
        }

        Vector2 content_size = content_trans.rect.size;
        // Height fits one active element per row plus 20 of padding, never less than the viewport;
        // 3 active items with cell 100 and spacing 10 give 3 × 110 − 10 + 20 = 340.
        content_size.y = Mathf.Max(view_rect.rect.height, active_count * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + 20f);
        content_trans.sizeDelta = content_size;

        scroll_tip.On_Value_Change();
    }

    public RectTransform Get_First_Element()
    {
        // Requires Init to have run and at least one element to exist.
        return ele_list[0].GetComponent<RectTransform>();
    }
}
