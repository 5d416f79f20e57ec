/*
 * Area skill that aims at the densest cluster of live mosquitoes and then hits every mosquito
 * within Radius of that point. Do_Skill tests pairs of mosquitoes against Radius and keeps, per
 * mosquito, a summed position and a count. It divides the sum by the count for one of the
 * highest-counting mosquitoes to get target_pos. Do_Attack, run directly or later as the effect's
 * callback, reads that stored target_pos. In blind mode, only mosquitoes that overlap some 2D
 * collider count when aiming.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_Area : Skill {
    private Vector3 target_pos;
    /// <summary>
    /// Per mosquito, the sum of positions added by record_point; divided by the matching count_dic
    /// entry, it gives an average point.
    /// </summary>
    private Dictionary<Mosquito, Vector3> total_v2_dic = new Dictionary<Mosquito, Vector3>();
    private Dictionary<Mosquito, int> count_dic = new Dictionary<Mosquito, int>();

    /// <summary>
    /// Updates the sum and count of both members of one close pair.
    /// </summary>
    private void record_point(Mosquito m1, Mosquito m2) {

        if (total_v2_dic.ContainsKey(m1)) {
            total_v2_dic [m1] += m2.transform.position;
            count_dic [m1] ++;
        }
        else {
            total_v2_dic.Add(m1, m1.transform.position);
            count_dic.Add(m1, 1);
        }

        if (total_v2_dic.ContainsKey(m2)) {
            total_v2_dic [m2] += m1.transform.position;
            count_dic [m2] ++;
        }
        else {
            total_v2_dic.Add(m2, m1.transform.position);
            count_dic.Add(m2, 1);
        }
    }

    public override void Do_Skill() {
        if (!Can_Use()) {
            return;
        }

        base.Do_Skill();

        // Squared radius, so distances are compared without square roots.
        float r2 = skill_power.Radius * skill_power.Radius;

        // Cleared on each use so that sums and counts from earlier uses don't carry over.
        total_v2_dic.Clear();
        count_dic.Clear();

        List<Mosquito> ml;
        if (Game_Manager.Is_Blind) {
            ml = new List<Mosquito>();
            foreach (Mosquito m1 in Game_Manager.Ins().mosquito_list) {
                if (m1 != null) {
                    if (m1.hp > 0) {
                        // A tiny circle test at the mosquito's position keeps only mosquitoes that
                        // lie on a collider.
                        Collider2D[] colliders = Physics2D.OverlapCircleAll(m1.transform.position, 0.01f);
                        if (colliders.Length > 0) {
                            ml.Add(m1);
                        }
                    }
                }
            }
        }
        else {
            ml = Game_Manager.Ins().mosquito_list;
        }


        int mc = ml.Count;
        for (int i = 0; i < mc; i++) {
            Mosquito m1 = ml [i];
            if (m1 != null) {
                if (m1.hp > 0) {
                    // j starts at i, so each mosquito is also tested against itself and each pair
                    // is tested once.
                    for (int j = i; j < mc; j++) {
                        Mosquito m2 = ml [j];
                        if (m2 != null) {
                            if (m2.hp > 0) {
                                if (Math_Utils.Get_Dis_SQR(m1.transform.position, m2.transform.position) <= r2) {
                                    record_point(m1, m2);
                                }
                            }
                        }
                    }
                }
            }
        }

        int max_count = 0;
        List<Mosquito> pos_mosquito_list = new List<Mosquito>();
        // Keeps every mosquito tied for the highest count; one of them is picked at random below.
        foreach (KeyValuePair<Mosquito, int> var in count_dic) {
            if (var.Value > max_count) {
                pos_mosquito_list.Clear();
                pos_mosquito_list.Add(var.Key);
                max_count = var.Value;
            }
            else if (var.Value == max_count && max_count > 0) {
                pos_mosquito_list.Add(var.Key);
            }
        }

        if (pos_mosquito_list.Count > 0) {

            Mosquito target_mosquito = pos_mosquito_list [Random.Range(0, pos_mosquito_list.Count)];
            // Average of the recorded positions: a sum of (400, 200) over a count of 4 gives (100,
            // 50). z is then forced to -3.
            target_pos = total_v2_dic [target_mosquito] / count_dic [target_mosquito];
            target_pos.z = -3;
        }
        else {
            // Reached only when nothing was recorded. Blind mode aims near the collider's
            // position; otherwise the point is anywhere in a fixed area.
            if (Game_Manager.Is_Blind) {
                target_pos = Game_Manager.Ins().collider.transform.position;
                target_pos.x += Random.Range(-100, 100);
                target_pos.y += Random.Range(-100, 100);
                target_pos.z = -3;
            }
            else {
                target_pos = new Vector3(Random.Range(-200, 200), Random.Range(-300, 300), -3);
            }
        }

        if (skill_data.Effect_Name.Length > 0) {
            float ss = 50 * skill_data.Effect_Scale;
            if (skill_data.Auto_Scale) {
                // Auto_Scale sizes the effect to the radius, so Radius 100 halves it.
                ss *= skill_power.Radius / 200;
            }

            if (skill_data.Is_Random_Ratate) {
                Game_Manager.Ins().Add_Effect(skill_data.Is_Break_Dark, target_pos, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(ss, ss, 1), skill_data.Effect_Name, skill_data, null, new Define.CallBack(Do_Attack));
            }
            else {
                Game_Manager.Ins().Add_Effect(skill_data.Is_Break_Dark, target_pos, Vector3.zero, new Vector3(ss, ss, 1), skill_data.Effect_Name, skill_data, null, new Define.CallBack(Do_Attack));
            }
        }
        else {
            Do_Attack();
        }
    }
	
	/// <summary>
	/// Tests every mosquito in the list, not only those used for aiming, and compares the squared
	/// x,y distance from target_pos with the squared Radius.
	/// </summary>
	protected override void Do_Attack () {
		base.Do_Attack ();
		
        List<Mosquito> mosquito_list = Game_Manager.Ins().mosquito_list;
        int mc = mosquito_list.Count;
        for (int i = 0; i < mc; i++) {
            Mosquito mosquito = mosquito_list [i];
            if (mosquito != null) {

                if (skill_data.Is_Always_Hit || mosquito.mosquito_state != Define.Mosquito_State.Dodge) {
                    Vector2 v2 = mosquito.transform.localPosition;
                    v2.x -= target_pos.x;
                    v2.y -= target_pos.y;
                    if (Math_Utils.Get_Dis_SQR(v2) <= skill_power.Radius * skill_power.Radius) {
                        Do_Something_At_Mosquito(mosquito);
                    }
                }
            }
        }
	}
}
