/*
 * Skill that hits every live mosquito at once, skipping dodging ones unless Is_Always_Hit is set.
 * Do_Skill checks Can_Use, runs the base use and shows extra visuals for a few skill indexes. It
 * then either spawns the effect with Do_Attack as its callback or, when there is no effect name,
 * calls Do_Attack directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_All : Skill {
    public override void Do_Skill() {
        if (!Can_Use()) {
            return;
        }

        base.Do_Skill();

        // Only these three indexes get extra visuals; any other index passes through the switch
        // unchanged.
        switch (skill_data.Index) {
            case "Scent_Bag":
                Particle_Manager.Ins().Show_Scent_Bag();
                break;

            case "Dry_Ice":
                Particle_Manager.Ins().Show_Cold_Wind();
                break;

            case "Gas_Tank":
                Game_UI_Root.Ins().Active_Gas_Bomb();
                break;
        }

        if (skill_data.Effect_Name.Length > 0) {
            // Effect size is 50 times Effect_Scale, so a scale of 1.2 gives 60.
            float ss = 50 * skill_data.Effect_Scale;

            if (skill_data.Is_Effect_Down) {
                Game_Manager.Ins().Add_Bottom_Effect(skill_data.Is_Break_Dark, Vector3.zero, new Vector3(ss, ss, 1), skill_data.Effect_Name, skill_data, null, new Define.CallBack(Do_Attack));
            }
            else {
                if (skill_data.Is_Random_Ratate) {
                    Game_Manager.Ins().Add_Effect(skill_data.Is_Break_Dark, new Vector3(0, 200, -3), new Vector3(0, 0, Random.Range(0, 360)), new Vector3(ss, ss, 1), skill_data.Effect_Name, skill_data, null, new Define.CallBack(Do_Attack));
                }
                else {
                    Game_Manager.Ins().Add_Effect(skill_data.Is_Break_Dark, new Vector3(0, 200, -3), Vector3.zero, new Vector3(ss, ss, 1), skill_data.Effect_Name, skill_data, null, new Define.CallBack(Do_Attack));
                }
            }
        }
        else {
            Do_Attack();
        }
    }
	
	protected override void Do_Attack () {
		base.Do_Attack ();
		
        List<Mosquito> mosquito_list = Game_Manager.Ins().mosquito_list;
        // Targets are gathered before any is hit, so the scan over mosquito_list finishes before
        // Do_Something_At_Mosquito runs.
        List<Mosquito> target_list = new List<Mosquito>();

        int mc = mosquito_list.Count;
        foreach (Mosquito mosquito in mosquito_list) {
            if (mosquito != null) {

                if (mosquito.hp > 0) {

                    if (skill_data.Is_Always_Hit || mosquito.mosquito_state != Define.Mosquito_State.Dodge) {
                        target_list.Add(mosquito);
                    }
                }
            }
        }

        foreach (Mosquito mosquito in target_list) {
            Do_Something_At_Mosquito(mosquito);
        }
	}
}
