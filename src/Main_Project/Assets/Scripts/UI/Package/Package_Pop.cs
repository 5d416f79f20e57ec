/*
 * Fills a skill detail popup from the static skill table and the player's saved progress, and lets
 * the player step to other skills or open the upgrade screen. Each Do_Show stores the skill id,
 * menu type, count and sibling list, and Refresh then rebuilds every label, icon, button and stat
 * bar from those fields. Refresh builds two multi-line strings side by side, stat titles and stat
 * values, and uses one slot of color_bar_list per line so that bar i sits beside line i. Turn_Left
 * and Turn_Right walk the stored list and call Do_Show again, so they need an earlier Do_Show that
 * passed a non-null list.
 */
using System.Collections.Generic;
using Rule;
using UnityEngine;
using UnityEngine.UI;

public class Package_Pop : Shop_Pop
{
    #region 宣告區
    [SerializeField]
    private Image rank_img;
    [SerializeField]
    private Image icon_img;
    [SerializeField]
    private Image type_img;
    [SerializeField]
    private Text name_txt;
    [SerializeField]
    private Text lv_txt;
    [SerializeField]
    private Text count_txt;
    [SerializeField]
    private Text title_txt;
    [SerializeField]
    private Text value_txt;
    [SerializeField]
    private Text des_1_txt;
    [SerializeField]
    private Text des_2_txt;


    [SerializeField]
    private GameObject btn_obj;
    [SerializeField]
    private GameObject left_obj;
    [SerializeField]
    private GameObject right_obj;


    [SerializeField]
    private List<Image> color_bar_list;

    /// <summary>
    /// Key of the shown skill in the Sys_Data and Game_Data tables; set by Do_Show and read by
    /// Refresh, the turn methods and Do_Update.
    /// </summary>
    private string index;

    /// <summary>
    /// Only displayed when menu_type_id is 2; the turn methods pass -1, which is never displayed
    /// because the arrows are active only for menu types 0 and 1.
    /// </summary>
    private int show_count;

    /// <summary>
    /// Makes sure Init captures the resting positions once, before any Refresh has moved the
    /// panels.
    /// </summary>
    private bool is_init = false;
    [SerializeField]
    private Transform ability_trans;
    [SerializeField]
    private Transform des_trans;
    /// <summary>
    /// Resting local positions of the two panels; Refresh offsets from these each time rather than
    /// from the current position, so repeated refreshes do not drift further down.
    /// </summary>
    private Vector2 ability_pos;
    private Vector2 des_pos;

    /// <summary>
    /// Ordered list the arrow buttons cycle through; it comes from the caller of Do_Show and is
    /// passed back unchanged on every turn.
    /// </summary>
    private List<Skill_Data> sk_list;
    //當前選單的類別0背包選單,1商店,2金庫
    private int menu_type_id;
    #endregion

    #region 功能區
    /// <summary>
    /// Re-shows using the id, type, count and list stored by an earlier call to the four-argument
    /// overload, which must have set index.
    /// </summary>
    public override void Do_Show()
    {
        base.Do_Show();
        Refresh();
    }
    /// <summary>
    /// Every field is stored before Refresh runs, because Refresh reads only fields and takes no
    /// arguments.
    /// </summary>
    public override void Do_Show(string id, int m_type, int sc, List<Skill_Data> list)
    {
        //-----
        base.Do_Show(id);
        //-----
        index = id;
        menu_type_id = m_type;
        show_count = sc;
        sk_list = list;
        Refresh();
    }

    private void Init()
    {
        is_init = true;
        ability_pos = ability_trans.localPosition;
        des_pos = des_trans.localPosition;
    }

