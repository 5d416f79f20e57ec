/*
 * A yes/no popup that shows a title and description and runs the matching callback when a button
 * is clicked, then hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Check_Pop_Mgr : MonoBehaviour
{
	[SerializeField]
	private Text title_txt;

	[SerializeField]
	private Text des_txt;

	private Define.CallBack yes_callback;
	private Define.CallBack no_callback;


	public void Show(string title, string des, Define.CallBack yes_cb, Define.CallBack no_cb = null)
	{
		this.gameObject.SetActive(true);
		title_txt.text = title;
		des_txt.text = des;
		yes_callback = yes_cb;
		no_callback = no_cb;
	}

	public void Click_Yes()
	{
		if (yes_callback != null)
		{
			yes_callback();
			// Cleared after it runs so that another click cannot repeat it. no_callback stays
			// stored until the next Show replaces it.
			yes_callback = null;
		}
		this.gameObject.SetActive(false);
	}

	public void Click_No()
	{
		if (no_callback != null)
		{
			no_callback();
			no_callback = null;
		}
		this.gameObject.SetActive(false);
	}
}
