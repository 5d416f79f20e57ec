/*
 * Each frame, widens the image to the text's preferred width plus half its font size, keeping the
 * image's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class Delete_Line : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private Image img;
    private void Update()
    {
        img.rectTransform.sizeDelta = new Vector2(text.preferredWidth + text.fontSize / 2, img.rectTransform.sizeDelta.y);
    }
}
