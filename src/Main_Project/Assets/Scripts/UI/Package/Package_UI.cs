/*
 * Shows the inventory grid of consumable item skills. On the first Do_Show it builds one element
 * for each qualifying stored skill, sorted by ascending Priority, and keeps them in storage_list
 * by skill index; later shows only refresh. Refresh_Storage updates every element and resizes the
 * scroll content to fit the items currently held.
 */
using System.Collections.Generic;
using Rule;
using UnityEngine;
using UnityEngine.UI;

public class Package_UI : MonoBehaviour
{
    #region 宣告區
    [SerializeField]
    private RectTransform view_rect;
    [SerializeField]
    private RectTransform content_trans;
    [SerializeField]
    private GridLayoutGroup grid;
    [SerializeField]
    private Scroll_Tip scroll_tip;
    [SerializeField]
    private GameObject element_prefab;

    //服用道具 item列表
    private Dictionary<string, Skill_Element> storage_list;

    [HideInInspector]
    public List<Skill_Data> list;

    private bool has_init = false;
    #endregion

    #region 功能區
    private void Init()
    {
        storage_list = new Dictionary<string, Skill_Element>();

        list = new List<Skill_Data>();
        foreach (KeyValuePair<string, int> kv in Game_Data.Ins().Skill_Storage)
        {
            Skill_Data sd = Sys_Data.Ins().Skill[kv.Key];
            // Only item skills with a nonnegative Achieve_Type are listed.
            if (sd.Is_Item && sd.Achieve_Type >= 0)
            {
                list.Add(sd);
            }
        }
        list.Sort((Skill_Data p1, Skill_Data p2) =>
        {
            return p1.Priority.CompareTo(p2.Priority);
        });

        Skill_Element se;
        foreach (Skill_Data sd in list)
        {
            se = Instantiate(element_prefab).GetComponent<Skill_Element>();
            se.transform.SetParent(content_trans, false);

            se.Set_Skill(sd.Index);

            // Dictionary.Add throws on a repeated key, so each skill index must appear only once
            // in the list.
            storage_list.Add(sd.Index, se);
        }
    }

    public void Do_Show()
    {
        gameObject.SetActive(true);
        if (!has_init)
        {
            has_init = true;
            Init();
        }
        Refresh_Storage();
    }
    public void Do_Hide()
    {
        gameObject.SetActive(false);
    }
    public void Refresh_Storage()
    {
        int total = 0;
        foreach (KeyValuePair<string, Skill_Element> kv in storage_list)
        {
            kv.Value.Refresh();
            if (Game_Data.Ins().Skill_Storage[kv.Key] > 0)
            {
                total += 1;
            }
        }
        Vector2 new_size = content_trans.rect.size;
        // Integer ceiling of total / 3 for a three-column grid, so 7 held items give (7 + 2) / 3 =
        // 3 rows. The height is rows times cell plus spacing, minus the trailing gap, and never
        // less than the viewport height.
        int row = (total + 2) / 3;
        new_size.y = Mathf.Max(view_rect.rect.height, row * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y);
        content_trans.sizeDelta = new_size;
        // Lets the scroll hint update after the content size has changed.
        scroll_tip.On_Value_Change();
    }
    #endregion
}
