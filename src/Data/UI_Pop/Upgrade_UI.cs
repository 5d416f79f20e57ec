/*
 * Panel that lists item skills from the player's skill storage as a scrollable grid of
 * Upgrade_Element entries. The first Do_Show builds the priority-sorted list and its elements
 * once. Every Do_Show then refreshes all elements and moves the hidden ones to the end of the
 * content's child order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rule;

public class Upgrade_UI : MonoBehaviour
{
    [SerializeField] private RectTransform view_rect;
    [SerializeField] private RectTransform content_trans;
    [SerializeField] private GridLayoutGroup grid;
    [SerializeField] private Scroll_Tip scroll_tip;

    [SerializeField] private GameObject element_prefab;
    /// <summary>
    /// Maps each skill Index to its element, so Re_Sort can find the element for each entry of
    /// list.
    /// </summary>
    System.Collections.Generic.Dictionary<string, Upgrade_Element> ele_list;

    [HideInInspector]
    public List<Skill_Data> list;

    bool has_init = false;

    void Init()
    {
        ele_list = new System.Collections.Generic.Dictionary<string, Upgrade_Element>();
        list = new List<Skill_Data>();
        foreach (var item in Game_Data.Ins().Skill_Storage)
        {
            Skill_Data s = Sys_Data.Ins().Skill[item.Key];
            // Only skills with an Achieve_Type of zero or more that are items get an entry.
            if (s.Achieve_Type >= 0 && s.Is_Item)
            {
                list.Add(s);
            }
        }
        list.Sort(delegate (Skill_Data p1, Skill_Data p2)
        {
            return p1.Priority.CompareTo(p2.Priority);
        });


        foreach (var item in list)
        {
            Upgrade_Element ele = Object.Instantiate(element_prefab).GetComponent<Upgrade_Element>();
            ele.transform.SetParent(content_trans, false);
            ele.Set_Skill(item.Index, this);
            ele_list.Add(item.Index, ele);
        }

        Vector2 v = content_trans.rect.size;
        // Height for one entry per row, never below the viewport; 5 entries with cell height 100
        // and spacing 10 give 5*110-10+20 = 560.
        v.y = Mathf.Max(view_rect.rect.height, list.Count * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + 20);
        content_trans.sizeDelta = v;

        scroll_tip.On_Value_Change();

    }

    public void Do_Show()
    {
        this.gameObject.SetActive(true);
        if (!has_init)
        {
            has_init = true;
            Init();
        }
        // Runs on every show, not only the first, so the elements reflect the current storage.
        Refresh_Storage();
    }

    public void Do_Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Refresh_Storage()
    {
        foreach (var item in ele_list)
        {
            item.Value.Refresh();
        }

        Re_Sort();
    }

    void Re_Sort()
    {
        // Detaching the hidden elements and then reattaching them in a second pass places them
        // after the shown ones in priority order, leaving the shown ones' order unchanged.
        for (int i = 0; i < list.Count; i++)
        {
            if (!ele_list[list[i].Index].is_show)
            {
                ele_list[list[i].Index].transform.SetParent(null);
            }
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (!ele_list[list[i].Index].is_show)
            {
                ele_list[list[i].Index].transform.SetParent(content_trans);
            }
        }
    }
}
