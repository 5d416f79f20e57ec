/*
 * Turns a row of buttons into a tab switcher. Init runs a setup event, wires each button's click
 * to ButtonEffect, then runs a first-show event. ButtonEffect gives the clicked button the
 * activated sprite, full-size text and a late sibling index so it draws on top. It shrinks and
 * shifts the text of the other buttons away from it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class SwitchButtonCompoScript : MonoBehaviour
{

    public UnityEvent initialize_func;
    public Button[] buttons;
    public Sprite button_activated, button_deactivated;
    public float activated_font_size = 32, deactivated_font_size = 24;
    public Vector2 deactivated_text_offset = new Vector2(30, 16);
    public UnityEvent first_show_func;

    public void Init()
    {
        initialize_func.Invoke();
        foreach (Button button in buttons)
        {
            // The lambda captures the foreach variable, which since C# 5 is a fresh variable per
            // iteration, so each listener passes its own button.
            button.onClick.AddListener(() =>
            {
                ButtonEffect(button);
            });
        }
        first_show_func.Invoke();
    }

    public void ButtonEffect(Button button)
    {
        foreach (Button _button in buttons)
        {
            _button.GetComponent<Image>().sprite = button_deactivated;
            RectTransform text_rect = _button.GetComponentInChildren<Text>().GetComponent<RectTransform>();
            if (_button != button)
            {
                // The scale is the ratio of the two font sizes: with the defaults, 24 / 32 = 0.75.
                text_rect.localScale = new Vector3(deactivated_font_size / activated_font_size, deactivated_font_size / activated_font_size, 0);
                // Buttons left of the clicked one are inset from the right and top and moved to
                // the end of the sibling order. Buttons to its right are inset from the left and
                // top and moved to the front. Buttons at the same x change neither.
                if (_button.transform.position.x < button.transform.position.x)
                {
                    text_rect.offsetMin = new Vector2(0, 0);
                    text_rect.offsetMax = new Vector2(-deactivated_text_offset.x, -deactivated_text_offset.y);
                    _button.transform.SetSiblingIndex(buttons.Length - 1);
                }
                else if (_button.transform.position.x > button.transform.position.x)
                {
                    text_rect.offsetMin = new Vector2(deactivated_text_offset.x, 0);
                    text_rect.offsetMax = new Vector2(0, -deactivated_text_offset.y);
                    _button.transform.SetSiblingIndex(0);
                }
            }
            else
            {
                text_rect.localScale = new Vector3(1f, 1f, 0);
                text_rect.anchoredPosition = Vector2.zero;
            }
        }
        button.GetComponent<Image>().sprite = button_activated;
        // This runs after the loop, so the clicked button is placed after the left-side buttons
        // that were also moved to index buttons.Length - 1. That index is the last position when
        // the parent holds only these buttons.
        button.transform.SetSiblingIndex(buttons.Length - 1);
    }


}
