/*
 * Shows a long vertical list while keeping instances only for items near the visible part of a
 * SpecialScrollRect's content. Live instances are held in int2item_map, keyed by list index. The
 * constructor takes the viewport's first child as the content panel and hooks onValueChanged. On
 * each scroll it updates the overscroll flags, removes instances too far from the view centre and
 * places the missing ones. LoadFromItem swaps in a new data list and builder, sizes the panel for
 * all items and destroys the old instances. Drag actions run only after LoadAction is called
 * following their assignment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VerticalItemsShower<T>
{
    /// <summary>
    /// Whatever this returns is reparented under the panel and later destroyed by ItemRemove or
    /// LoadFromItem.
    /// </summary>
    public delegate RectTransform ItemModifierFunc<D>(RectTransform new_item, D info);
    public Text current_item_num_text;
    RectTransform item_template;
    SpecialScrollRect scroll_rect;
    ItemModifierFunc<T> item_modifier;
    public List<T> info_list;
    RectTransform destiny_panel, viewport;
    /// <summary>
    /// An index is present only while its item instance exists.
    /// </summary>
    Dictionary<int, RectTransform> int2item_map;


    public UnityEngine.Events.UnityAction drag_over_up_action;
    public bool drag_over_up_flag = false;
    public UnityEngine.Events.UnityAction drag_over_bottom_action;
    public bool drag_over_bottom_flag = false;

    public void LoadAction()
    {
        // Clearing first keeps repeated calls from stacking duplicate listeners. Both actions run
        // on every drag end, whatever the flags hold.
        scroll_rect.onEndDragAdditional.RemoveAllListeners();
        if (drag_over_up_action != null)
        {
            scroll_rect.onEndDragAdditional.AddListener(drag_over_up_action);
        }
        if (drag_over_bottom_action != null)
        {
            scroll_rect.onEndDragAdditional.AddListener(drag_over_bottom_action);
        }
    }


    public VerticalItemsShower(SpecialScrollRect _scroll_rect, RectTransform _item_template)
    {
        scroll_rect = _scroll_rect;
        item_template = _item_template;
        viewport = scroll_rect.viewport;
        Debug.Log(viewport.name);
        destiny_panel = viewport.GetChild(0).GetComponent<RectTransform>();
        // The panel starts one viewport tall, so the content fills the view before any data is
        // loaded.
        destiny_panel.sizeDelta = new Vector2(0, viewport.rect.height);
        Debug.Log(destiny_panel.name);

        int2item_map = new Dictionary<int, RectTransform>();
        LoadAction();
        scroll_rect.onValueChanged.AddListener(
            delegate (Vector2 pos)
            {
                if (destiny_panel.anchoredPosition.y <= -140 && scroll_rect.velocity.y < 10)
                {
                    drag_over_up_flag = true;
                }
                else
                {
                    drag_over_up_flag = false;
                }
                // This sum is how far the view runs past the panel's end. For example, a panel of
                // 1000, a viewport of 600 and y = 540 give 140, which sets the flag if the
                // velocity exceeds 10.
                if (destiny_panel.anchoredPosition.y + viewport.rect.height - destiny_panel.rect.height >= 140 && scroll_rect.velocity.y > 10)
                {
                    drag_over_bottom_flag = true;
                }
                else
                {
                    drag_over_bottom_flag = false;
                }
                // When everything fits, LoadFromItem has already placed every item, so nothing is
                // culled.
                if (destiny_panel.rect.height <= viewport.rect.height)
                {
                    return;
                }
                // pos.y is 1 at the top and 0 at the bottom, so this gives the view centre's
                // distance from the panel top. For example, a viewport of 600, a panel of 3000 and
                // pos.y = 0.5 give Lerp(300, 2700, 0.5) = 1500, which is index 15 with 100-unit
                // items.
                float view_max_pos_on_panel = Mathf.Lerp(0 + .5f * viewport.rect.height, destiny_panel.rect.height - .5f * viewport.rect.height, 1 - pos.y);
                int view_middle_index = (int)(view_max_pos_on_panel / item_template.rect.height);
                // This is the number of items that fit in the view, plus two. With 600 and 100 it
                // is 8, so indices 11 to 19 are kept, and ItemPlace skips any that fall outside
                // the list.
                int item_view_num = (int)(viewport.rect.height / item_template.rect.height) + 2;
                // Removals are collected first because the dictionary cannot be changed while its
                // keys are being enumerated.
                List<int> remove_list = new List<int>();
                foreach (int item_index in int2item_map.Keys)
                {
                    if (Mathf.Abs(item_index - view_middle_index) > item_view_num / 2)
                    {
                        remove_list.Add(item_index);
                    }
                }
                foreach (int item_index in remove_list)
                {
                    ItemRemove(item_index);
                }
                for (int item_index = view_middle_index - item_view_num / 2; item_index <= view_middle_index + item_view_num / 2; item_index++)
                {
                    ItemPlace(item_index);
                }
                if (current_item_num_text != null)
                {
                    current_item_num_text.text = int2item_map.Count.ToString();
                }
            }
        );
    }

    public void LoadFromItem(ItemModifierFunc<T> _item_modifier, List<T> _info_list, RectTransform _item_template, bool _replace_view_pos = true)
    {
        item_modifier = _item_modifier;
        info_list = _info_list;
        item_template = _item_template;
        // The panel height is template height times item count, but never less than the viewport.
        destiny_panel.sizeDelta = new Vector2(0, Mathf.Max(item_template.sizeDelta.y * info_list.Count, viewport.rect.height));
        Debug.Log(destiny_panel.sizeDelta);
        foreach (RectTransform rect in int2item_map.Values)
        {
            GameObject.Destroy(rect.gameObject);
        }

        int2item_map.Clear();
        if (_replace_view_pos==true)
        {
            scroll_rect.verticalNormalizedPosition = 1;
            // Runs the scroll handler at the top position at once, placing the first visible items
            // of a long list.
            scroll_rect.onValueChanged.Invoke(new Vector2(0,1));
        }
        // Short lists return early from the scroll handler, so every item is placed here.
        if (destiny_panel.rect.height <= viewport.rect.height)
        {
            for (int item_index = 0; item_index < info_list.Count; item_index++)
            {
                ItemPlace(item_index);
            }
        }
    }

    public void ItemPlace(int item_index)
    {
        if (int2item_map.ContainsKey(item_index))
        {
            return;
        }
        if (item_index >= info_list.Count || item_index < 0)
        {
            Debug.Log("试图加载超出范围的项");
            return;
        }
        var new_rect = item_modifier(item_template, info_list[item_index]);
        new_rect.SetParent(destiny_panel, false);
        // An item's centre sits (index + 0.5) item heights below the panel top: index 2 with
        // 100-unit items lands at y = -250.
        new_rect.anchoredPosition = new Vector2(0, -1 * (0.5f + item_index) * new_rect.sizeDelta.y);
        int2item_map.Add(item_index, new_rect);
    }
    public void ItemRemove(int item_index)
    {
        if (int2item_map.ContainsKey(item_index))
        {
            GameObject.Destroy(int2item_map[item_index].gameObject);
            int2item_map.Remove(item_index);
        }
        else
        {
            Debug.Log("尝试删除不存在的项:" + item_index);
        }
    }
}
