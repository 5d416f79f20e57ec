/*
 * Shows a skill's icon with a cover whose fill shrinks as Buff_Timer grows toward Last_Time.
 * Set_Skill must run before Do_Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class Buff_Element : MonoBehaviour
{
	[SerializeField]
	private Image rank_img;

	[SerializeField]
	private Image icon_img;

	[SerializeField]
	private Image cover_img;

	private Skill skill;

	public void Set_Skill(Skill s)
	{
		skill = s;
		Rule.Skill_Data skill_data = skill.skill_data;
		rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
		icon_img.sprite = Texture_Manager.Ins().Skill_Icon[skill_data.UI_Key];
	}

	public void Do_Update()
	{
		// For example, Buff_Timer 3 with Last_Time 10 gives a fill of 0.7.
		cover_img.fillAmount = 1f - skill.Buff_Timer / skill.skill_power.Last_Time;
	}
}
