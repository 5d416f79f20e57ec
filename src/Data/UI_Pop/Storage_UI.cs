using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rule;

/// <summary>
/// 工厂的储藏面板：库存中的道具
/// </summary>
public class Storage_UI : MonoBehaviour
{
    [SerializeField] private RectTransform view_rect;
    [SerializeField] private RectTransform content_trans;
    [SerializeField] private GridLayoutGroup grid;
    [SerializeField] private Scroll_Tip scroll_tip;

    [SerializeField] private GameObject element_prefab;
    List<Skill_Element_Package> ele_list;

    [HideInInspector]
    public List<Skill_Data> list;

    bool has_init = false;

    /// <summary>
    /// Runs once, on first show. Only skills in Skill_Storage with Achieve_Type &gt;= 0 and Is_Item
    /// get an element. A storage key missing from Sys_Data.Skill throws here.
    /// </summary>
    void Init()
    {
        ele_list = new List<Skill_Element_Package>();
        list = new List<Skill_Data>();
        foreach (var item in Game_Data.Ins().Skill_Storage)
        {
            Skill_Data s = Sys_Data.Ins().Skill[item.Key];
            if (s.Achieve_Type >= 0 && s.Is_Item)
            {
                list.Add(s);
            }
        }
        // Ascending Priority. List.Sort is not stable, so skills of equal priority can come out in
        // any order.
        list.Sort(delegate (Skill_Data p1, Skill_Data p2)
        {
            return p1.Priority.CompareTo(p2.Priority);
        });

        foreach (var item in list)
        {
            Skill_Element_Package ele = Object.Instantiate(element_prefab).GetComponent<Skill_Element_Package>();
            ele.transform.SetParent(content_trans, false);
            ele.Set_Skill(item.Index, this);
            ele_list.Add(ele);
        }
    }

    public void Do_Show()
    {
        this.gameObject.SetActive(true);
        if (!has_init)
        {
            has_init = true;
            Init();
        }
        Refresh_Storage();
    }

    public void Do_Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Refresh_Storage()
    {
        int active_count = 0;
        // Each element refreshes before is_active is read, so the count matches what is shown.
        foreach (var item in ele_list)
        {
            item.Refresh();
            if (item.is_active)
            {
                active_count++;
            }
        }

        // 每行5个
        Vector2 v = content_trans.rect.size;
        // Rounds up: 7 items give 2 rows. Height is rows × (cell + spacing) minus one spacing plus
        // 40, e.g. cell 200 and spacing 20 give 460. It never goes below the view height.
        int row_num = (active_count + 4) / 5;
        v.y = Mathf.Max(view_rect.rect.height, row_num * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + 40f);
        content_trans.sizeDelta = v;

        // Called after the resize so the tip sees the new content size.
        scroll_tip.On_Value_Change();
    }
}