    private void Refresh()
    {
        if (!is_init)
        {
            Init();
        }

        // Static definition of the skill; the same index also keys Game_Data's storage, level and
        // lock tables used below.
        Skill_Data sd = Sys_Data.Ins().Skill[index];
        //-----
        rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
        icon_img.sprite = Texture_Manager.Ins().Skill_Icon[sd.UI_Key];
        type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)(sd.Item_Type)];
        name_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(sd.Name_Key);
        // Count line: menu type 4 shows nothing, type 2 shows the passed show_count, and all other
        // types show the saved storage amount.
        if (menu_type_id == 4)
        {
            count_txt.text = "";
        }
        else if (menu_type_id == 2)
        {
            count_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Chest_Count") + show_count;
        }
        else
        {
            count_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_In_Storage") + Game_Data.Ins().Skill_Storage[index];
        }
        des_1_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(sd.Func_Des_Key);
        des_2_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(sd.Des_Key);
        // The stored level is zero-based and the label shows lv + 1, so a stored 3 reads Lv.4; at
        // 9 or more the label reads Lv.Max and the upgrade button is hidden.
        int lv = Game_Data.Ins().Skill_Lv[index];

        // Type 4 ignores saved progress and previews the fixed level 4, which also picks the
        // Level_Power entry below.
        if (menu_type_id == 4)
        {
            lv = 4;
        }

        if (lv >= 9)
        {
            lv_txt.text = "Lv.Max";
            btn_obj.SetActive(false);
        }
        else
        {
            lv_txt.text = "Lv." + (lv + 1);
            // The upgrade button appears only when the skill is unlocked, the menu type is 0 or 1,
            // and the stage keyed "11" is unlocked on normal.
            if (Game_Data.Ins().Skill_Lock[index])
            {
                if (menu_type_id < 2 && Game_Data.Ins().Stage_Lock["11"].Unlock_Normal)
                {
                    btn_obj.SetActive(true);
                }
                else
                {
                    btn_obj.SetActive(false);
                }
            }
            else
            {
                btn_obj.SetActive(false);
            }
        }
        //左右按鈕
        if (menu_type_id <= 1)
        {
            left_obj.SetActive(true);
            right_obj.SetActive(true);
        }
        else
        {
            left_obj.SetActive(false);
            right_obj.SetActive(false);
        }

        string t_txt = "";
        string v_txt = "";
        // Stat values for the displayed level, read after the type 4 override so the preview level
        // is used.
        Skill_Lv_Power slp = sd.Level_Power[lv];
        // Index of the next free bar; every stat line advances it whether or not that line shows a
        // bar, which keeps bars aligned with text lines.
        int bar_count = 0;
        if (slp.Posion != 0)
        {
            t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Last_Damage") + System.Environment.NewLine;
            v_txt += slp.Posion + "/s(" + Define.TEXT_COLOR[2] + I2.Loc.LocalizationManager.GetTermTranslation("UI_Poison") + Define.COLOR_END + ")" + System.Environment.NewLine;
            // Fill is the stat divided by its cap in Define.BAR_LIMIT; in this method each stat
            // kind reads the same slot of BAR_COLOR and BAR_LIMIT.
            color_bar_list[bar_count].gameObject.SetActive(true);
            color_bar_list[bar_count].color = Define.BAR_COLOR[1];
            color_bar_list[bar_count].fillAmount = slp.Posion / Define.BAR_LIMIT[1];
            bar_count += 1;
        }
        // The target type picks the damage label and any extra rows; target types not listed here
        // add nothing.
        switch (sd.Target_Type)
        {
            case Define.Skill_Target_Type.Point:
                if (slp.Damage != 0)
                {
                    t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Single_Damage") + System.Environment.NewLine;
                    v_txt += slp.Damage + Get_Damage_Type_String(sd) + System.Environment.NewLine;
                    color_bar_list[bar_count].gameObject.SetActive(true);
                    color_bar_list[bar_count].color = Define.BAR_COLOR[0];
                    color_bar_list[bar_count].fillAmount = slp.Damage / Define.BAR_LIMIT[0];
                    bar_count += 1;
                }

                break;
            case Define.Skill_Target_Type.Area:
                if (slp.Damage != 0)
                {
                    t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Area_Damage") + System.Environment.NewLine;
                    v_txt += slp.Damage + Get_Damage_Type_String(sd) + System.Environment.NewLine;
                    color_bar_list[bar_count].gameObject.SetActive(true);
                    color_bar_list[bar_count].color = Define.BAR_COLOR[0];
                    color_bar_list[bar_count].fillAmount = slp.Damage / Define.BAR_LIMIT[0];
                    bar_count += 1;
                }
                // Area skills always list their radius, even when their damage is zero.
                t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Area_Radius") + System.Environment.NewLine;
                v_txt += slp.Radius + System.Environment.NewLine;
                color_bar_list[bar_count].gameObject.SetActive(true);
                color_bar_list[bar_count].color = Define.BAR_COLOR[2];
                color_bar_list[bar_count].fillAmount = slp.Radius / Define.BAR_LIMIT[2];
                bar_count += 1;
                break;
            case Define.Skill_Target_Type.All:
                if (slp.Damage != 0)
                {
                    t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_All_Damage") + System.Environment.NewLine;
                    v_txt += slp.Damage + Get_Damage_Type_String(sd) + System.Environment.NewLine;
                    color_bar_list[bar_count].gameObject.SetActive(true);
                    color_bar_list[bar_count].color = Define.BAR_COLOR[0];
                    color_bar_list[bar_count].fillAmount = slp.Damage / Define.BAR_LIMIT[0];
                    bar_count += 1;
                }

                break;
            case Define.Skill_Target_Type.Swallow:
                // Swallow adds two text-only rows under one nonzero check, so both bars are hidden
                // but both slots are still used.
                if (slp.Special_Ability != 0)
                {
                    t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Vacuum_Power") + System.Environment.NewLine;
                    v_txt += slp.Special_Ability + System.Environment.NewLine;
                    color_bar_list[bar_count].gameObject.SetActive(false);
                    bar_count += 1;
                    t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Vacuum_Target") + System.Environment.NewLine;
                    v_txt += slp.Special_Ability_2 + System.Environment.NewLine;
                    color_bar_list[bar_count].gameObject.SetActive(false);
                    bar_count += 1;
                }
                break;
            case Define.Skill_Target_Type.Player:
                // Reflect damage and shield preparation time are listed only when the shield is
                // nonzero; healing is checked on its own.
                if (slp.Shield != 0)
                {
                    t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Protect") + System.Environment.NewLine;
                    v_txt += slp.Shield + System.Environment.NewLine;
                    color_bar_list[bar_count].gameObject.SetActive(true);
                    color_bar_list[bar_count].color = Define.BAR_COLOR[5];
                    color_bar_list[bar_count].fillAmount = slp.Shield / Define.BAR_LIMIT[5];
                    bar_count += 1;
                    if (slp.Damage != 0)
                    {
                        t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Reflect") + System.Environment.NewLine;
                        v_txt += slp.Damage + Get_Damage_Type_String(sd) + System.Environment.NewLine;
                        color_bar_list[bar_count].gameObject.SetActive(true);
                        color_bar_list[bar_count].color = Define.BAR_COLOR[0];
                        color_bar_list[bar_count].fillAmount = slp.Damage / Define.BAR_LIMIT[0];
                        bar_count += 1;
                    }
                    if (slp.Shield_Prepair_Time != 0)
                    {
                        t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Prepair_Time") + System.Environment.NewLine;
                        v_txt += slp.Shield_Prepair_Time + "s" + System.Environment.NewLine;
                        color_bar_list[bar_count].gameObject.SetActive(false);
                        bar_count += 1;
                    }
                }
                if (slp.Recover_Hp != 0)
                {
                    t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Recover_Hp") + System.Environment.NewLine;
                    v_txt += slp.Recover_Hp + System.Environment.NewLine;
                    color_bar_list[bar_count].gameObject.SetActive(false);
                    bar_count += 1;
                }
                break;
        }
        if (slp.Slow != 0)
        {
            t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Slow") + System.Environment.NewLine;
            v_txt += Utils.Convert_float_To_Percent(slp.Slow) + System.Environment.NewLine;
            color_bar_list[bar_count].gameObject.SetActive(true);
            color_bar_list[bar_count].color = Define.BAR_COLOR[6];
            color_bar_list[bar_count].fillAmount = slp.Slow / Define.BAR_LIMIT[6];
            bar_count += 1;
        }

        if (slp.Tap_Damage != 0)
        {
            t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Tap_Damage_Up") + System.Environment.NewLine;
            v_txt += Utils.Convert_float_To_Percent(slp.Tap_Damage) + System.Environment.NewLine;
            color_bar_list[bar_count].gameObject.SetActive(false);
            bar_count += 1;
        }

        // Positive and negative cooldown changes share one label, but a negative value is wrapped
        // in the TEXT_COLOR[3] tag.
        if (slp.Speed_Up_CD > 0)
        {
            t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_CD_Speed_Up") + System.Environment.NewLine;
            v_txt += Utils.Convert_float_To_Percent(slp.Speed_Up_CD) + System.Environment.NewLine;
            color_bar_list[bar_count].gameObject.SetActive(false);
            bar_count += 1;
        }
        else if (slp.Speed_Up_CD < 0)
        {
            t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_CD_Speed_Up") + System.Environment.NewLine;
            v_txt += Define.TEXT_COLOR[3] + Utils.Convert_float_To_Percent(slp.Speed_Up_CD) + Define.COLOR_END + System.Environment.NewLine;
            color_bar_list[bar_count].gameObject.SetActive(false);
            bar_count += 1;
        }
        if (slp.Last_Time != 0)
        {
            t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Last_Time") + System.Environment.NewLine;
            v_txt += slp.Last_Time + "s" + System.Environment.NewLine;
            color_bar_list[bar_count].gameObject.SetActive(true);
            color_bar_list[bar_count].color = Define.BAR_COLOR[4];
            color_bar_list[bar_count].fillAmount = slp.Last_Time / Define.BAR_LIMIT[4];
            bar_count += 1;
        }
        //特殊功能
        if (sd.Can_Awake || sd.Can_Dispel || sd.Can_Mosquito_Mad)
        {
            t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Special_Function") + System.Environment.NewLine;
            if (sd.Can_Awake)
            {
                v_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Special_Function_Awake") + I2.Loc.LocalizationManager.GetTermTranslation("UI_Comma");

            }
            if (sd.Can_Dispel)
            {
                v_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Special_Function_Dispel") + I2.Loc.LocalizationManager.GetTermTranslation("UI_Comma");
            }
            if (sd.Can_Mosquito_Mad)
            {
                v_txt += Define.TEXT_COLOR[3] + I2.Loc.LocalizationManager.GetTermTranslation("UI_Special_Function_Seduce") + Define.COLOR_END + I2.Loc.LocalizationManager.GetTermTranslation("UI_Comma");
            }
            //移除最後一個符號
            v_txt = v_txt.Substring(0, v_txt.Length - 1);
            v_txt += System.Environment.NewLine;
            color_bar_list[bar_count].gameObject.SetActive(false);
            bar_count += 1;
        }
        //冷卻時間
        t_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_Cool_Down") + System.Environment.NewLine;
        if (sd.Use_Delay != 0)
        {
            v_txt += sd.Use_Delay + "s" + System.Environment.NewLine;
            color_bar_list[bar_count].gameObject.SetActive(true);
            color_bar_list[bar_count].color = Define.BAR_COLOR[3];
            color_bar_list[bar_count].fillAmount = sd.Use_Delay / Define.BAR_LIMIT[3];
            bar_count += 1;
        }
        else
        {
            v_txt += I2.Loc.LocalizationManager.GetTermTranslation("UI_None_CD") + System.Environment.NewLine;
            color_bar_list[bar_count].gameObject.SetActive(false);
            bar_count += 1;
        }
        // Drops the final character of each string, which is the end of the last line break
        // appended.
        t_txt = t_txt.Substring(0, t_txt.Length - 1);
        v_txt = v_txt.Substring(0, v_txt.Length - 1);

        title_txt.text = t_txt;
        value_txt.text = v_txt;
        // Panels below the stat block are pushed down by the rendered height of the titles, and
        // the description panel further by the first description's height; both heights are read
        // after the text has been assigned.
        Vector2 v = ability_pos;
        v.y -= title_txt.preferredHeight;
        ability_trans.localPosition = v;
        v = des_pos;
        v.y -= title_txt.preferredHeight + des_1_txt.preferredHeight;
        des_trans.localPosition = v;

        //關閉多餘的進度條
        for (int i = bar_count; i < color_bar_list.Count; i++)
        {
            color_bar_list[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the suffix for damage values: empty when neither flag is set, otherwise the colored
    /// tags in parentheses, joined by a slash when both apply, e.g. (always-hit/break-armor).
    /// </summary>
    private string Get_Damage_Type_String(Skill_Data sd)
    {
        string v_txt = "";
        if (sd.Is_Always_Hit)
        {
            v_txt = Define.TEXT_COLOR[0] + I2.Loc.LocalizationManager.GetTermTranslation("UI_Always_Hit") + Define.COLOR_END;
        }
        if (sd.Is_Break_Armor)
        {
            if (v_txt.Length > 0)
            {
                v_txt += "/" + Define.TEXT_COLOR[1] + I2.Loc.LocalizationManager.GetTermTranslation("UI_Break_Armor") + Define.COLOR_END;
            }
            else
            {
                v_txt = Define.TEXT_COLOR[1] + I2.Loc.LocalizationManager.GetTermTranslation("UI_Break_Armor") + Define.COLOR_END;
            }
        }
        if (v_txt.Length > 0)
        {
            v_txt = "(" + v_txt + ")";
        }
        return v_txt;
    }
    #endregion

    #region 介面区
    /// <summary>
    /// Finds the current skill's position, or uses 0 if it is absent. It then steps backward with
    /// wrap-around, at most sk_list.Count times, to the first skill that is in storage (menu type
    /// 0) or unlocked (other types), and shows it. If no skill qualifies, nothing changes; a full
    /// lap can land back on the current skill.
    /// </summary>
    public void Turn_Left()
    {
        int index_index = 0;
        for (int i = 0; i < sk_list.Count; i++)
        {
            if (sk_list[i].Index == index)
            {
                index_index = i;
                break;
            }
        }
        bool found = false;
        for (int n = 0; n < sk_list.Count && !found; n++)
        {
            index_index -= 1;
            if (index_index < 0)
            {
                index_index = sk_list.Count - 1;
            }
            Skill_Data sd = sk_list[index_index];
            if (menu_type_id == 0)
            {
                if (Game_Data.Ins().Skill_Storage[sd.Index] > 0)
                {
                    found = true;
                    Do_Show(sd.Index, menu_type_id, -1, sk_list);
                }
            }
            else
            {
                if (Game_Data.Ins().Skill_Lock[sd.Index])
                {
                    found = true;
                    Do_Show(sd.Index, menu_type_id, -1, sk_list);
                }
            }
        }

    }
    /// <summary>
    /// Works like Turn_Left but steps forward; past the last entry it wraps to index 0.
    /// </summary>
    public void Turn_Right()
    {
        int index_index = 0;

        for (int i = 0; i < sk_list.Count; i++)
        {
            if (sk_list[i].Index == index)
            {
                index_index = i;
                break;
            }
        }
        bool found = false;
        for (int n = 0; n < sk_list.Count && !found; n++)
        {
            index_index += 1;
            if (index_index >= sk_list.Count)
            {
                index_index = 0;
            }
            Skill_Data sd = sk_list[index_index];
            if (menu_type_id == 0)
            {
                if (Game_Data.Ins().Skill_Storage[sd.Index] > 0)
                {
                    found = true;
                    Do_Show(sd.Index, menu_type_id, -1, sk_list);
                }
            }
            else
            {
                if (Game_Data.Ins().Skill_Lock[sd.Index])
                {
                    found = true;
                    Do_Show(sd.Index, menu_type_id, -1, sk_list);
                }
            }
        }
    }

    /// <summary>
    /// Opens the upgrade screen only when the stage keyed "10" is unlocked on normal; otherwise a
    /// floating tip shows the unlock warning with "9" inserted into its text.
    /// </summary>
    public void Do_Update()
    {
        if (Game_Data.Ins().Stage_Lock["10"].Unlock_Normal)
        {
            Factory_Mgr.Ins().Open_Upgrade(index);
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Warming_Unlock", new string[] { "9" }));
        }
    }

    #endregion
}
