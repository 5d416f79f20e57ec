/*
 * Animates a decorative mosquito in local space that flies toward and away from the viewer, using
 * dis as its depth. Do_Add sets random speeds, a target and the Come state. Do_Update then grows
 * dis until it reaches 100, when Dispel switches to Leave with a random retreat depth; Hung waits
 * out a timer and the cycle returns to Come. Scale, z position and per-frame travel all follow
 * dis.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cover_Mosquito : Mosquito
{
	private static List<string> UI_ani_list = new List<string> { "Normal_1", "Normal_2" };

	public void Do_Add()
	{
		ani_key = UI_ani_list[Random.Range(0, UI_ani_list.Count)];
		dis = 30f;
		// Speeds vary by up to 15 percent either way: close_speed runs from 25.5 to 34.5 and
		// dodge_speed from 1020 to 1380.
		close_speed = Random.Range(0.85f, 1.15f) * 30f;
		dodge_speed = Random.Range(0.85f, 1.15f) * 1200f;
		acceleration = dodge_speed * Define.ACCELERATE_FACTOR;
		Set_Target();
		// The starting velocity points from the local origin toward the first target at full
		// dodge_speed.
		speed_v2 = target_pos * dodge_speed / Math_Utils.Get_Dis(target_pos);
		// The integer Random.Range excludes its upper bound, so the tilt is -15 to 14 degrees.
		transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(-15, 15));
		// Stays zero until the first Do_Scale sets it from dis.
		transform.localScale = Vector3.zero;
		sp.flipX = Random.Range(0, 2) == 0;
		sp.color = Color.white;
		ani.Play(ani_key + "_fly");
		mosquito_state = Define.Mosquito_State.Come;
	}

	protected override void Set_Target()
	{
		target_pos = new Vector2(Random.Range(-150, 150), Random.Range(0, 400));
	}

	public override void Do_Update()
	{
		switch (mosquito_state)
		{
		case Define.Mosquito_State.Come:
			dis += close_speed * Time.deltaTime;
			if (dis >= 100f)
			{
				Dispel();
			}
			Do_Scale();
			Do_Rotate();
			Do_Move();
			break;
		case Define.Mosquito_State.Leave:
			dis -= close_speed * Time.deltaTime;
			if (dis < hung_dis)
			{
				mosquito_state = Define.Mosquito_State.Hung;
				dis = hung_dis;
			}
			Do_Scale();
			Do_Rotate();
			Do_Move();
			break;
		case Define.Mosquito_State.Hung:
			hung_timer -= Time.deltaTime;
			if (hung_timer <= 0f)
			{
				mosquito_state = Define.Mosquito_State.Come;
			}
			Do_Scale();
			Do_Rotate();
			Do_Move();
			break;
		}
	}

	protected override void Do_Scale()
	{
		// A dis of 30 gives scale 22.5, and a dis of 100 gives 75.
		float new_scale = dis * 0.75f;
		transform.localScale = new Vector3(new_scale, new_scale, 0f);
	}

	protected override void Do_Move()
	{
		Vector2 origin_v2 = transform.localPosition;
		Vector2 direction = target_pos - origin_v2;
		float move_distance = dodge_speed * Time.deltaTime;
		if (Math_Utils.Get_Dis_SQR(direction) <= move_distance * move_distance)
		{
			Set_Target();
			direction = target_pos - origin_v2;
		}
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
		// Travel shrinks with depth: the factor (50 + dis) / 150 is 0.4 at dis 10 and 1 at dis
		// 100. Setting z to 200 - dis brings the mosquito forward as dis grows.
		Vector3 final_v3 = origin_v2 + speed_v2 * Time.deltaTime * (50f + dis) / 150f;
		final_v3.z = 200f - dis;
		transform.localPosition = final_v3;
	}

	public override void Dispel()
	{
		mosquito_state = Define.Mosquito_State.Leave;
		ani.Play(ani_key + "_fly");
		hung_dis = Random.Range(10f, dis);
		// For example, with dis 100 and close_speed 30, a hung_dis of 85 gives 3 - 15*2/30 = 2 s.
		// A hung_dis of 40 gives -1, so the timer clamps to 0 and hung_dis becomes 100 - 45 = 55.
		hung_timer = 3f - (dis - hung_dis) * 2f / close_speed;
		if (hung_timer < 0f)
		{
			hung_timer = 0f;
			hung_dis = 100f - 3f * close_speed / 2f;
		}
	}
}
