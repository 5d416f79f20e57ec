/*
 * Single-target skill that hits the live, moving, non-dodging mosquito with the largest dis. It
 * hits right away rather than through an effect callback. In blind mode, a mosquito counts only if
 * it overlaps a 2D collider. The effect is drawn on the target and sized from its dis, or drawn at
 * a random spot when there is no target.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_Point : Skill {
    public override void Do_Skill() {
        if (!Can_Use()) {
            return;
        }

        base.Do_Skill();

        Mosquito target_mosquito = null;
        // Starts at 0, so a mosquito needs a dis above zero to be chosen.
        float max_dis = 0;

        List<Mosquito> mosquito_list = Game_Manager.Ins().mosquito_list;
        int mc = mosquito_list.Count;
        for (int i = 0; i < mc; i++) {
            Mosquito mosquito = mosquito_list [i];
            if (mosquito != null) {
                if (mosquito.hp > 0)
                if (mosquito.stop_move_tag <= 0) {
                    if (skill_data.Is_Always_Hit || mosquito.mosquito_state != Define.Mosquito_State.Dodge) {
                        if (mosquito.dis > max_dis) {

                            if (Game_Manager.Is_Blind) {
                                Collider2D[] colliders = Physics2D.OverlapCircleAll(mosquito.transform.position, 0.01f);
                                if (colliders.Length > 0) {
                                    max_dis = mosquito.dis;
                                    target_mosquito = mosquito;
                                }
                            }
                            else {
                                max_dis = mosquito.dis;
                                target_mosquito = mosquito;
                            }

                        }
                    }
                }
            }
        }

        Vector3 targetPos;
        float ss = 100;
        if (target_mosquito != null) {
            targetPos = target_mosquito.transform.position;
            targetPos.z -= 3;

            Do_Something_At_Mosquito(target_mosquito);

            // Effect size grows with dis and caps at 100 before the scaling below: dis 55 gives 64
            // and dis 120 gives 100.
            ss = Mathf.Min(100, (target_mosquito.dis + 25) * 1 / 1.25f);
        }
        else {
            if (Game_Manager.Is_Blind) {
                targetPos = Game_Manager.Ins().collider.transform.position;
                targetPos.x += Random.Range(-100, 100);
                targetPos.y += Random.Range(-100, 100);
                targetPos.z = -3;
            }
            else {
                targetPos = new Vector3(Random.Range(-200, 200), Random.Range(-300, 300), -3);
            }

            // Without a target, the size is a random whole number from 50 to 99.
            ss = Random.Range(50, 100);
        }

        // Halves and scales the size, so the dis 55 example with Effect_Scale 1 ends at 32.
        ss *= 0.5f * skill_data.Effect_Scale;

        if (skill_data.Effect_Name.Length > 0) {
            if (skill_data.Is_Random_Ratate) {
                Game_Manager.Ins().Add_Effect(skill_data.Is_Break_Dark, targetPos, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(ss, ss, 1), skill_data.Effect_Name, skill_data, null);
            }
            else {
                Game_Manager.Ins().Add_Effect(skill_data.Is_Break_Dark, targetPos, Vector3.zero, new Vector3(ss, ss, 1), skill_data.Effect_Name, skill_data, null);
            }
        }

        base.Do_Attack();
    }
}
