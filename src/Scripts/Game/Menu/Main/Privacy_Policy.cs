/*
 * Shows the privacy text with a non-working agree button until the reader reaches the end. Start
 * sizes the text to its full preferred height and places it at the top. Update swaps in the
 * working agree button once bottom_tip has been hidden, as Scroll_Tip does on reaching the bottom.
 */
using UnityEngine.UI;
using UnityEngine;

public class Privacy_Policy : MonoBehaviour
{
    [SerializeField] private RectTransform view_rect;
    [SerializeField] private Text privacy_txt;
    [SerializeField] private GameObject top_tip;
    [SerializeField] private GameObject bottom_tip;

    [SerializeField] private GameObject fake_agree;
    [SerializeField] private GameObject true_agree;

    private void Start()
    {
        Vector2 _size = privacy_txt.rectTransform.rect.size;
        _size.y = privacy_txt.preferredHeight;
        privacy_txt.rectTransform.sizeDelta = _size;

        privacy_txt.rectTransform.localPosition = new Vector3(privacy_txt.rectTransform.localPosition.x, 0, 0);

        top_tip.SetActive(false);
        fake_agree.SetActive(true);
        true_agree.SetActive(false);
    }

    private void Update()
    {
        // The swap is never reversed, so scrolling back up keeps the working button.
        if(bottom_tip.activeSelf == false)
        {
            fake_agree.SetActive(false);
            true_agree.SetActive(true);
        }
    }
}
