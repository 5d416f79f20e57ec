using System.Collections.Generic;
using UnityEngine;

public class Cover_Mosquito : Mosquito
{
	private static List<string> UI_ani_list = new List<string> { "Normal_1", "Normal_2" };

	public void Do_Add()
	{
		ani_key = UI_ani_list[Random.Range(0, UI_ani_list.Count)];
		dis = 30f;
		close_speed = Random.Range(0.85f, 1.15f) * 30f;
		dodge_speed = Random.Range(0.85f, 1.15f) * 1200f;
		acceleration = dodge_speed * 7.5f;
		Set_Target();
		Vector2 a = target_pos;
		speed_v2 = a * dodge_speed / Math_Utils.Get_Dis(a);
		base.transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(-15, 15));
		base.transform.localScale = Vector3.zero;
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
		float num = dis * 0.75f;
		base.transform.localScale = new Vector3(num, num, 0f);
	}

	protected override void Do_Move()
	{
		Vector2 a = base.transform.localPosition;
		Vector2 vector = target_pos - a;
		float num = dodge_speed * Time.deltaTime;
		if (Math_Utils.Get_Dis_SQR(vector) <= num * num)
		{
			Set_Target();
			vector = target_pos - a;
		}
		float num2 = acceleration * Time.deltaTime;
		Vector2 a2 = vector * dodge_speed / Math_Utils.Get_Dis(vector);
		Vector2 a3 = a2 - speed_v2;
		if (Math_Utils.Get_Dis_SQR(a3) <= num2 * num2)
		{
			speed_v2 = a2;
		}
		else
		{
			a3 = a3 * num2 / Math_Utils.Get_Dis(a3);
			speed_v2 += a3;
		}
		Vector3 localPosition = a + speed_v2 * Time.deltaTime * (50f + dis) / 150f;
		localPosition.z = 200f - dis;
		base.transform.localPosition = localPosition;
	}

	public override void Dispel()
	{
		mosquito_state = Define.Mosquito_State.Leave;
		ani.Play(ani_key + "_fly");
		hung_dis = Random.Range(10f, dis);
		hung_timer = 3f - (dis - hung_dis) * 2f / close_speed;
		if (hung_timer < 0f)
		{
			hung_timer = 0f;
			hung_dis = 100f - 3f * close_speed / 2f;
		}
	}
}
