/*
 * Shows or hides the top and bottom scroll hints from the container's vertical position each time
 * On_Value_Change is called.
 */
using UnityEngine;

public class Scroll_Tip : MonoBehaviour
{
    [SerializeField] private RectTransform container;
    [SerializeField] private RectTransform view_rect;

    [SerializeField] private GameObject top_tip;
    [SerializeField] private GameObject bottom_tip;

    public void On_Value_Change()
    {
        if(container.localPosition.y < 1)
        {
            top_tip.SetActive(false);
        }
        else
        {
            top_tip.SetActive(true);
        }

        // Both ends use a one-unit tolerance. With content 1000 high in a 400-high view, the
        // bottom hint hides once y passes 599.
        if(container.localPosition.y > container.sizeDelta.y - view_rect.rect.height - 1)
        {
            bottom_tip.SetActive(false);
        }
        else
        {
            bottom_tip.SetActive(true);
        }
    }
}
