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
		float num = 20f;
		Vector2 sizeDelta = btn_trans.sizeDelta;
		Vector2 vector = sizeDelta;
		vector.x += num;
		vector.y += num;
		top_cover_trans.sizeDelta = new Vector2(1800f, 2000f);
		top_cover_trans.position = new Vector2(btn_trans.position.x + (0.5f - btn_trans.pivot.x) * sizeDelta.x, btn_trans.position.y + 1000f + sizeDelta.y / 2f + (0.5f - btn_trans.pivot.y) * sizeDelta.y + num / 2f);
		bottom_cover_trans.sizeDelta = new Vector2(1800f, 2000f);
		bottom_cover_trans.position = new Vector2(btn_trans.position.x + (0.5f - btn_trans.pivot.x) * sizeDelta.x, btn_trans.position.y - 1000f - sizeDelta.y / 2f + (0.5f - btn_trans.pivot.y) * sizeDelta.y - num / 2f);
		left_cover_trans.sizeDelta = new Vector2(1800f, vector.y);
		left_cover_trans.position = new Vector2(btn_trans.position.x - 900f - sizeDelta.x / 2f + (0.5f - btn_trans.pivot.x) * sizeDelta.x - num / 2f, btn_trans.position.y + (0.5f - btn_trans.pivot.y) * sizeDelta.y);
		right_cover_trans.sizeDelta = new Vector2(1800f, vector.y);
		right_cover_trans.position = new Vector2(btn_trans.position.x + 900f + sizeDelta.x / 2f + (0.5f - btn_trans.pivot.x) * sizeDelta.x + num / 2f, btn_trans.position.y + (0.5f - btn_trans.pivot.y) * sizeDelta.y);
	}
}
