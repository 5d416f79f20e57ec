/*
 * Builds the stage-selection scroll list the first time the menu is shown, and refreshes every
 * entry on each show. The list holds one tutorial entry followed by one entry per stage ID.
 * Do_Show lazily calls Init, refreshes all elements, then updates the scroll tip. The scroll
 * offset is saved to Game_Data by Record_Stage_Pos when the menu closes, and Init restores it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Stage_Select_Mgr : Menu_Manager
{
    /// <summary>
    /// Assigned in Awake, so Ins() returns null until this component has awoken.
    /// </summary>
    private static Stage_Select_Mgr instance;

    [SerializeField] private RectTransform view_rect;
    [SerializeField] private RectTransform content_trans;
    [SerializeField] private GridLayoutGroup grid;
    [SerializeField] private Scroll_Tip scroll_tip;

    //prefab
    [SerializeField] private GameObject element_prefab;

    private List<Stage_Element> element_list;
    
    private bool has_init = false;

    public static Stage_Select_Mgr Ins()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    private void Init()
    {
        element_list = new List<Stage_Element>();

        //tutorial
        Stage_Element element = Instantiate(element_prefab).GetComponent<Stage_Element>();
        element.transform.SetParent(content_trans, false);
        element.Init_Element("Tutorial");
        element_list.Add(element);

        for (int i = Define.MIN_STAGE_ID; i <= Define.MAX_STAGE_ID; i++)
        {
            element = Instantiate(element_prefab).GetComponent<Stage_Element>();
            element.transform.SetParent(content_trans, false);
            element.Init_Element(i.ToString());
            element_list.Add(element);
        }

        Vector2 content_size = content_trans.rect.size;
        // Content height is at least the viewport height, so a short list still fills the view.
        // Example: 3 elements, cellSize.y 100, spacing.y 10 give 3*110-10+20 = 340.
        content_size.y = Mathf.Max(view_rect.rect.height, 
            element_list.Count * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + 20);
        content_trans.sizeDelta = content_size;

        // Restores the offset saved by Record_Stage_Pos, so reopening the menu keeps the previous
        // scroll position.
        content_trans.anchoredPosition = Game_Data.Ins().Stage_Pos;
    }

    #region Show Close
    public override void Do_Show()
    {
        base.Do_Show();
        // The guard keeps a second show from instantiating duplicate elements.
        if (!has_init)
        {
            has_init = true;
            Init();
        }

        foreach (Stage_Element element in element_list)
        {
            element.Refresh();
        }

        scroll_tip.On_Value_Change();
    }

    public override void Do_Close()
    {
        // Saved before the base close so the position is read while the content is still in its
        // current state.
        Record_Stage_Pos();
        base.Do_Close();
    }

    #endregion Show Close


    public void Record_Stage_Pos()
    {
        Game_Data.Ins().Stage_Pos = content_trans.anchoredPosition;
    }

}
