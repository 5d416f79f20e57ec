/*
 * Drives a wandering eye sprite: the owner calls Init once and then Do_Update every frame. Each
 * update counts down the bite timer, steers the eye toward a target point under capped
 * acceleration, and starts a shrink toward scale 180 once no awake buff is active. Be_Bite,
 * Tap_Pos and Energy_Drink change the target, speed, scale or animation from outside. Ani_End
 * picks which Blind_Close state plays next.
 */
using DG.Tweening;
using UnityEngine;

public class Blind_Eye : MonoBehaviour
{
	[SerializeField]
	private Animator ani;

	private Vector2 target_pos;

	private Vector2 speed_v2;

	private float dodge_speed = 150f;

	private float acceleration = 1500f;

	/// <summary>
	/// Seconds left in the bitten state; it counts down in Do_Update and can dip slightly below
	/// zero.
	/// </summary>
	private float bite_timer;

	/// <summary>
	/// A latch that lets Do_Scale start its shrink tween only once, until Energy_Drink clears it.
	/// </summary>
	private bool is_shrink;

	public void Init()
	{
		target_pos = Vector2.zero;
		speed_v2 = Vector2.zero;
	}

	public void Do_Update()
	{
		if (bite_timer > 0f)
		{
			bite_timer -= Time.deltaTime;
		}
		Do_Move();
		Do_Scale();
	}

	public void Ani_End()
	{
		// While the eye is bitten or an awake buff is active, state 1 always replays. Otherwise
		// the exclusive upper bound of Random.Range picks one of states 1 to 5.
		if (bite_timer > 0f || Game_Manager.Ins().Awake_Buff_Count > 0)
		{
			ani.Play("Blind_Close_1", 0, 0f);
			return;
		}
		int close_index = Random.Range(1, 6);
		string stateName = "Blind_Close_" + close_index;
		ani.Play(stateName, 0, 0f);
	}

	public void Be_Bite(Vector2 pos)
	{
		// Only ever lengthens the timer, so a longer remaining time is kept.
		if (bite_timer < Define.BITE_AWAKE_TIME)
		{
			bite_timer = Define.BITE_AWAKE_TIME;
		}
		if (Game_Manager.Ins().Awake_Buff_Count <= 0)
		{
			is_shrink = true;
			// Stops any running tween where it stands before snapping to 220, so the new shrink
			// runs alone.
			transform.DOKill(complete: false);
			transform.localScale = new Vector3(220f, 220f, 1f);
			transform.DOScale(180f, 3f);
		}
		dodge_speed = 1500f;
		ani.Play("Blind_Close_1", 0, 0f);
		target_pos = pos;
		speed_v2 = Vector2.zero;
	}

	public void Energy_Drink()
	{
		if (Game_Manager.Is_Blind)
		{
			transform.DOKill(complete: false);
			transform.localScale = new Vector3(220f, 220f, 1f);
			is_shrink = false;
			ani.Play("Blind_Close_1", 0, 0f);
		}
	}

	private void Do_Scale()
	{
		if (Game_Manager.Ins().Awake_Buff_Count <= 0 && !is_shrink)
		{
			is_shrink = true;
			transform.DOScale(180f, 3f);
		}
	}

	private void Do_Move()
	{
		Vector2 origin_v2 = transform.position;
		Vector2 direction = target_pos - origin_v2;
		float move_distance = dodge_speed * Time.deltaTime;
		// A target outside the area, or one reachable within this frame's travel, is swapped for a
		// random point and the speed drops to 100. The current velocity carries on unchanged for
		// this frame.
		if (!Is_In_Save_Area() || Math_Utils.Get_Dis_SQR(direction) <= move_distance * move_distance)
		{
			Set_Target();
			direction = target_pos - origin_v2;
			dodge_speed = 100f;
		}
		else
		{
			// Steers toward a velocity of length dodge_speed aimed at the target, changing
			// velocity by at most acceleration times deltaTime. At 1500 and a 0.02 s frame, that
			// is 30 units per second of change per frame.
			float acceleration_value = acceleration * Time.deltaTime;
			Vector2 expect_v2 = direction * dodge_speed / Math_Utils.Get_Dis(direction);
			Vector2 expect_acc = expect_v2 - speed_v2;
			if (Math_Utils.Get_Dis_SQR(expect_acc) <= acceleration_value * acceleration_value)
			{
				speed_v2 = expect_v2;
			}
			else
			{
				expect_acc = expect_acc * acceleration_value / Math_Utils.Get_Dis(expect_acc);
				speed_v2 += expect_acc;
			}
		}
		Vector3 position = origin_v2 + speed_v2 * Time.deltaTime;
		transform.position = position;
	}

	private void Set_Target()
	{
		target_pos = new Vector2(Random.Range(Define.SAVE_AREA.xMin, Define.SAVE_AREA.xMax), Random.Range(Define.SAVE_AREA.yMin, Define.SAVE_AREA.yMax));
	}

	/// <summary>
	/// If the tap lies outside the area, the next Do_Move replaces it with a random point.
	/// </summary>
	public void Tap_Pos(Vector2 pos)
	{
		target_pos = pos;
		dodge_speed = 500f;
	}

	/// <summary>
	/// Tests the target rather than the eye's own position: x against CREATE_AREA and y against
	/// SAVE_AREA.
	/// </summary>
	private bool Is_In_Save_Area()
	{
		if (target_pos.x < Define.CREATE_AREA.xMin || target_pos.x > Define.CREATE_AREA.xMax)
		{
			return false;
		}
		if (target_pos.y < Define.SAVE_AREA.yMin || target_pos.y > Define.SAVE_AREA.yMax)
		{
			return false;
		}
		return true;
	}
}
