/*
 * Popup that shows a skill's current and next-level stats side by side and lets the player raise
 * the level. The player can pay the full gold price, or watch a rewarded ad and pay 60% of it.
 * Do_Show stores the skill id and calls Refresh. Refresh reads the skill definition and saved
 * level, builds three aligned newline-joined columns (labels, current values, next values), shifts
 * the layout by the measured text heights and colors the price. Gold_Upgrade and Ad_Callback both
 * deduct gold and call Do_Upgrade, which raises the level, saves and plays an effect. Effect_End
 * then refreshes the popup, or closes it at the level cap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rule;

public class Upgrade_Pop : Shop_Pop
{
    [SerializeField] private Text des_txt;

    [SerializeField] private Text name_txt;
    [SerializeField] private Text lv_txt;
    [SerializeField] private Image rank_img;
    [SerializeField] private Image icon_img;

    [SerializeField] private Text lv_before_txt;
    [SerializeField] private Text lv_after_txt;
    [SerializeField] private Text title_txt;
    [SerializeField] private Text before_txt;
    [SerializeField] private Text after_txt;

    [SerializeField] private Text cost_txt;
    [SerializeField] private Text cut_off_txt;

    /// <summary>
    /// Skill id set by Do_Show; it keys both the static skill table and the saved level table.
    /// </summary>
    string index;
    bool is_init= false;

    /// <summary>
    /// Baseline position; Refresh offsets from it each time so that shifts never accumulate.
    /// </summary>
    Vector2 data_pos;//标题内容距离标题的位置
    [SerializeField] private Transform data_trans;

    Vector2 cost_pos;//购买按钮位置
    [SerializeField] private Transform cost_trans;

    [SerializeField] private GameObject effect_obj;
    [SerializeField] private Animator effect_ani;
    /// <summary>
    /// Set by Do_Upgrade and cleared by Effect_End; while it is set, Gold_Upgrade and Ad_Upgrade
    /// return early.
    /// </summary>
    bool is_upgrading = false;

    void Init()
    {
        is_init = true;
        // Captured only once, on the first show, so later Refreshes measure from the original
        // layout rather than from already shifted positions.
        data_pos = data_trans.localPosition;
        cost_pos = cost_trans.localPosition;
    }

    public override void Do_Show(string id)
    {
        // The id must be stored before Refresh, which reads it. Any effect left over from an
        // earlier showing is hidden and the lock is cleared.
        base.Do_Show(id);
        index = id;
        if (!is_init) Init();
        is_upgrading = false;
        effect_obj.SetActive(false);
        Refresh();
    }

    void Refresh()
    {
        Skill_Data skill = Sys_Data.Ins().Skill[index];
        // The level is a zero-based index into Level_Power, so an entry at lv + 1 must exist for
        // the next-level column.
        int lv = Game_Data.Ins().Skill_Lv[index];

        name_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(skill.Name_Key);
        rank_img.sprite = Texture_Manager.Ins().Skill_Rank[6];
        icon_img.sprite = Texture_Manager.Ins().Skill_Icon[skill.UI_Key];
        des_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(skill.Func_Des_Key);

        Skill_Lv_Power data_a = skill.Level_Power[lv];
        Skill_Lv_Power data_b = skill.Level_Power[lv + 1];
        // For example, lv 0 shows Lv.1 changing to Lv.2.
        lv_before_txt.text = "Lv." + (lv + 1).ToString();
        lv_after_txt.text = "Lv." + (lv + 2).ToString();
        lv_txt.text = lv_before_txt.text;
        // v1 collects labels, v2 current values and v3 next-level values. Every row appends a line
        // to all three, so the lines stay aligned across the three texts.
        string v1 = "";
        string v2 = "";
        string v3 = "";
        #region 对比属性

        //中毒
        if (data_b.Posion !=0)//最大等级没变功能
        {
            v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Last_Damage") + System.Environment.NewLine;
            v2 += data_a.Posion + "/s" + System.Environment.NewLine;
            v3 += data_b.Posion + "/s" + System.Environment.NewLine;
        }
        //根据不同技能显示不同伤害数值
        switch (skill.Target_Type)
        {
            case Define.Skill_Target_Type.Point://点技能，单体伤害范围
                if (data_b.Damage != 0)//最大等级没变功能
                {
                    v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Single_Damage") + System.Environment.NewLine;
                    v2 += data_a.Damage + System.Environment.NewLine;
                    v3 += data_b.Damage + System.Environment.NewLine;
                }
                break;

            case Define.Skill_Target_Type.Area://范围伤害，范围范围
                if (data_b.Damage != 0)//最大等级没变功能
                {
                    v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Area_Damage") + System.Environment.NewLine;
                    v2 += data_a.Damage + System.Environment.NewLine;
                    v3 += data_b.Damage + System.Environment.NewLine;
                }
                //范围
                v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Area_Radius") + System.Environment.NewLine;
                // The radius row is added for area skills even when damage is zero.
                v2 += data_a.Radius + System.Environment.NewLine;
                v3 += data_b.Radius + System.Environment.NewLine;
                break;

            case Define.Skill_Target_Type.All://全屏，单体伤害范围
                if (data_b.Damage != 0)//最大等级没变功能
                {
                    v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_All_Damage") + System.Environment.NewLine;
                    v2 += data_a.Damage + System.Environment.NewLine;
                    v3 += data_b.Damage + System.Environment.NewLine;
                }
                break;

            case Define.Skill_Target_Type.Swallow://吸入，范围，吸入力度，吸入目标
                // Both vacuum rows depend only on Special_Ability being nonzero.
                if (data_b.Special_Ability != 0)
                {//吸入力度
                    v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Vacuum_Power") + System.Environment.NewLine;
                    v2 += data_a.Special_Ability + System.Environment.NewLine;
                    v3 += data_b.Special_Ability + System.Environment.NewLine;
                    //吸入
                    v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Vacuum_Target") + System.Environment.NewLine;
                    v2 += data_a.Special_Ability_2 + System.Environment.NewLine;
                    v3 += data_b.Special_Ability_2 + System.Environment.NewLine;
                }
                break;

            case Define.Skill_Target_Type.Player://己方技能，护盾
                // The reflect and preparation rows show only for skills with a shield. Health
                // recovery is checked separately below.
                if (data_b.Shield != 0)
                {
                    v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Protect") + System.Environment.NewLine;
                    v2 += data_a.Shield + System.Environment.NewLine;
                    v3 += data_b.Shield + System.Environment.NewLine;

                    //反弹属性
                    if (data_b.Damage != 0)
                    {
                        v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Reflect") + System.Environment.NewLine;
                        v2 += data_a.Damage + System.Environment.NewLine;
                        v3 += data_b.Damage + System.Environment.NewLine;
                    }
                    //准备时间
                    if (data_b.Shield_Prepair_Time != 0)
                    {
                        v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Prepair_Time") + System.Environment.NewLine;
                        v2 += data_a.Shield_Prepair_Time + "s" + System.Environment.NewLine;
                        v3 += data_b.Shield_Prepair_Time + "s" + System.Environment.NewLine;
                    }
                }
                //回血
                if (data_b.Recover_Hp != 0)
                {
                    v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Recover_Hp") + System.Environment.NewLine;
                    v2 += data_a.Recover_Hp + System.Environment.NewLine;
                    v3 += data_b.Recover_Hp + System.Environment.NewLine;
                }
                break;
        }
        //减速技能通用属性
        if (data_b.Slow != 0)
        {
            v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Slow") + System.Environment.NewLine;
            // Slow, tap damage and cooldown speed-up are shown as percentages through Utils.
            v2 += Utils.Convert_float_To_Percent(data_a.Slow) + System.Environment.NewLine;
            v3 += Utils.Convert_float_To_Percent(data_b.Slow) + System.Environment.NewLine;
        }
        //增伤技能属性
        if (data_b.Tap_Damage != 0)
        {
            v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Tap_Damage_Up") + System.Environment.NewLine;
            v2 += Utils.Convert_float_To_Percent(data_a.Tap_Damage) + System.Environment.NewLine;
            v3 += Utils.Convert_float_To_Percent(data_b.Tap_Damage) + System.Environment.NewLine;
        }
        //CD加速技能
        if (data_b.Speed_Up_CD != 0)
        {
            v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_CD_Speed_Up") + System.Environment.NewLine;
            v2 += Utils.Convert_float_To_Percent(data_a.Speed_Up_CD) + System.Environment.NewLine;
            v3 += Utils.Convert_float_To_Percent(data_b.Speed_Up_CD) + System.Environment.NewLine;
        }
        //持续时间
        if (data_b.Last_Time != 0)
        {
            v1 += I2.Loc.LocalizationManager.GetTermTranslation("UI_Last_Time") + System.Environment.NewLine;
            v2 += data_a.Last_Time + "s" + System.Environment.NewLine;
            v3 += data_b.Last_Time + "s" + System.Environment.NewLine;
        }

        // Trims one trailing character from each column, taken from the line break appended after
        // its last row.
        v1 = v1.Substring(0, v1.Length - 1);
        v2 = v2.Substring(0, v2.Length - 1);
        v3 = v3.Substring(0, v3.Length - 1);

        #endregion

        title_txt.text = v1;
        before_txt.text = v2;
        after_txt.text = v3;

        //位置调正
        Vector2 v = data_pos;
        // The stat block sits below the description by the description's measured height.
        v.y -= des_txt.preferredHeight;
        data_trans.localPosition = v;

        v = cost_pos;
        // The cost button moves down by the description and stat-title heights together. For
        // example, heights 80 and 120 place it 200 below cost_pos.
        v.y -= title_txt.preferredHeight + des_txt.preferredHeight;
        cost_trans.localPosition = v;

        cost_txt.text = data_a.Upgrade_Cost.ToString();

        // Index 0 of BUTTON_COLOR is used when the player can afford the full price, index 1
        // otherwise.
        if (Game_Data.Ins().Gold >= data_a.Upgrade_Cost)
        {
            cost_txt.color = Define.BUTTON_COLOR[0];
        }
        else
        {
            cost_txt.color = Define.BUTTON_COLOR[1];
        }
        // Shows the ad price: 60% of the cost rounded down, the same formula Ad_Upgrade and
        // Ad_Callback use. For example, a cost of 1234 gives 740.
        cut_off_txt.text = Mathf.FloorToInt(data_a.Upgrade_Cost * 0.6f).ToString();
    }

    public void Gold_Upgrade()
    {
        if (is_upgrading) return;

        // The price is read again from current data rather than from Refresh, and gold is checked
        // at click time.
        Skill_Data skill = Sys_Data.Ins().Skill[index];
        int lv = Game_Data.Ins().Skill_Lv[index];
        Skill_Lv_Power data_a = skill.Level_Power[lv];

        if (Game_Data.Ins().Gold >= data_a.Upgrade_Cost)
        {
            var dic = new Dictionary<string, object>
                {
                    { "金额",(data_a.Upgrade_Cost/1000*1000).ToString() }
                };
            // Records the full-price upgrade with analytics before gold changes.
            TalkingDataGA.OnEvent("道具升级全额", dic);

            TDGAItem.OnPurchase("道具升级", 1, data_a.Upgrade_Cost);

            // Gold is deducted before Do_Upgrade, which saves, so the charge and the new level are
            // written in the same save.
            Game_Data.Ins().Gold -= data_a.Upgrade_Cost;
            
            Do_Upgrade();

        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Enough_Money"));
        }
    }

    public void Ad_Upgrade()
    {
        if (is_upgrading) return;
        #region 是否满足广告条件
        Skill_Data skill = Sys_Data.Ins().Skill[index];
        int lv = Game_Data.Ins().Skill_Lv[index];
        // The ad path still requires the discounted price in gold. The ad is shown only when the
        // player has enough gold and an ad is ready; payment happens later in Ad_Callback.
        int target = Mathf.FloorToInt(skill.Level_Power[lv].Upgrade_Cost * 0.6f);
        if (Game_Data.Ins().Gold >= target)
        {
            if (Ad_Manager.Ins().Has_Ad_Ready())
            {
                Ad_Manager.Ins().Show_Ad(true, Ad_Callback);
            }
            else
            {
                Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
            }
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Enough_Money"));
        }
        #endregion
    }
    //广告回调
    public void Ad_Callback(bool is_success)
    {
        // Runs when the ad finishes. Only a successful view charges gold and upgrades; otherwise a
        // tip explains that the ad was not completed.
        if (is_success)
        {
            Skill_Data skill = Sys_Data.Ins().Skill[index];
            int lv = Game_Data.Ins().Skill_Lv[index];
            Skill_Lv_Power data_a = skill.Level_Power[lv];
            // Uses the same 60% floor as the displayed discount, so the amount charged matches
            // what the popup showed.
            int target = Mathf.FloorToInt(data_a.Upgrade_Cost * 0.6f);

            var dic = new Dictionary<string, object>
            {
                { "金额",(data_a.Upgrade_Cost/1000*1000).ToString() }
            };
            TalkingDataGA.OnEvent("道具升级广告", dic);

            var dic1 = new Dictionary<string, object>
            {
                { "分布","道具升级打折"}
            };
            TalkingDataGA.OnEvent("广告点", dic1);

            TDGAItem.OnPurchase("道具升级", 1, target);

            Game_Data.Ins().Gold -= target;
            Do_Upgrade();
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
        }
    }


    public void Return()
    {
        // Closing goes through Factory_Mgr instead of being handled by the popup itself.
        Factory_Mgr.Ins().Close_Upgrade_Pop();
    }

    void Do_Upgrade()
    {
        Audio_Manager.Ins().play_se("Upgrade");
        effect_obj.SetActive(true);
        effect_ani.Play("Upgrade", 0, 0.0f);
        // Locks further purchases until Effect_End runs.
        is_upgrading = true;
        Game_Data.Ins().Skill_Lv[index]++;
        // The header shows the new level at once. The comparison columns keep the old values until
        // Effect_End calls Refresh.
        lv_txt.text = lv_after_txt.text;

        // Saves right after the level increment so the upgrade persists even if the popup closes
        // mid-animation.
        Save_Load_Manager.Ins().Save_Game();
    }

    public void Effect_End()
    {
        is_upgrading = false;
        effect_obj.SetActive(false);
        // Below level 9 the popup refreshes for the next upgrade. At 9 or above it shows a
        // fully-upgraded tip and closes instead.
        if (Game_Data.Ins().Skill_Lv[index] < 9)
        {
            Refresh();
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Fully_Upgrade"));
            Factory_Mgr.Ins().Close_Upgrade_Pop();
        }
    }
}
