/*
 * Vacuum skill that pulls weak mosquitoes into vacuum_trans while its buff lasts. The first use
 * starts the buff half a second later through vp_Timer. On each frame of the buff, Do_Update drops
 * targets that died or are no longer held and takes at most one new target while below
 * Special_Ability_2. It then drags every target toward the vacuum and swallows it on arrival.
 * target_list is shared by Do_Skill, Do_Update and Buff_End, and Buff_End releases every held
 * target.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_Swallow : Skill {
    List<Mosquito> target_list = new List<Mosquito>();

    public override void Do_Skill() {
        if (!Can_Use()) {
            return;
        }

        base.Do_Skill();

        // On a first use the delayed buff has not set Buff_Timer yet, so a fresh list starts; a
        // repeat use during the buff keeps the held targets.
        if (Buff_Timer <= 0) {
            target_list = new List<Mosquito>();
        }
    }

    public override void Do_Update() {
        base.Do_Update();

        if (Buff_Timer > 0) {
            // A target stays only while it is alive and while its stop_move_tag stays positive
            // after Be_Vacuum.
            for (int i = target_list.Count - 1; i >= 0; i--) {
                if (target_list [i].hp <= 0 || target_list [i].stop_move_tag <= 0) {
                    target_list.RemoveAt(i);
                }
            }

            if (target_list.Count < skill_power.Special_Ability_2) {
                Get_Target();
            }

            foreach (Mosquito mo in target_list) {
                Do_Drag(mo);
            }
        }
    }

    private void Get_Target() {
        Mosquito target_mosquito = null;
        float target_dis = float.PositiveInfinity;

        List<Mosquito> mosquito_list = Game_Manager.Ins().mosquito_list;
        int mc = mosquito_list.Count;
        for (int i = 0; i < mc; i++) {
            Mosquito mosquito = mosquito_list [i];
            if (mosquito != null) {
                // Candidates must be alive, have a dis above 30 and have hp under Special_Ability;
                // the one nearest the vacuum by squared distance wins.
                if (mosquito.hp > 0 && mosquito.dis > 30 && mosquito.hp < skill_power.Special_Ability) {
                    if (mosquito.stop_move_tag <= 0 && mosquito.mosquito_state != Define.Mosquito_State.Bite && mosquito.mosquito_state != Define.Mosquito_State.Fury) {
                        float dis_sqr = Math_Utils.Get_Dis_SQR(mosquito.transform.position, Game_Manager.Ins().vacuum_trans.position);
                        if (dis_sqr < target_dis) {
                            target_dis = dis_sqr;
                            target_mosquito = mosquito;
                        }
                    }
                }
            }
        }

        if (target_mosquito != null) {
            target_mosquito.Be_Vacuum();
            target_list.Add(target_mosquito);
        }
    }

    private void Do_Drag(Mosquito target) {
        // Weaker mosquitoes are pulled faster: Special_Ability 100 over hp 25 gives 4, unless
        // VACUUM_MAX_SPEED_FACTOR is lower. hp is positive here because Do_Update pruned dead
        // targets first.
        float rate = Mathf.Min(skill_power.Special_Ability / target.hp, Define.VACUUM_MAX_SPEED_FACTOR);
        float add = Define.VACUUM_DRAG_DIS_SPEED * Time.deltaTime * rate;
        // Moves dis toward 75 by one step, snapping to 75 when it is closer than a step.
        if (Mathf.Abs(target.dis - 75) < add) {
            target.dis = 75;
        }
        else {
            target.dis += add * Mathf.Sign(75 - target.dis);
        }

        Vector2 move_v2 = Game_Manager.Ins().vacuum_trans.position - target.transform.position;
        float dis = Math_Utils.Get_Dis(move_v2);
        float speed = Define.VACUUM_DRAG_SPEED * Time.deltaTime * rate;

        // The target is swallowed once the vacuum is within this frame's step, so it never
        // overshoots.
        if (dis <= speed) {
            target.Be_Swallow(skill_data.Index);
            Audio_Manager.Ins().play_se("Vacuum_Kill");
            Game_UI_Root.Ins().Vacuum_Swallow();
        }
        else {
            Vector3 move_v3 = target.transform.position;
            move_v3.x += move_v2.x / dis * speed;
            move_v3.y += move_v2.y / dis * speed;
            target.transform.position = move_v3;
        }
    }

    protected override void Buff_Start() {
        if (Buff_Timer > 0f) {
            Buff_Timer = skill_power.Last_Time;
        }
        else {
            // There is no timer or buff element until Real_Buff_Start runs half a second later,
            // while the vacuum sound and UI below start right away.
            vp_Timer.In(0.5f, Real_Buff_Start);
        }

        Audio_Manager.Ins().set_vacuum_se(true);
        Game_UI_Root.Ins().Set_Vacuum(true);
    }

    private void Real_Buff_Start() {
        Buff_Timer = skill_power.Last_Time;

        buff_ele = Game_UI_Root.Ins().Get_Buff_Element();
        buff_ele.Set_Skill(this);
    }

    /// <summary>
    /// Replaces the base Buff_End, so none of the shared Game_Manager factors are touched. Base
    /// Do_Update calls it only when Is_Last_Effect is set.
    /// </summary>
    public override void Buff_End() {
        foreach (Mosquito mo in target_list) {
            mo.Stop_Be_Vacuum();
        }

        if (buff_ele != null) Destroy(buff_ele.gameObject);
        buff_ele = null;

        Audio_Manager.Ins().set_vacuum_se(false);
        Game_UI_Root.Ins().Set_Vacuum(false);
    }
}
