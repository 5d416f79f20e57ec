/*
 * Base behaviour for a limited-use item skill. It holds the skill's data and level power, counts
 * the uses left, runs a cooldown and, for lasting skills, runs a timed buff that changes shared
 * multipliers and counters on Game_Manager. On_Begin must run first, because every other method
 * reads skill_data and skill_power. Do_Skill spends a use, starts the cooldown and calls
 * Buff_Start. Do_Update ticks both timers each frame and calls Buff_End when the buff runs out,
 * and Buff_End undoes what Buff_Start applied. Subclasses override Do_Skill to choose targets and
 * Do_Attack to hit them.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class Skill : MonoBehaviour {
    [HideInInspector]
    public int equip_count;
    [HideInInspector]
    public int equip_limit;
    [HideInInspector]
    public Rule.Skill_Data skill_data;
    protected int skill_lv;
    [HideInInspector]
    public Rule.Skill_Lv_Power skill_power;
    [HideInInspector]
    public float CD_Timer = 0;
    [HideInInspector]
    public float Buff_Timer = 0f;
    protected Buff_Element buff_ele;

    // Start is called before the first frame update
    private void Start() {

    }

    /// <summary>
    /// Lengthens the remaining cooldown but never past the full Use_Delay: delay 10, timer 8 and
    /// value 5 give 10. Skills with no delay are left alone.
    /// </summary>
    public virtual void Add_CD(float value) {
        if (skill_data.Use_Delay > 0f) {
            CD_Timer = Mathf.Min(skill_data.Use_Delay, CD_Timer + value);
        }
    }
    public virtual void Reset_CD() {
        CD_Timer = 0f;
    }
    public virtual void On_Begin(Rule.Skill_Data sd) {
        skill_data = sd;

        // Endless mode uses one fixed level; otherwise the player's saved level for this skill
        // index is used.
        if (Game_Manager.Is_Endless) {
            skill_lv = Define.ENDLESS_SKILL_LEVEL;
        }
        else {
            skill_lv = Game_Data.Ins().Skill_Lv [sd.Index];
        }


        // skill_lv must be a valid index into Level_Power.
        skill_power = sd.Level_Power [skill_lv];


        // Endless mode starts with no uses, the tutorial with exactly one, and normal play with
        // the stored amount.
        if (Game_Manager.Is_Endless) {
            equip_count = 0;
        }
        else if (Game_Manager.Is_Tutorial) {
            equip_count = 1;
        }
        else {
            equip_count = Game_Data.Ins().Skill_Storage [skill_data.Index];
        }

        equip_limit = equip_count;
    }

    public virtual bool Can_Use() {
        if (equip_count <= 0)
            return false;

        // The cooldown blocks use only for skills that have a Use_Delay.
        if (skill_data.Use_Delay > 0f && CD_Timer > 0)
            return false;

        return true;
    }

    /// <summary>
    /// This method does not check Can_Use itself; the subclasses call Can_Use before calling it.
    /// </summary>
    public virtual void Do_Skill() {
        if (!Game_Manager.Is_Tutorial) {
            // A use is spent only when the roll exceeds Skill_Save_Factor, so a factor of 0.25
            // spends about three uses in four. In endless mode the stored count is left untouched.
            if (Random.Range(0f, 1f) > Game_Manager.Ins().Skill_Save_Factor) {
                if (!Game_Manager.Is_Endless) {
                    Game_Data.Ins().Skill_Storage [skill_data.Index]--;
                }
                equip_count--;
            }

            Dictionary<string, object> dic_1 = new Dictionary<string, object>(){
                {"道具类型",LocalizationManager.GetTermTranslation(skill_data.Index)},
            };

            TalkingDataGA.OnEvent("新道具使用", dic_1);

            // Counted on every use, including uses that the save roll did not spend.
            Game_Manager.Ins().Item_Consume [skill_data.Index]++;
        }
        else {
            // In the tutorial nothing is spent, and using the skill during one of the forced-use
            // steps moves the tutorial on.
            if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Force_Use || Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Force_Use_1 || Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Force_Use_2) {
                Game_Manager.Ins().Tutorial_Go_Next();
            }
        }

        if (skill_data.Use_Delay > 0f) {
            CD_Timer = skill_data.Use_Delay;
        }


        if (skill_data.Sound_Effect_Name.Length > 0) {
            Audio_Manager.Ins().play_se(skill_data.Sound_Effect_Name);
        }

        Buff_Start();
    }

    public virtual void Do_Update() {
        if (CD_Timer > 0f) {
            // The cooldown runs faster as Skill_CD_Factor or Agile_Factor grow; the buff timer
            // below counts down in plain time.
            CD_Timer -= Time.deltaTime * Game_Manager.Ins().Skill_CD_Factor * Game_Manager.Agile_Factor;
        }

        if (Buff_Timer > 0f) {
            Buff_Timer -= Time.deltaTime;

            if (Buff_Timer <= 0f) {
                if (skill_data.Is_Last_Effect) {
                    Buff_End();
                }
            }

            // Buff_End sets buff_ele to null, so this check skips the element on the frame the
            // buff ends.
            if (buff_ele != null) {
                buff_ele.Do_Update();
            }
        }
    }

    /// <summary>
    /// Applies this skill's damage and status effects to one mosquito. With no damage, is_hit stays
    /// true, so slow, poison and dispel still apply. They are skipped if Be_Hit reports a miss or
    /// the mosquito's hp is gone.
    /// </summary>
    protected virtual void Do_Something_At_Mosquito(Mosquito mo) {
        bool is_hit = true;
        if (skill_power.Damage > 0) {
            is_hit = mo.Be_Hit(skill_power.Damage, skill_data.Index);
        }

        if (is_hit) {

            if (mo.hp > 0) {
                if (skill_power.Slow != 0) {
                    mo.Add_Slow_Buff(skill_data, skill_power);
                }

                if (skill_power.Posion != 0) {
                    mo.Add_Poison_Buff(skill_data, skill_power);
                }

                if (skill_data.Can_Dispel) {
                    mo.Dispel();
                }
            }
        }
    }

    /// <summary>
    /// Lasting effects are applied to Game_Manager only for Is_Last_Effect skills.
    /// </summary>
    protected virtual void Buff_Start() {
        if (skill_data.Is_Last_Effect) {
            // Using the skill again while the buff runs only resets the timer, so one skill never
            // applies its effects twice.
            if (Buff_Timer > 0f) {
                Buff_Timer = skill_power.Last_Time;
                return;
            }

            bool has_effect = false;

            if (skill_power.Slow != 0) {
                has_effect = true;

                // The factor is multiplied rather than set, so buffs from several skills combine.
                // Slow 0.3 scales speed by 0.7, and Buff_End divides by 0.7 again.
                Game_Manager.Ins().Speed_Factor *= (1 - skill_power.Slow);
            }

            if (skill_power.Posion != 0) {
                has_effect = true;

                // Poison strength is kept per skill index and overwrites any earlier value.
                if (Game_Manager.Ins().Posion.ContainsKey(skill_data.Index)) {
                    Game_Manager.Ins().Posion [skill_data.Index] = skill_power.Posion;
                }
                else {
                    Game_Manager.Ins().Posion.Add(skill_data.Index, skill_power.Posion);
                }
            }

            if (skill_data.Can_Dispel) {
                has_effect = true;

                Game_Manager.Ins().Dispel_Buff_Count++;
            }

            if (skill_data.Can_Awake) {
                has_effect = true;

                Game_Manager.Ins().Awake_Buff_Count++;

                Game_Manager.Ins().blind_eye.Energy_Drink();

                Game_UI_Root.Ins().Sleepy_End();
            }

            if (skill_power.Tap_Damage != 0) {
                has_effect = true;

                Game_Manager.Ins().Tap_Factor *= (1 + skill_power.Tap_Damage);
            }

            if (skill_power.Speed_Up_CD != 0) {
                has_effect = true;

                Game_Manager.Ins().Skill_CD_Factor *= (1 + skill_power.Speed_Up_CD);
            }

            if (skill_data.Can_Mosquito_Mad) {
                has_effect = true;

                // Only the first active mad buff boosts Attack_Factor. The counter tracks how many
                // are live, so Buff_End removes the boost after the last one ends.
                if (Game_Manager.Ins().Mad_Buff_Count <= 0) {
                    Game_Manager.Ins().Attack_Factor *= Define.MOSQUITO_MAD_FACTOR;
                }
                Game_Manager.Ins().Mad_Buff_Count++;
            }


            // With no effect, Buff_Timer stays zero and no element is made, so Buff_End never runs
            // for this use.
            if (has_effect) {
                Buff_Timer = skill_power.Last_Time;

                buff_ele = Game_UI_Root.Ins().Get_Buff_Element();
                buff_ele.Set_Skill(this);
            }
        }
    }

    /// <summary>
    /// Reverses each change Buff_Start made, using the same skill_power values, so skill_power must
    /// stay the same between the two calls.
    /// </summary>
    public virtual void Buff_End() {
        if (skill_power.Slow != 0) {
            Game_Manager.Ins().Speed_Factor /= (1 - skill_power.Slow);
        }

        if (skill_power.Posion != 0) {
            Game_Manager.Ins().Posion.Remove(skill_data.Index);
        }

        if (skill_data.Can_Dispel) {
            Game_Manager.Ins().Dispel_Buff_Count--;
        }

        if (skill_data.Can_Awake) {
            Game_Manager.Ins().Awake_Buff_Count--;

            // Sleepiness returns only when no awake buff remains.
            if (Game_Manager.Ins().Awake_Buff_Count <= 0) {
                Game_UI_Root.Ins().Sleepy_Start();
            }
        }

        if (skill_power.Tap_Damage != 0) {
            Game_Manager.Ins().Tap_Factor /= (1 + skill_power.Tap_Damage);
        }

        if (skill_power.Speed_Up_CD != 0) {
            Game_Manager.Ins().Skill_CD_Factor /= (1 + skill_power.Speed_Up_CD);
        }

        if (skill_data.Can_Mosquito_Mad) {
            Game_Manager.Ins().Mad_Buff_Count--;
            if (Game_Manager.Ins().Mad_Buff_Count <= 0) {
                Game_Manager.Ins().Attack_Factor /= Define.MOSQUITO_MAD_FACTOR;
            }
        }

        if (buff_ele != null) {
            Destroy(buff_ele.gameObject);
            buff_ele = null;
        }
    }
	
	/// <summary>
	/// Hook that runs when the skill's effect lands; subclasses override it and pass it to
	/// Add_Effect as the callback.
	/// </summary>
	protected virtual void Do_Attack() {

	}

    public void Refill() {
        // Brings the use count back to equip_limit and adds the same amount to the stored count: a
        // limit of 3 with 1 left adds 2 to both.
        int refill_count = equip_limit - equip_count;
        Game_Data.Ins().Skill_Storage [skill_data.Index] += refill_count;
        equip_count += refill_count;
    }

    /// <summary>
    /// Changes only the in-match count, not the Game_Data storage.
    /// </summary>
    public void Refill(int add_count) {
        equip_count += add_count;
    }

    /// <summary>
    /// How many uses Refill() would restore.
    /// </summary>
    public int Get_Refill_Count() {
        return equip_limit - equip_count;
    }

    public void Clean_Num() {
        equip_count = 0;
    }
    public void Set_Num(int num) {
        equip_count = num;
    }

}
