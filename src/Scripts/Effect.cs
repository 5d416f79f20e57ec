/*
 * Base class for animated effects. Do_Effect stores the skill data and callbacks and plays an
 * animator state, and Update_Position keeps a following effect on its mosquito. Effect_End hands
 * the effect back to Game_Manager and runs the end callback. Do_Event, Do_Shake_Screen and
 * Do_Light_On act only when their stored callbacks or skill data allow it.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
	[HideInInspector]
	public int in_list_id;

	[SerializeField]
	protected Animator ani;

	[SerializeField]
	protected SpriteRenderer sp;

	protected Define.CallBack end_callback;

	protected Define.CallBack[] event_callback_list;

	protected Rule.Skill_Data skill_data;

	protected Mosquito mos_target;

	protected float scale_f;

	public virtual void Do_Effect(string name, Rule.Skill_Data sk = null, Define.CallBack cb = null, params Define.CallBack[] event_list)
	{
		skill_data = sk;
		end_callback = cb;
		event_callback_list = event_list;
		ani.Play(name);
	}

	public virtual void Set_Follow_Target(Mosquito mos, float scale)
	{
		mos_target = mos;
		scale_f = scale;
	}

	public virtual void Update_Position()
	{
		if (mos_target != null)
		{
			// Once the target's hp reaches zero, the effect ends itself instead of following.
			if (mos_target.hp > 0f)
			{
				transform.position = mos_target.transform.position;
				transform.localScale = mos_target.transform.localScale * scale_f;
			}
			else
			{
				Effect_End();
			}
		}
	}

	public virtual void Effect_End()
	{
		mos_target = null;
		Game_Manager.Ins().Kill_Effect(this);
		sp.enabled = true;
		sp.color = Color.white;
		// The callback runs after Kill_Effect and is then cleared, so a repeat call does not fire
		// it again.
		if (end_callback != null)
		{
			end_callback();
			end_callback = null;
		}
	}

	public virtual void Do_Event(int event_index)
	{
		// Each event fires at most once per Do_Effect; an index past the end of the array is
		// ignored.
		if (event_callback_list.Length > event_index && event_callback_list[event_index] != null)
		{
			event_callback_list[event_index]();
			event_callback_list[event_index] = null;
		}
	}

	public virtual void Do_Shake_Screen()
	{
		if (skill_data != null && skill_data.Shake_Screen)
		{
			Camera_Manager.Ins().Shake_Screen(1f, 40f, 20);
		}
	}

	public virtual void Do_Light_On()
	{
		if (skill_data != null && skill_data.Light_Effect_Name.Length > 0)
		{
			// The light's size follows the effect's x scale; for example, scale 2 with a
			// Light_Effect_Scale of 1.5 gives 3.
			float d = transform.localScale.x * skill_data.Light_Effect_Scale;
			Vector3 scale = new Vector3(d, d, 1f);
			Game_Manager.Ins().Add_Light_Effect(transform.position, Vector3.zero, scale, skill_data.Light_Effect_Name);
		}
	}

	public void Stop_Effect()
	{
		// Speed 0 freezes the animator on its current frame until Resume_Effect sets it back to 1.
		ani.speed = 0f;
	}

	public void Resume_Effect()
	{
		ani.speed = 1f;
	}
}
