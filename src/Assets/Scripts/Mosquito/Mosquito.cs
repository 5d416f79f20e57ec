/*
 * Runs one enemy mosquito: it closes in on the plate along the depth value dis, bites, flies back
 * out, hovers and returns. Along the way it wanders on screen and takes hits, dodges, poison and
 * slow buffs, fury and the abilities listed in its monster data. Do_Add must run first because it
 * builds the buff dictionaries that Do_Update, Dead and the Add_* methods use. After that,
 * Do_Update advances buffs and then a state machine that cycles Come → Drink → Bite → Leave → Hung
 * → Come. Hits arrive through Be_Hit and Lose_Hp, which can kill through Dead or knock a drinker
 * away through Reactive and Dispel. Do_Ability carries out data-driven abilities and can spawn
 * more mosquitoes through Game_Manager.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Mosquito : MonoBehaviour
{

  [HideInInspector]
  public int in_list_id;

  [SerializeField] protected Animator ani;
  [SerializeField] protected SpriteRenderer sp;

  // 基礎數值
  [HideInInspector]
  public Rule.Monster_Data mosquito_data;
  /// <summary>
  /// Kept so that conversions and summons in Do_Ability and Spore_End reuse the same stage
  /// settings.
  /// </summary>
  private Rule.Stage_Data stage_data;
  /// <summary>
  /// Prefix for animator states; the code appends "_fly" or "_bite".
  /// </summary>
  protected string ani_key;

  // 位置
  [HideInInspector]
  public float dis; // 離盤子邊緣的距離
  /// <summary>
  /// Units of dis per second, scaled by Game_Manager.Speed_Factor in Come and Leave.
  /// </summary>
  protected float close_speed; // 前進速度
  /// <summary>
  /// Seconds spent in Drink, using unscaled deltaTime; the charge starts when it reaches
  /// bite_check_time.
  /// </summary>
  private float drink_timer; // 當過了鎖定期結束

  /// <summary>
  /// Magnitude of the wandering velocity in Do_Move; acceleration is derived from it.
  /// </summary>
  protected float dodge_speed; // 閃躲基礎速度
  protected float acceleration; // 加速度
  /// <summary>
  /// Current on-screen velocity, steered toward target_pos a little each frame so turns keep
  /// inertia.
  /// </summary>
  protected Vector2 speed_v2; // 速度
  protected Vector2 target_pos;

  // 能力參數
  [HideInInspector]
  public bool is_boss;
  /// <summary>
  /// Set on mosquitoes made by the Divide or Image abilities; these are left out of kill-by-skill
  /// achievement counts.
  /// </summary>
  [HideInInspector]
  public bool is_divide_body;
  /// <summary>
  /// Decoy with 1 hp that ignores poison and slow and never fires abilities.
  /// </summary>
  [HideInInspector]
  public bool is_image_body;
  [HideInInspector]
  public float max_hp;
  [HideInInspector]
  public float hp;
  /// <summary>
  /// Fury loses FURY_DECREASE per second and gains FURY_INCREASE per surviving hit; at 100 it
  /// triggers the fury ability.
  /// </summary>
  private bool has_fury;
  private float fury;

  // 狀態
  [HideInInspector]
  public Define.Mosquito_State mosquito_state;
  /// <summary>
  /// State saved before Dodge or Fury so it can be restored afterwards.
  /// </summary>
  private Define.Mosquito_State last_mosquito_state;

  /// <summary>
  /// Depth at which Leave turns into Hung; Dispel picks it.
  /// </summary>
  protected float hung_dis; // 放血時的距離
  protected float hung_timer; // 到出現的計時器
  /// <summary>
  /// Set to HIT_SPEED_UP_TIME on each landed hit; while above zero Do_Move doubles its speed.
  /// </summary>
  private float speed_up_timer; // 加速器

  [HideInInspector]
  private float summon_timer; // 召喚保護計時

  /// <summary>
  /// Pause after Do_Bite finishes before the mosquito is sent away.
  /// </summary>
  private float bite_delay_timer;
  private float bite_check_time;
  private bool bite_finish;
  /// <summary>
  /// Charge offset, 20 units along the facing; Do_Bite moves back by twice this.
  /// </summary>
  private Vector3 charge_v3;

  // Buff
  private Dictionary<string, Buff> Poison_Buff;
  /// <summary>
  /// Keyed by skill Index. Buff.value is the fraction of speed removed.
  /// </summary>
  private Dictionary<string, Buff> Slow_Buff;
  /// <summary>
  /// Poison damage built up but not yet shown as a damage number.
  /// </summary>
  private float poison_damage;
  /// <summary>
  /// Key of the poison source that dropped hp to zero; Dead receives it for achievements.
  /// </summary>
  private string poison_key;
  /// <summary>
  /// Product of (1 - value) over active slows, where 1 means no slow. Slows of 0.2 and 0.5 give 0.8
  /// × 0.5 = 0.4.
  /// </summary>
  private float slow_value;
  /// <summary>
  /// Limits poison damage text to one number per POISON_EFFECT_TIME.
  /// </summary>
  private float poison_effect_timer;

  // 卡住
  [HideInInspector]
  public int stop_move_tag;

  /// <summary>
  /// Resets every per-life field; pos is the spawn point that the first velocity is aimed from.
  /// </summary>
  public void Do_Add(Rule.Stage_Data sd, string m_type, float hp_f, Vector2 pos)
  {
    Init_Data(sd, m_type, hp_f);

    // Stage Distance is how far from the plate the mosquito starts; a Distance of 70 gives dis 30.
    dis = 100 - sd.Distance;
    drink_timer = 0;

    transform.localEulerAngles = new Vector3(0, 0, Random.Range(-15, 15));
    // Starts invisible; Do_Scale sets the real size on the first Come update.
    transform.localScale = Vector3.zero;

    hp = max_hp;
    sp.flipX = Random.Range(0, 2) == 0;

    Set_Target();
    Vector2 gap = target_pos - pos;
    // Initial velocity points from pos toward the first target, with length dodge_speed.
    speed_v2 = gap * dodge_speed / Math_Utils.Get_Dis(gap);

    mosquito_state = Define.Mosquito_State.Come;

    fury = 0;

    bite_delay_timer = 0;
    bite_finish = false;

    // Fresh dictionaries discard any earlier buffs; slow_value 1 matches an empty Slow_Buff.
    Poison_Buff = new Dictionary<string, Buff>();
    Slow_Buff = new Dictionary<string, Buff>();
    slow_value = 1;
    poison_effect_timer = 0;
    poison_damage = 0;

    stop_move_tag = 0;
  }

  /// <summary>
  /// Also used to convert a living mosquito into another type in place. It sets only max_hp, so
  /// callers that convert rescale hp afterwards.
  /// </summary>
  private void Init_Data(Rule.Stage_Data sd, string m_type, float hp_f)
  {
    // 產出狀態
    mosquito_data = Sys_Data.Ins().Monster[m_type];
    stage_data = sd;
    ani_key = mosquito_data.Ani_Key;
    // Speed varies by ±15% per mosquito; a Charge_Speed of 20 gives a value between 17 and 23.
    close_speed = Random.Range(0.85f, 1.15f) * mosquito_data.Charge_Speed;
    dodge_speed = Random.Range(0.85f, 1.15f) * mosquito_data.Dodge_Speed;
    acceleration = dodge_speed * Define.ACCELERATE_FACTOR;
    speed_up_timer = 0;
    summon_timer = 0;
    // Rounded up: HP 10 with hp_f 1.25 gives 12.5, so max_hp is 13.
    max_hp = Mathf.CeilToInt(mosquito_data.HP * hp_f);
    is_boss = false;
    is_divide_body = false;
    is_image_body = false;
    // A Force_Bite_Time of 0 means the type has no override and the stage's Bite_Delay is used.
    if (mosquito_data.Force_Bite_Time != 0)
    {
      bite_check_time = mosquito_data.Force_Bite_Time;
    }
    else
    {
      bite_check_time = stage_data.Bite_Delay;
    }

    // Also clears any fury tint left from before a conversion.
    sp.color = Color.white;
    ani.Play(ani_key + "_fly");

    has_fury = mosquito_data.Has_Fury;

    // buff作用
    if (mosquito_data.Is_Command)
    {
      // Only the first command mosquito, when the count is zero, multiplies Attack_Factor; later
      // ones only raise the count. While the count is above zero, Do_Move uses 1.25× speed.
      if (Game_Manager.Ins().Mad_Buff_Count <= 0)
      {
        Game_Manager.Ins().Attack_Factor *= Define.MOSQUITO_MAD_FACTOR;

      }
      Game_Manager.Ins().Mad_Buff_Count += 1;
    }
  }

  public virtual void Do_Update()
  {
    // Summon protection freezes everything, including buff timers and speed_up_timer.
    if (summon_timer > 0)
    {
      summon_timer -= Time.deltaTime;
      return;
    }

    Update_Fury();
    // A true result means poison killed it this frame and Dead has already run.
    if (Update_Poison() == true)
    {
      return;
    }
    Update_Slow_Buff();

    // 根據狀態獨立更新
    switch (mosquito_state)
    {
      case Define.Mosquito_State.Come:
        // While a dispel buff is active, mosquitoes still farther than dis 50 turn back before
        // landing.
        if (Game_Manager.Ins().Dispel_Buff_Count > 0 &&
          mosquito_data.Cant_Dispel == false &&
          dis > 50
        )
        {
          Dispel();
        }
        else
        {
          dis += close_speed * Game_Manager.Ins().Speed_Factor * Time.deltaTime;
          if (dis >= 100)
          {
            dis = 100;
            // It lands only inside the allowed screen area and while the global bite cap is not
            // reached; otherwise it flies off. In the tutorial it stays at dis 100 and retries
            // every frame.
            if (Is_In_Save_Area() == true && Game_Manager.Ins().total_bite < Define.MAX_BITE_COUNT)
            {
              drink_timer = 0;
              Change_State(Define.Mosquito_State.Drink);
              ani.Play(ani_key + "_bite");

              if (Game_Manager.Is_Tutorial == true && Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Mosquito_Create)
              {
                Game_Manager.Ins().Tutorial_Go_Next();
              }
            }
            else
            {
              if (Game_Manager.Is_Tutorial == false)
              {
                Dispel();
              }
            }
          }
        }
        Do_Scale();
        Do_Rotate();
        Do_Move();
        break;

      case Define.Mosquito_State.Leave:
        dis -= close_speed * Game_Manager.Ins().Speed_Factor * Time.deltaTime;
        // Leave pulls dis back until it drops below hung_dis, then the mosquito hovers.
        if (dis < hung_dis)
        {
          if (dis < 0)
          {
            dis = 0;
          }
          Change_State(Define.Mosquito_State.Hung);
        }
        Do_Scale();
        Do_Rotate();
        Do_Move();
        break;

      case Define.Mosquito_State.Hung:
        // A larger Attack_Factor shortens the hover, so command mosquitoes make others return
        // sooner.
        hung_timer -= Time.deltaTime * Game_Manager.Ins().Speed_Factor * Game_Manager.Ins().Attack_Factor;
        if (hung_timer <= 0)
        {
          Change_State(Define.Mosquito_State.Come);
        }
        Do_Scale();
        Do_Rotate();
        Do_Move();
        break;

      case Define.Mosquito_State.Drink:
        drink_timer += Time.deltaTime;
        if (drink_timer >= bite_check_time)
        {
          // 衝刺吸血
          Vector3 origin_v3 = transform.position;
          // Charge direction comes from the sprite's z rotation: at 10° the offset is about (19.7,
          // 3.5); a flipped sprite mirrors x.
          float rad_angle = transform.eulerAngles.z * Mathf.Deg2Rad;
          charge_v3 = new Vector3(20 * Mathf.Cos(rad_angle), 20 * Mathf.Sin(rad_angle), 0);
          if (sp.flipX == true)
          {
            charge_v3.x = -charge_v3.x;
          }
          bite_delay_timer = 0.1f;
          bite_finish = false;

          Change_State(Define.Mosquito_State.Bite);

          // Drink and Bite skip Do_Move and Do_Scale, so these 0.1 s tweens are the only things
          // driving the transform until Do_Bite runs.
          transform.DOMove(origin_v3 + charge_v3, 0.1f).SetEase(Ease.Linear);
          transform.DOScale(new Vector3(35, 35, 1), 0.1f).SetEase(Ease.Linear).OnComplete(Do_Bite);
        }
        break;

      case Define.Mosquito_State.Bite:
        // Waits for Do_Bite to set bite_finish, then for the 0.1 s delay, and then sends the
        // mosquito away through Reactive.
        if (bite_finish == true)
        {
          bite_delay_timer -= Time.deltaTime;
          if (bite_delay_timer <= 0)
          {
            Reactive();
            if (Game_Manager.Is_Tutorial == true && Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Lose_Blood)
            {
              Game_Manager.Ins().Tutorial_Go_Next();
            }
          }
        }
        break;

      // Fury and Dodge do nothing per frame; the mosquito stands still until End_Fury_Ability or
      // End_Dodge restores a state.
      case Define.Mosquito_State.Fury:
        break;

      case Define.Mosquito_State.Dodge:
        break;
    }

    // 減少加速計時器
    if (speed_up_timer > 0)
    {
      speed_up_timer -= Time.deltaTime;
    }
  }

  /// <summary>
  /// Uses world position. x is tested against CREATE_AREA and y against SAVE_AREA. The tutorial
  /// shrinks the box by 100 on each x side, 200 at the bottom and 100 at the top.
  /// </summary>
  private bool Is_In_Save_Area()
  {
    Vector2 pos = (Vector2)transform.position;
    if (Game_Manager.Is_Tutorial == true)
    {
      if (pos.x < Define.CREATE_AREA.xMin + 100 || pos.x > Define.CREATE_AREA.xMax - 100)
      {
        return false;
      }
      if (pos.y < Define.SAVE_AREA.yMin + 200 || pos.y > Define.SAVE_AREA.yMax - 100)
      {
        return false;
      }
    }
    else
    {
      if (pos.x < Define.CREATE_AREA.xMin || pos.x > Define.CREATE_AREA.xMax)
      {
        return false;
      }
      if (pos.y < Define.SAVE_AREA.yMin || pos.y > Define.SAVE_AREA.yMax)
      {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// 更新憤怒值
  /// </summary>
  private void Update_Fury()
  {
    // Decays only outside the Fury state, recolouring the sprite every frame.
    if (has_fury == true && mosquito_state != Define.Mosquito_State.Fury)
    {
      fury -= Define.FURY_DECREASE * Time.deltaTime;
      if (fury < 0)
      {
        fury = 0;
      }
      Set_Fury_Color();
    }
  }

  /// <summary>
  /// 毒持續扣血
  /// 若打死返回true
  /// </summary>
  private bool Update_Poison()
  {
    if (is_image_body == true)
    {
      return false;
    }

    // 算免疫幾成
    float resist_rate = 1 - mosquito_data.Poison_Resist;

    // 永久毒
    foreach (var item in Game_Manager.Ins().Posion)
    {
      // Global poison only hurts mosquitoes deeper than POISON_EFFECT_DIS.
      if (dis > Define.POISON_EFFECT_DIS)
      {
        float damage = item.Value * Time.deltaTime * resist_rate;
        poison_damage += damage;
        hp -= damage;

        // 致死設定
        if (hp <= 0)
        {
          // If several sources find hp at or below zero this frame, the last one iterated becomes
          // the credited key.
          poison_key = item.Key;
        }
      }
    }

    // 技能毒
    List<string> remove_keyarr = new List<string>();
    foreach (var item in Poison_Buff)
    {
      // Buff.value is damage per second; timers are edited in place because Buff is a reference
      // type.
      float damage = item.Value.value * Time.deltaTime * resist_rate;
      poison_damage += damage;
      hp -= damage;

      // 致死設定
      if (hp <= 0)
      {
        poison_key = item.Key;
      }

      // 減少剩餘時間
      item.Value.timer -= Time.deltaTime;

      // 移除
      if (item.Value.timer <= 0)
      {
        remove_keyarr.Add(item.Key);
      }
    }
    // Expired keys are removed after the loop because a Dictionary cannot be changed while it is
    // being enumerated.
    foreach (var item in remove_keyarr)
    {
      Poison_Buff.Remove(item);
    }

    // 顯示傷害
    if (poison_damage > 0 || hp <= 0)
    {
      poison_effect_timer -= Time.deltaTime;
      // Damage shows only once at least 1 has built up, rounded; for example, 2.6 shows as 3 and
      // the accumulator resets.
      if (poison_effect_timer <= 0 && poison_damage >= 1)
      {
        poison_effect_timer = Define.POISON_EFFECT_TIME;

        Game_Manager.Ins().Show_Damage_Text(this, Mathf.RoundToInt(poison_damage), true);
        poison_damage = 0;
      }

      // 毒致死
      if (hp <= 0)
      {
        Dead(poison_key);
        return true;
      }
    }

    return false;
  }

  private void Update_Slow_Buff()
  {
    // Immune and decoy mosquitoes skip this, so their slow timers never run down.
    if (mosquito_data.Immune_Slow == true || is_image_body == true)
    {
      return;
    }

    List<string> remove_keyarr = new List<string>();
    foreach (var item in Slow_Buff)
    {
      // 減少剩餘時間
      item.Value.timer -= Time.deltaTime;

      // 移除
      if (item.Value.timer <= 0)
      {
        // Dividing by (1 - value) undoes the matching multiply in Add_Slow_Buff; removing a 0.5
        // slow from 0.4 restores 0.8.
        slow_value /= 1 - item.Value.value;
        remove_keyarr.Add(item.Key);
      }
    }
    foreach (var item in remove_keyarr)
    {
      Slow_Buff.Remove(item);
    }
  }

  /// <summary>
  /// 更換狀態
  /// </summary>
  public void Change_State(Define.Mosquito_State new_state)
  {
    // Assigning the same state again is a no-op; End_Fury_Ability writes mosquito_state directly
    // to bypass this.
    if (mosquito_state == new_state)
    {
      return;
    }

    mosquito_state = new_state;
  }

  // 中毒
  public void Add_Poison_Buff(Rule.Skill_Data sd, Rule.Skill_Lv_Power power)
  {
    if (mosquito_data.Poison_Resist >= 1)
    {
      return;
    }
    // Reapplying the same skill only refreshes the duration and keeps the original damage value.
    if (Poison_Buff.ContainsKey(sd.Index) == true)
    {
      Poison_Buff[sd.Index].timer = power.Last_Time;
    }
    else
    {
      Poison_Buff.Add(sd.Index, new Buff(power.Posion, power.Last_Time));
    }
  }

  // 減速
  public void Add_Slow_Buff(Rule.Skill_Data sd, Rule.Skill_Lv_Power power)
  {
    if (mosquito_data.Immune_Slow == true)
    {
      return;
    }
    // A repeat of the same skill refreshes the timer without multiplying slow_value again, so one
    // skill cannot stack with itself.
    if (Slow_Buff.ContainsKey(sd.Index) == true)
    {
      Slow_Buff[sd.Index].timer = power.Last_Time;
    }
    else
    {
      Slow_Buff.Add(sd.Index, new Buff(power.Slow, power.Last_Time));
      slow_value *= (1 - power.Slow);
    }
  }

  /// <summary>
  /// 扣除血量，並執行吸血後的效果
  /// </summary>
  public void Do_Bite()
  {
    transform.DOKill();
    // Takes one unit of blood; the result decides whether the bite ability fires.
    bool is_success = Game_Manager.Ins().Lose_Blood(this, 1);
    transform.localScale = new Vector3(60, 60, 1);
    // Moving back by twice the charge leaves the mosquito 20 units behind where it started, facing
    // the other way.
    transform.position -= charge_v3 * 2;
    bite_finish = true;

    if (hp > 0 && is_success == true)
    {
      // 結束時能力
      Do_Ability(mosquito_data.Bite_Ability);
    }
  }

  /// <summary>
  /// 逼近
  /// </summary>
  protected virtual void Do_Scale()
  {
    // Size follows depth: dis 100 gives scale 50, dis 20 gives 10.
    float new_scale = dis / 2;
    transform.localScale = new Vector3(new_scale, new_scale, 0);
  }

  /// <summary>
  /// 隨機旋轉
  /// </summary>
  protected void Do_Rotate()
  {
    // Euler angles come back in 0–360, so they are mapped to −180..180 before the ±15° bounds are
    // checked.
    Vector3 rotation = transform.localEulerAngles;
    if (rotation.z > 180)
    {
      rotation.z -= 360;
    }
    if (rotation.z < -180)
    {
      rotation.z += 360;
    }

    // Beyond ±15° it turns back toward centre; inside the band it jitters randomly each frame.
    if (rotation.z >= 15)
    {
      rotation.z -= Define.MOSQUITO_ROTATE_SPEED * Time.deltaTime;
    }
    else if (rotation.z <= -15)
    {
      rotation.z += Define.MOSQUITO_ROTATE_SPEED * Time.deltaTime;
    }
    else
    {
      rotation.z += (Random.Range(0, 2) == 0 ? 1 : -1) * Define.MOSQUITO_ROTATE_SPEED * Time.deltaTime;
    }

    transform.localEulerAngles = rotation;
  }

  /// <summary>
  /// 遊走
  /// </summary>
  protected virtual void Do_Move()
  {
    // Positive while any vacuum holds it; a counter so overlapping vacuums nest.
    if (stop_move_tag > 0)
    {
      return;
    }

    // 狂暴加速
    float speed_factor = 1;
    if (speed_up_timer > 0)
    {
      speed_factor = 2;
    }
    else if (Game_Manager.Ins().Mad_Buff_Count > 0)
    {
      speed_factor = 1.25f;
    }

    Vector2 origin_v2 = transform.localPosition;

    Vector2 direction = target_pos - origin_v2;
    float move_distance = dodge_speed * Time.deltaTime * speed_factor;
    // A new target is picked once the current one is within one frame's step, to avoid
    // overshooting and oscillating.
    if (Math_Utils.Get_Dis_SQR(direction) <= move_distance * move_distance)
    {
      Set_Target();
      direction = target_pos - origin_v2;
    }

    // 設置速度
    float acceleration_value = acceleration * Time.deltaTime * speed_factor;
    // The desired velocity has length dodge_speed × speed_factor toward the target. The actual
    // velocity may change by at most acceleration_value this frame.
    Vector2 expect_v2 = direction * dodge_speed / Math_Utils.Get_Dis(direction) * speed_factor;
    Vector2 expect_acc = expect_v2 - speed_v2;
    // 達到速度
    if (Math_Utils.Get_Dis_SQR(expect_acc) <= acceleration_value * acceleration_value)
    {
      speed_v2 = expect_v2;
    }
    // 慣性調整
    else
    {
      expect_acc = expect_acc * acceleration_value / Math_Utils.Get_Dis(expect_acc);
      speed_v2 += expect_acc;
    }

    float speed = Game_Manager.Ins().Speed_Factor * slow_value;
    if (mosquito_data.Immune_Slow && speed < 1)
    {
      speed = 1;
    }
    // On-screen speed is scaled by (50 + dis) / 150: 1 at dis 100 and 1/3 at dis 0, so distant
    // mosquitoes drift slower. Slow-immune types are never below 1× speed.
    Vector3 final_v3 = origin_v2 + speed_v2 * Time.deltaTime * (50 + dis) / 150 * speed;
    // Depth sets z: dis 100 gives z 100, dis 0 gives z 200.
    final_v3.z = 200 - dis;
    transform.localPosition = final_v3;
  }

  /// <summary>
  /// 受傷
  /// 受傷時如果在饑餓狀態，則重設為吸血
  /// </summary>
  public bool Be_Hit(float damage, string hit_type)
  {
    if (summon_timer > 0)
    {
      return false;
    }

    Rule.Skill_Data skill_data = Sys_Data.Ins().Skill[hit_type];
    // Only flying states (Come, Leave, Hung) can dodge, and never against always-hit skills or the
    // Cat character.
    if (skill_data.Is_Always_Hit == false && Game_Data.Ins().Fighting_Character != Define.Character.Cat)
    {
      if (mosquito_state == Define.Mosquito_State.Come ||
        mosquito_state == Define.Mosquito_State.Leave ||
        mosquito_state == Define.Mosquito_State.Hung)
      {
        // 閃避
        if (Random.Range(0f, 1f) <= mosquito_data.Dodge_Rate)
        {
          Game_Manager.Ins().Show_Miss_Text(this);
          Do_Dodge();
          return false;
        }
      }
    }

    // 閃避失敗
    speed_up_timer = Define.HIT_SPEED_UP_TIME;

    // Protect_Rate 0.3 turns 10 damage into 7 unless the skill breaks armor. The shown number also
    // applies Damage_Factor, matching Lose_Hp.
    if (skill_data.Is_Break_Armor == false)
    {
      damage *= (1 - mosquito_data.Protect_Rate);
    }
    Game_Manager.Ins().Show_Damage_Text(this, Mathf.RoundToInt(damage * Game_Manager.Ins().Damage_Factor), false);
    if (Lose_Hp(damage, hit_type))
    {
      // 憤怒 （未越界）
      // 吸血中不可能發動0.0 幾乎也不可能在行動中吸血 不怕特長被取消
      if (has_fury == true && mosquito_state != Define.Mosquito_State.Fury)
      {
        // Resetting drink_timer means a fury hit during Drink delays that bite's charge.
        drink_timer = 0;
        fury += Define.FURY_INCREASE;
        if (fury >= 100)
        {
          Set_Fury_Color();
          Start_Fury_Ability();
        }
      }

      // 受傷時能力
      Do_Ability(mosquito_data.Be_Hit_Ability);
    }

    // 回傳是否扣血成功
    return true;
  }

  /// <summary>
  /// 扣除血量
  /// 0.0 非吸血時的扣血
  /// 0.1 扣血-反擊 （可以殺死吸血時的蚊子）
  /// </summary>
  public bool Lose_Hp(float damage, string hit_type, bool is_counter_damage = false)
  {
    hp -= damage * Game_Manager.Ins().Damage_Factor;
    if (hp <= 0)
    {
      Dead(hit_type);
      return false;
    }
    else if (
      mosquito_state == Define.Mosquito_State.Drink &&
      mosquito_data.Bite_SuperArmor == false &&
      is_counter_damage == false
    )
    {
      Reactive();
    }
    return true;
  }

  /// <summary>
  /// 轉化為逃跑
  /// </summary>
  public virtual void Dispel()
  {
    // Bite, Leave, Fury and Dodge are left unchanged, so dispelling during a bite charge does
    // nothing.
    if (mosquito_state == Define.Mosquito_State.Come ||
      mosquito_state == Define.Mosquito_State.Drink ||
      mosquito_state == Define.Mosquito_State.Hung
    )
    {
      Change_State(Define.Mosquito_State.Leave);
      ani.Play(ani_key + "_fly");
      // Picks a hover depth hung_dis at random within [0, dis).
      hung_dis = Random.Range(0, dis);
      // Hover time plus the round trip of 2 × (dis - hung_dis) / close_speed adds up to
      // Attack_Delay, ignoring Speed_Factor. For example, Attack_Delay 3, dis 100, hung_dis 40 and
      // close_speed 60 give a hover time of 1.
      hung_timer = mosquito_data.Attack_Delay - (dis - hung_dis) * 2 / close_speed;
      if (hung_timer < 0)
      {
        hung_timer = 0;
        // If the trip alone exceeds Attack_Delay, the hover point moves closer so the trip fits
        // exactly: Attack_Delay 1 with the values above gives hung_dis 70.
        hung_dis = dis - mosquito_data.Attack_Delay * close_speed / 2;
      }
    }
  }

  /// <summary>
  /// 強制殺死
  /// </summary>
  public virtual void Force_Kill()
  {
    // Effect size for dis 100 is min(100, 100) × Size × 0.006, so Size 10 gives 6. It fires no
    // death ability and counts no achievement.
    float eff_size = Mathf.Min(100f, (dis + 25) / 1.25f) * mosquito_data.Size * 0.006f;
    Game_Manager.Ins().Add_Effect(
      false, transform.position, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(eff_size, eff_size, 1), "normal_dead");
    Game_Manager.Ins().Kill_Mosquito(this);
  }

  /// <summary>
  /// Forces Drink first because Dispel acts only from Come, Drink or Hung; this guarantees a switch
  /// to Leave from Bite or a fresh spawn.
  /// </summary>
  private void Reactive()
  {
    Change_State(Define.Mosquito_State.Drink);
    Dispel();
  }

  /// <summary>
  /// 受到吸力(只有管理器可以使用)
  /// </summary>
  public void Be_Vacuum()
  {
    stop_move_tag++;
    if (mosquito_state == Define.Mosquito_State.Drink)
    {
      // A vacuum also pulls a drinking mosquito off the plate.
      Dispel();
    }
  }

  /// <summary>
  /// 停止受到吸力(只有管理器可以使用)
  /// </summary>
  public void Stop_Be_Vacuum()
  {
    stop_move_tag--;
  }

  /// <summary>
  /// 死亡
  /// </summary>
  private void Dead(string skill)
  {
    // 死亡時能力
    Do_Ability(mosquito_data.Dead_Ability);

    // 計算成就
    Poison_Buff.Clear();
    Slow_Buff.Clear();
    transform.DOKill();
    if (is_divide_body == false && Game_Manager.Is_Tutorial == false)
    {
      // 分裂蚊不列入計算
      Game_Data.Ins().Achieve_Kill_By_Skill[skill] += 1;
    }

    // 消失
    float eff_size = Mathf.Min(100f, (dis + 25) / 1.25f) * mosquito_data.Size * 0.006f;
    Game_Manager.Ins().Kill_Mosquito(this);
    Game_Manager.Ins().Add_Effect(
      false, transform.position, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(eff_size, eff_size, 1), "normal_dead");

    Audio_Manager.Ins().play_mosquito_dead_se();

    // 教學
    if (Game_Manager.Is_Tutorial == true && skill == Define.Skill.Hand.ToString() && Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Tap_Kill)
    {
      Game_Manager.Ins().Tutorial_Go_Next();
    }
  }

  /// <summary>
  /// 被吞食
  /// </summary>
  public void Be_Swallow(string skill)
  {
    hp = 0;

    // 計算成就
    Poison_Buff.Clear();
    Slow_Buff.Clear();
    transform.DOKill();
    if (is_divide_body == false && Game_Manager.Is_Tutorial == false)
    {
      // 分裂蚊不列入計算
      Game_Data.Ins().Achieve_Kill_By_Skill[skill] += 1;
    }

    Game_Manager.Ins().Kill_Mosquito(this);
  }

  protected virtual void Set_Target()
  {
    target_pos = new Vector2(Random.Range(Define.SAVE_AREA.xMin, Define.SAVE_AREA.xMax), Random.Range(Define.SAVE_AREA.yMin, Define.SAVE_AREA.yMax));
  }

  /// <summary>
  /// fury 0 uses colour 0, 35 uses ceil(1.75) = 2, and 100 would give 5 but is capped to 4, so
  /// FURY_COLOR needs at least five entries.
  /// </summary>
  private void Set_Fury_Color()
  {
    sp.color = Define.FURY_COLOR[Mathf.Min(4, Mathf.CeilToInt(fury / 20))];
  }

  private void Do_Dodge()
  {
    // Teleports to a random point, then waits in Dodge until the second effect's callback runs
    // End_Dodge.
    last_mosquito_state = mosquito_state;
    Change_State(Define.Mosquito_State.Dodge);

    // 計算距離
    Vector3 new_pos = new Vector3(Random.Range(Define.SAVE_AREA.xMin, Define.SAVE_AREA.xMax), Random.Range(Define.SAVE_AREA.yMin, Define.SAVE_AREA.yMax), transform.position.z);
    float gap = Math_Utils.Get_Dis(new_pos - transform.position);

    // 閃避特效
    Vector3 effect_pos = transform.position;
    effect_pos.z -= 1;
    Game_Manager.Ins().Add_Effect(false, effect_pos, Vector3.zero, transform.localScale * mosquito_data.Size / 40, "dodge");

    // 計算位移
    if (gap < 400)
    {
      // Close teleports (gap under 400) also move depth toward the middle: at gap 100 the shift is
      // 80 - 20 = 60, so dis 90 becomes max(20, 30) = 30.
      if (dis > 50)
      {
        dis = Mathf.Max(20, dis - (80 - gap / 5));
      }
      else
      {
        dis = Mathf.Min(80, dis + (80 - gap / 5));
      }
    }
    float new_scale = dis / 2;
    transform.localScale = new Vector3(new_scale, new_scale, 0);

    // 設定新位置
    transform.position = new_pos;
    new_pos.z -= 1;
    Game_Manager.Ins().Add_Effect(false, new_pos, Vector3.zero, transform.localScale * mosquito_data.Size / 40, "dodge", null, () => End_Dodge());
  }
  private void End_Dodge()
  {
    // 閃避時能力
    Do_Ability(mosquito_data.Dodge_Ability);

    // The dodge ability fires before the saved flying state is restored.
    Change_State(last_mosquito_state);
  }

  /// <summary>
  /// The fury ability fires and ends synchronously, so the Fury state never lasts past this call.
  /// </summary>
  private void Start_Fury_Ability()
  {
    last_mosquito_state = mosquito_state;
    Change_State(Define.Mosquito_State.Fury);

    Do_Fury_Ability();
    End_Fury_Ability();
  }
  private void Do_Fury_Ability()
  {
    if (hp <= 0)
    {
      return;
    }

    // 發動怒氣時
    Do_Ability(mosquito_data.Fury_Ability);
  }

  private void End_Fury_Ability()
  {
    if (hp <= 0)
    {
      return;
    }

    fury = 0;
    Set_Fury_Color();
    // Restores the saved state, but Dodge or Drink falls back to Come, so a fury hit during Drink
    // cancels that landing.
    mosquito_state = last_mosquito_state;
    if (mosquito_state == Define.Mosquito_State.Dodge || mosquito_state == Define.Mosquito_State.Drink)
    {
      Change_State(Define.Mosquito_State.Come);
    }
    ani.Play(ani_key + "_fly");
  }

  /// <summary>
  /// 發動能力(直接寫在這裡吧)
  /// </summary>
  private void Do_Ability(Rule.Monster_Ability ability)
  {
    // Decoys never trigger abilities. A dead mosquito triggers only its death ability. Several
    // effect blocks can run for one ability, in the order written.
    if (is_image_body == true)
    {
      return;
    }

    // 已死亡
    if (hp <= 0 && ability != mosquito_data.Dead_Ability)
    {
      return;
    }

    // 反傷
    if (ability.Counter_Damage > 0)
    {
      Game_Manager.Ins().Lose_Blood(this, ability.Counter_Damage);
    }

    // 轉換
    if (ability.Convert_Id.Length > 0 && ability.Convert_Id != "NoUse")
    {
      Audio_Manager.Ins().play_se("Convert");

      // After the convert effect, the type changes if still alive, keeping the hp ratio: 30/60 hp
      // becoming a type with max 80 ends at 40.
      Game_Manager.Ins().Add_Follow_Effect(this, 1, "convert", () =>
      {
        if (hp > 0)
        {
          float hp_rate = hp / max_hp;
          Init_Data(stage_data, ability.Convert_Id, Game_Manager.Ins().Hp_factor);
          hp = max_hp * hp_rate;
        }
      });

      // 防止落空判定(減低點擊範圍)
      summon_timer = Define.SUMMON_INVINCIBLE_TIME;
    }

    // 召喚
    if (ability.Summon_Amount > 0)
    {
      for (int i = 0; i < ability.Summon_Amount; i++)
      {
        Mosquito new_m = Game_Manager.Ins().Add_Mosquito(stage_data, ability.Summon_Id);


        if (ability.Summon_On_Same_Position == true)
        {
          new_m.transform.position = transform.position;
          new_m.dis = dis;
        }
        else
        {
          // Summons either copy this position and depth or start at dis 30 at whatever position
          // Add_Mosquito gave them.
          new_m.dis = 30;
        }

        new_m.summon_timer = Define.SUMMON_INVINCIBLE_TIME;

        // 召喚特效
        Vector3 effect_pos = new_m.transform.position;
        effect_pos.z -= 1;
        float eff_size = Mathf.Min(100f, (new_m.dis + 25) / 1.25f);
        Game_Manager.Ins().Add_Effect(
          false, effect_pos, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(eff_size, eff_size, 1), "summon");
      }
    }

    // 治療
    if (ability.Heal > 0)
    {
      Audio_Manager.Ins().play_heal_se();

      // Heal is a fraction of max_hp, capped: 0.25 of 80 on 70 hp gives min(90, 80) = 80.
      hp = Mathf.Min(hp + ability.Heal * max_hp, max_hp);

      Game_Manager.Ins().Add_Follow_Effect(this, 1, "heal");
    }

    // 能力發動重設吸血CD
    if (ability.Reset_CD > 0)
    {
      Game_Manager.Ins().Reset_CD(ability.Reset_CD);
    }

    // 分裂
    if (ability.Divide_Amount > 0)
    {
      // 分裂特效
      Vector3 divide_effect_pos = transform.position;
      divide_effect_pos.z -= 1;
      float eff_size = Mathf.Min(100f, (dis + 25) / 1.25f);
      Game_Manager.Ins().Add_Effect(
        false, divide_effect_pos, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(eff_size, eff_size, 1), "summon");

      for (int i = 0; i < ability.Divide_Amount; i++)
      {
        Mosquito new_m = Game_Manager.Ins().Add_Mosquito(stage_data, mosquito_data.Index);
        new_m.dis = dis;
        new_m.transform.position = transform.position;
        new_m.transform.localScale = transform.localScale;
        // Each copy gets a third of the current hp, or a third of max_hp when splitting on death.
        // For example, max 90 and dead gives 30 each.
        new_m.hp = (hp > 0 ? hp : max_hp) / 3;
        new_m.max_hp = max_hp / 3;
        new_m.is_boss = is_boss;
        new_m.has_fury = has_fury;
        new_m.fury = fury;
        new_m.is_divide_body = true;
        // Copies start by fleeing from the plate rather than drinking.
        new_m.Reactive();
        new_m.summon_timer = Define.SUMMON_INVINCIBLE_TIME;
      }
    }

    // 分裂出替身
    if (ability.Image_Amount > 0)
    {
      // 分裂假特效
      Vector3 divide_effect_pos = transform.position;
      divide_effect_pos.z -= 1;
      float eff_size = Mathf.Min(100f, (dis + 25) / 1.25f);
      Game_Manager.Ins().Add_Effect(
        false, divide_effect_pos, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(eff_size, eff_size, 1), "summon");

      for (int i = 0; i < ability.Image_Amount; i++)
      {
        Mosquito new_m = Game_Manager.Ins().Add_Mosquito(stage_data, mosquito_data.Index);
        new_m.dis = dis;
        new_m.transform.position = transform.position;
        new_m.transform.localScale = transform.localScale;
        // Decoys die to any hit and, being image bodies, never fire abilities or take poison.
        new_m.hp = 1;
        new_m.max_hp = 1;
        new_m.is_divide_body = true;
        new_m.is_image_body = true;
        new_m.Reactive();
        new_m.summon_timer = Define.SUMMON_INVINCIBLE_TIME;
      }
    }

    // 特殊能力
    switch (ability.Special_Ability)
    {
      case Define.Mosquito_Ability.Spore:
        Do_Spore();
        break;
    }
  }

  private void Do_Spore()
  {
    Audio_Manager.Ins().play_se("Spore");

    // 孢子
    float eff_size = Mathf.Min(100f, (dis + 25) / 1.25f);
    Game_Manager.Ins().Add_Effect(
      false, transform.position, new Vector3(0, 0, Random.Range(0, 360)), new Vector3(eff_size, eff_size, 1), "spore", null, () =>
      {
        Spore_End();
      });
  }

  /// <summary>
  /// Converts one random living mosquito other than this one into Final_Boss_1, keeping its hp
  /// ratio; nothing happens if none qualify.
  /// </summary>
  private void Spore_End()
  {
    // 蚊子轉換
    List<Mosquito> mosquito_list = new List<Mosquito>();
    foreach (var item in Game_Manager.Ins().mosquito_list)
    {
      if (item != null && item != this && item.hp > 0)
      {
        mosquito_list.Add(item);
      }
    }

    if (mosquito_list.Count > 0)
    {
      Mosquito m = mosquito_list[Random.Range(0, mosquito_list.Count)];
      float hp_rate = m.hp / m.max_hp;
      m.Init_Data(stage_data, Define.Mosquito_Index.Final_Boss_1.ToString(), Game_Manager.Ins().Hp_factor);
      m.hp = m.max_hp * hp_rate;
      m.is_boss = false;

      Audio_Manager.Ins().play_se("Convert");

      Game_Manager.Ins().Add_Follow_Effect(m, 1, "convert");
    }
  }
}

/// <summary>
/// Timed effect entry. value is poison damage per second or slow fraction, depending on which
/// dictionary holds it, and timer is the seconds left.
/// </summary>
public class Buff
{
  public float value;
  public float timer;
  public Buff(float v, float t)
  {
    value = v;
    timer = t;
  }
}
