/*
 * Applies a player skill after Can_Use passes. It runs the base effect, heals up to blood_limit
 * unless one-blood mode is on, sets a shield when one is given, and resets the portrait.
 */
using UnityEngine;

public class Skill_Player : Skill {
    public override void Do_Skill() {
        if (!Can_Use()) {
            return;
        }

        base.Do_Skill();

        if (skill_power.Recover_Hp != 0 && !Game_Manager.Is_One_Blood) {
            Game_Manager.Ins().blood += skill_power.Recover_Hp;
            if (Game_Manager.Ins().blood > Game_Manager.Ins().blood_limit) {
                Game_Manager.Ins().blood = Game_Manager.Ins().blood_limit;
            }
        }

        if (skill_power.Shield != 0) {
            Game_Manager.Ins().Set_Shield(skill_data, skill_power);
        }

        Game_UI_Root.Ins().potrait_mgr.Reset_Potrait();
    }
}
