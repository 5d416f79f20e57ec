/*
 * Drives an achievement panel with three tabs (stage, kill and item), each filling one shared pool
 * of element objects. Do_Show builds the pool once through Init, then opens the first tab whose
 * Achieve_Tip_Mgr count is above zero, falling back to stage. Each Show_ method fills elements
 * from index 0, calls Refresh on each, and hands the used count to Hide_Element. Hide_Element
 * hides the rest, reorders children and resizes the scroll content. Update keeps the tab red dots
 * in step with the same counts every frame.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class Achievement_Mgr : Menu_Manager
{
    /// <summary>
    /// Set in Awake, so Ins returns null until this component has woken.
    /// </summary>
    private static Achievement_Mgr instance = null;

    /// <summary>
    /// Indexed as 0 stage, 1 kill, 2 item by the Show_ methods.
    /// </summary>
    [SerializeField] private List<GameObject> switch_tags;
    [SerializeField] private List<GameObject> stage_red_dot;
    [SerializeField] private List<GameObject> kill_red_dot;
    [SerializeField] private List<GameObject> item_red_dot;

    [SerializeField] private RectTransform view_rect;
    [SerializeField] private RectTransform content_trans;
    [SerializeField] private GridLayoutGroup grid;
    [SerializeField] private Scroll_Tip scroll_tip;

    [SerializeField] private GameObject element_prefab;
    /// <summary>
    /// Shared pool, built once by Init; each tab reuses it from index 0, so every tab's element
    /// count must stay within its size.
    /// </summary>
    private List<Achieve_Element> element_list;

    private bool has_init = false;

    public static Achievement_Mgr Ins()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
        
    }

    public void Init()
    {
        has_init = true;
        // The loop runs from 0 to 50 inclusive, creating 51 elements.
        element_list = new List<Achieve_Element>();

        //! 45个stage
        for (int i = 0; i <= 50; ++i)
        {
            Achieve_Element _element = GameObject.Instantiate<GameObject>(element_prefab).GetComponent<Achieve_Element>();
            _element.transform.SetParent(content_trans, false);
            element_list.Add(_element);
        }
    }

    private void Update()
    {
        foreach(var v in stage_red_dot)
        {
            v.SetActive(Achieve_Tip_Mgr.Ins().stage_active_count > 0);
        }

        foreach (var v in kill_red_dot)
        {
            v.SetActive(Achieve_Tip_Mgr.Ins().kill_active_count > 0);
        }

        foreach (var v in item_red_dot)
        {
            v.SetActive(Achieve_Tip_Mgr.Ins().item_active_count > 0);
        }
    }

    /// <summary>
    /// Detaching every element whose Has_Reward is false and re-adding it in the same order moves
    /// those elements to the end of content_trans's children, so elements with a reward come first
    /// in the grid layout.
    /// </summary>
    public void Re_Sort()
    {
        for (int i = 0; i < element_list.Count; ++i)
        {
            if(element_list[i].Has_Reward == false)
            {
                element_list[i].transform.SetParent(null);
            }
        }

        for (int i = 0; i < element_list.Count; ++i)
        {
            if (element_list[i].Has_Reward == false)
            {
                element_list[i].transform.SetParent(content_trans);
            }
        }
    }

    public override void Do_Show()
    {
        base.Do_Show();

        // The pool is created lazily on the first show, not in Awake.
        if(has_init == false)
        {
            Init();
        }

        if(Achieve_Tip_Mgr.Ins().stage_active_count > 0)
        {
            Show_Stage();
        }
        else if(Achieve_Tip_Mgr.Ins().kill_active_count > 0)
        {
            Show_Kill();
        }
        else if(Achieve_Tip_Mgr.Ins().item_active_count > 0)
        {
            Show_Item();
        }
        else
        {
            Show_Stage();
        }
        // Runs after the tab has resized and repositioned the content.
        scroll_tip.On_Value_Change();
    }

    private void Hide_Element(int id)
    {
        // Elements from id onward are left over from a tab with more entries.
        for (int i = id; i < element_list.Count; ++i)
        {
            element_list[i].gameObject.SetActive(false);
        }
        Re_Sort();

        Vector2 _size = content_trans.rect.size;
        // Worked example: with id 10, cell height 100 and spacing 10, the height is 10*110-10+20 =
        // 1110. It is never smaller than the view height.
        _size.y = Mathf.Max(view_rect.rect.height, id * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + 20);
        content_trans.sizeDelta = _size;

        // Setting y to 0 resets the scroll position whenever the tab changes.
        content_trans.localPosition =
            new Vector3(content_trans.localPosition.x, 0, 0);
    }

    public void Show_Stage()
    {
        switch_tags[0].SetActive(true);
        switch_tags[1].SetActive(false);
        switch_tags[2].SetActive(false);

        int _id = 0;
        // Uses one element per stage ID, inclusive at both ends.
        for (int i = Define.MIN_STAGE_ID; i <= Define.MAX_STAGE_ID; ++i)
        {
            Achieve_Element _element = element_list[_id];
            _element.gameObject.SetActive(true);
            _element.Init(Define.Achieve_Type.Stage, i.ToString());
            _element.Refresh();

            _id++;
        }
        Hide_Element(_id);
    }

    public void Show_Kill()
    {
        switch_tags[0].SetActive(false);
        switch_tags[1].SetActive(true);
        switch_tags[2].SetActive(false);

        List<Rule.Monster_Data> _monster_cfg_list = new List<Rule.Monster_Data>();
        foreach(var v in Sys_Data.Ins().Monster)
        {
            // Only monsters whose Achieve_Type is 0 or more are listed, and the "NoUse" key is
            // left out.
            if(v.Value.Achieve_Type >= 0 && v.Key != "NoUse")
            {
                _monster_cfg_list.Add(v.Value);
            }
        }

        // Sorts by ascending Priority. List.Sort is not stable, so entries with equal priority
        // have no fixed order.
        _monster_cfg_list.Sort(delegate (Rule.Monster_Data p1, Rule.Monster_Data p2) {
            return (p1.Priority.CompareTo(p2.Priority));
        });

        for (int i = 0; i < _monster_cfg_list.Count; ++i)
        {
            Achieve_Element _element = element_list[i];
            _element.gameObject.SetActive(true);
            _element.Init(Define.Achieve_Type.Kill_Type, _monster_cfg_list[i].Index);
            _element.Refresh();
        }
        Hide_Element(_monster_cfg_list.Count);
    }

    public void Show_Item()
    {
        switch_tags[0].SetActive(false);
        switch_tags[1].SetActive(false);
        switch_tags[2].SetActive(true);

        List<Rule.Skill_Data> _skill_cfg_list = new List<Rule.Skill_Data>();
        foreach (var v in Sys_Data.Ins().Skill)
        {
            if (v.Value.Achieve_Type >= 0 && v.Value.Is_Item == true && v.Key != "NoUse")
            {
                _skill_cfg_list.Add(v.Value);
            }
        }

        _skill_cfg_list.Sort(delegate (Rule.Skill_Data p1, Rule.Skill_Data p2) {
            return (p1.Priority.CompareTo(p2.Priority));
        });

        int _id = 0;
        // Each item takes two elements, Produce then Upgrade_Skill, so three items use indices 0
        // to 5 and Hide_Element gets 6.
        for (int i = 0; i < _skill_cfg_list.Count; ++i)
        {
            Achieve_Element _element = element_list[_id];
            _element.gameObject.SetActive(true);
            _element.Init(Define.Achieve_Type.Produce, _skill_cfg_list[i].Index);
            _element.Refresh();
            _id++;

            Achieve_Element _element2 = element_list[_id];
            _element2.gameObject.SetActive(true);
            _element2.Init(Define.Achieve_Type.Upgrade_Skill, _skill_cfg_list[i].Index);
            _element2.Refresh();
            _id++;
        }
        Hide_Element(_id);
    }
}
