/*
 * Scene component that holds the template, scroll view and counter text. Init builds a
 * VerticalItemsShower for RankingListInfo rows; the shower stays null until Init runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalItemsShowerScript : MonoBehaviour
{
    public RectTransform item_template;
    public SpecialScrollRect scroll_rect;
    [HideInInspector]
    public VerticalItemsShower<RankingListInfo> vertical_items_shower;
    public Text current_item_num_text;

    public void Init()
    {
        vertical_items_shower = new VerticalItemsShower<RankingListInfo>(scroll_rect, item_template);
        vertical_items_shower.current_item_num_text = current_item_num_text;
    }

}
