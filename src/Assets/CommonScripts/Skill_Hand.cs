/*
 * Resolves a bare-hand tap. It looks for living mosquitoes whose hit circle contains the click and
 * keeps the one with the largest dis. For a hit, it logs a TalkingData event, plays an attack
 * effect and sound, and deals damage. For a miss, it logs the event and plays an air effect. In
 * both cases it then plays the skill's own sound and, in blind mode, passes the tap to blind_eye.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_Hand : Skill {
    public override void Do_Skill() {
        Vector2 click_pos = Game_UI_Root.Ins().Get_Click_Pos();

        List<Mosquito> mosquito_list = Game_Manager.Ins().mosquito_list;
        int mc = mosquito_list.Count;
        Mosquito target_mosquito = null;
        for (int i = 0; i < mc; i++) {
            Mosquito mosquito = mosquito_list [i];
            if (mosquito != null) {
                if (mosquito.hp > 0) {
                    Vector2 v2 = mosquito.transform.localPosition;
                    v2 -= click_pos;
                    // The radius grows with dis and is scaled by Size as a percentage. With dis
                    // 100 and Size 100, it is (70 + 30) × 1 = 100, compared against the squared
                    // offset.
                    float hit_r = (mosquito.dis * 0.7f + 30) * mosquito.mosquito_data.Size / 100f;
                    if (Math_Utils.Get_Dis_SQR(v2) <= hit_r * hit_r) {
                        // When several circles overlap, the largest dis wins, and ties keep the
                        // earlier mosquito in the list.
                        if (target_mosquito == null || target_mosquito.dis < mosquito.dis) {
                            target_mosquito = mosquito;
                        }
                    }
                }
            }
        }

        if (target_mosquito != null) {
            Dictionary<string, object> dic_1 = new Dictionary<string, object>(){
                {"结果","点中"},
            };

            TalkingDataGA.OnEvent("空手点击", dic_1);

            Vector3 v2s3 = target_mosquito.transform.position;
            v2s3.z -= 3;

            // The size is capped at 50 × Effect_Scale. With dis 20, it is 45 / 1.25 = 36, halved
            // to 18. Any dis from 100 upward reaches the cap.
            float ss = Mathf.Min(100, (target_mosquito.dis + 25) * 1 / 1.25f) / 2 * skill_data.Effect_Scale;
            Game_Manager.Ins().Add_Effect(skill_data.Is_Break_Dark, v2s3, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(ss, ss, 1), "hand_attack");
            // The integer Random.Range gives 1 or 2.
            Audio_Manager.Ins().play_se("Hand_Hit_" + Random.Range(1, 3));
            Do_Something_At_Mosquito(target_mosquito);
        }
        else {
            Dictionary<string, object> dic_1 = new Dictionary<string, object>(){
                {"结果","点偏"},
            };

            TalkingDataGA.OnEvent("空手点击", dic_1);

            float ss = 50 * skill_data.Effect_Scale;
            Game_Manager.Ins().Add_Effect(skill_data.Is_Break_Dark, click_pos, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(ss, ss, 1), "hit_air");
            Audio_Manager.Ins().play_se("Hit_Air");
        }

        if (skill_data.Sound_Effect_Name.Length > 0) {
            Audio_Manager.Ins().play_se(skill_data.Sound_Effect_Name);
        }

        if (Game_Manager.Is_Blind) {
            Game_Manager.Ins().blind_eye.Tap_Pos(click_pos);
        }
    }

    protected override void Do_Something_At_Mosquito(Mosquito mo) {
        // RoundToInt rounds halves to the even number, so 4.5 becomes 4.
        int damage = Mathf.RoundToInt(Game_Manager.Strength_Factor * Game_Manager.Ins().Tap_Factor);
        mo.Be_Hit(damage, skill_data.Index);
    }
}
