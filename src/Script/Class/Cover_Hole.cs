/*
 * Covers everything except a margin around one button, using four rectangles. Top and bottom
 * covers are 1800x2000 blocks stacked above and below the button. Left and right covers are
 * 1800-wide strips exactly as tall as the hole, filling the gap beside it.
 */
using UnityEngine;

public class Cover_Hole : MonoBehaviour
{
	[SerializeField]
	private RectTransform top_cover_trans;

	[SerializeField]
	private RectTransform left_cover_trans;

	[SerializeField]
	private RectTransform right_cover_trans;

	[SerializeField]
	private RectTransform bottom_cover_trans;

	public void make_a_hole_for_button(RectTransform btn_trans)
	{
		float margin = 20f;
		Vector2 sizeDelta = btn_trans.sizeDelta;
		Vector2 hole_size = sizeDelta;
		hole_size.x += margin;
		hole_size.y += margin;
		top_cover_trans.sizeDelta = new Vector2(1800f, 2000f);
		// The term (0.5 - pivot) * size moves from the pivot to the button's center. For example,
		// pivot (0,0) at (100,200) with size 200x100 gives center (200,250), and top cover center
		// y = 200+1000+50+50+10 = 1310, so its bottom edge sits at 310, margin/2 above the button.
		top_cover_trans.position = new Vector2(btn_trans.position.x + (0.5f - btn_trans.pivot.x) * sizeDelta.x, btn_trans.position.y + 1000f + sizeDelta.y / 2f + (0.5f - btn_trans.pivot.y) * sizeDelta.y + margin / 2f);
		bottom_cover_trans.sizeDelta = new Vector2(1800f, 2000f);
		bottom_cover_trans.position = new Vector2(btn_trans.position.x + (0.5f - btn_trans.pivot.x) * sizeDelta.x, btn_trans.position.y - 1000f - sizeDelta.y / 2f + (0.5f - btn_trans.pivot.y) * sizeDelta.y - margin / 2f);
		left_cover_trans.sizeDelta = new Vector2(1800f, hole_size.y);
		left_cover_trans.position = new Vector2(btn_trans.position.x - 900f - sizeDelta.x / 2f + (0.5f - btn_trans.pivot.x) * sizeDelta.x - margin / 2f, btn_trans.position.y + (0.5f - btn_trans.pivot.y) * sizeDelta.y);
		right_cover_trans.sizeDelta = new Vector2(1800f, hole_size.y);
		right_cover_trans.position = new Vector2(btn_trans.position.x + 900f + sizeDelta.x / 2f + (0.5f - btn_trans.pivot.x) * sizeDelta.x + margin / 2f, btn_trans.position.y + (0.5f - btn_trans.pivot.y) * sizeDelta.y);
	}
}
