/*
 * Drives one production-line slot in the factory screen. Init binds the slot to an entry in
 * Game_Data's Factory_Lines by index. Refresh, which Factory_UI calls every frame, then picks the
 * locked, empty or producing layout from Factory_Lv and the line's Item_Index. The button handlers
 * (unlock, storage upgrade, speed up, change item, collect) open popups through Start_UI_Root. The
 * game-state change happens in callbacks that save the game and may advance the tutorial step.
 * Init must run before Refresh or any handler, because they all read the cached line and index.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Factory_Element : MonoBehaviour
{
    [SerializeField]
    private Image         bg_img;
    [SerializeField]
    private GameObject    lock_obj;
    [SerializeField] 
    private GameObject    unlock_obj;
    [SerializeField] 
    private GameObject    active_obj;
    [SerializeField] 
    private GameObject    inactive_obj;
    [SerializeField] 
    private GameObject    get_btn;
    [SerializeField] 
    private GameObject    fake_btn;
    [SerializeField] 
    private Text          title_txt;
    [SerializeField] 
    private Text          storage_txt;
    [SerializeField] 
    private Image         storage_img;
    [SerializeField] 
    private Text          timer_txt;
    [SerializeField] 
    private Image         timer_img;
    [SerializeField] 
    private Image         rank_img;
    [SerializeField] 
    private Image         icon_img;
    [SerializeField] 
    private Image         type_img;
    [SerializeField] 
    private GameObject    red_dot;
    [SerializeField] 
    private GameObject    full_obj;

    // Data
    private int           line_index;
    /// <summary>
    /// Set by Init and read or modified by every display and button method.
    /// </summary>
    private Factory_Line  line;

    // Guide
    public RectTransform new_line_rect;
    public RectTransform storage_up_rect;
    public RectTransform set_produce_rect;
    public RectTransform speed_up_rect;
    public RectTransform get_rect;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(int line_id)
    {
        // Zero-based index, so titles show line_index + 1 (slot 0 is titled 1).
        line_index = line_id;
        // Factory_Lines must hold an entry at line_index; Factory_UI creates ids 0 to
        // FACTORY_LINE_LIMIT - 1.
        line = Game_Data.Ins().Factory_Lines[line_index];
    }

    /// <summary>
    /// 刷新槽位显示
    /// </summary>
    public void Refresh()
    {
        // 未解锁
        if(line_index >= Game_Data.Ins().Factory_Lv)
        {
            // Lines unlock in order because Factory_Lv counts the open lines: with Factory_Lv 2,
            // slots 0 and 1 are open and slot 2 onward shows locked.
            Show_Lock();
        }
        // 有正在生产道具
        else if (line.Item_Index.Length > 0 && line.Item_Index != "NoUse")
        {
            // Both an empty Item_Index and the "NoUse" marker written by Stop_Line mean the line
            // is idle.
            Show_Normal();
        }
        else
        {
            Show_Empty();
        }
    }

    /// <summary>
    /// 显示锁定状态
    /// </summary>
    private void Show_Lock()
    {
        bg_img.sprite = Texture_Manager.Ins().Stage_BG_lock;

        // Only the lock and unlock roots are toggled here; children under unlock_obj keep whatever
        // state they had.
        lock_obj.SetActive(true);
        unlock_obj.SetActive(false);
    }

    /// <summary>
    /// 显示空闲状态
    /// </summary>
    private void Show_Empty()
    {
        bg_img.sprite = Texture_Manager.Ins().Stage_BG_normal;

        lock_obj.SetActive(false);
        unlock_obj.SetActive(true);
        active_obj.SetActive(false);
        inactive_obj.SetActive(true);
        full_obj.SetActive(false);

        // 最大库存
        int storage_max = line.Storage_Limit_Lv * Define.FACTORY_STORAGE_UPGRADE + Define.FACTORY_STORAGE_BASE;

        // Capacity grows linearly with the storage level: level * FACTORY_STORAGE_UPGRADE +
        // FACTORY_STORAGE_BASE. If those constants were 5 and 10, level 2 would give 20.
        title_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Factory_Line_Title", (line_index + 1).ToString());

        // 库存上限提高状态
        if (Game_Data.Ins().Is_Factory_Storage_Up)
        {
            // The ad storage boost doubles the whole capacity, so the example 20 becomes 40.
            storage_max *= 2;
            // The doubled figure is wrapped in TEXT_COLOR[4] and COLOR_END so it stands out, and
            // the stored count is written as a literal 0.
            storage_txt.text = LocalizationManager.GetTermTranslation("UI_Factory_Storage") + "0/" + Define.TEXT_COLOR[4] + storage_max.ToString() + Define.COLOR_END;
        }
        // 库存上限正常状态
        else
        {
            storage_txt.text = LocalizationManager.GetTermTranslation("UI_Factory_Storage") + "0/" + storage_max.ToString();
        }
        
        // An idle slot always shows an empty storage bar.
        storage_img.fillAmount = 0;
    }

    /// <summary>
    /// 显示标准生产
    /// </summary>
    private void Show_Normal()
    {
        bg_img.sprite = Texture_Manager.Ins().Stage_BG_normal;

        lock_obj.SetActive(false);
        unlock_obj.SetActive(true);
        active_obj.SetActive(true);
        inactive_obj.SetActive(false);

        title_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Factory_Line_Title", (line_index + 1).ToString());

        // Item_Index also serves as the key into Skill_Storage and Achieve_Produce_Skill in
        // Get_Item.
        var skill = Sys_Data.Ins().Skill[line.Item_Index];

        // The rank frame is always the first sprite, whatever the item.
        rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
        icon_img.sprite = Texture_Manager.Ins().Skill_Icon[skill.UI_Key];
        // The item's Item_Type enum value, cast to int, indexes the type icon list.
        type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)skill.Item_Type];

        // Same capacity formula and boost doubling as Show_Empty, but the real Produced_Count is
        // shown.
        int storage_max = line.Storage_Limit_Lv * Define.FACTORY_STORAGE_UPGRADE + Define.FACTORY_STORAGE_BASE;
        // 库存上限提高状态
        if (Game_Data.Ins().Is_Factory_Storage_Up)
        {
            storage_max *= 2;
            storage_txt.text = LocalizationManager.GetTermTranslation("UI_Factory_Storage") + line.Produced_Count.ToString() + "/" + Define.TEXT_COLOR[4] + storage_max.ToString() + Define.COLOR_END;
        }
        // 库存上限正常状态
        else
        {
            storage_txt.text = LocalizationManager.GetTermTranslation("UI_Factory_Storage") + line.Produced_Count.ToString() + "/" + storage_max.ToString();
        }

        // Float casts avoid integer division, which would give 0 until the line is full.
        // Image.fillAmount clamps values above 1, such as a count left over after a boost ends.
        storage_img.fillAmount = (float)line.Produced_Count / (float)storage_max;

        // 生产满场
        if(line.Produced_Count >= storage_max)
        {
            // Reaching capacity shows both the red dot and the full banner.
            red_dot.SetActive(true);
            full_obj.SetActive(true);
        }
        else
        {
            red_dot.SetActive(false);
            full_obj.SetActive(false);
        }

        // 时间正常
        if(Game_Timer.Has_Update_Time)
        {
            // skill.Cost is used as the production time of one unit, in seconds.
            System.TimeSpan delta_span = new System.TimeSpan(0, 0, 0, skill.Cost);

            // 效率提升状态
            if (Game_Data.Ins().Is_Factory_Efficiency_Up)
            {
                // 效率提升，耗时缩短20%
                long ticks = 20000000L / 10;
                // 2,000,000 ticks is 0.2 s, so this subtracts 20% of Cost: a Cost of 60 becomes 60
                // - 12 = 48 s.
                delta_span = delta_span.Add(-new System.TimeSpan(ticks * skill.Cost));
            }

            // Remaining time is the start time plus the (possibly shortened) duration, minus the
            // current game time.
            System.TimeSpan span = line.Start_Produce_Time + delta_span - Game_Timer.GameTimer;

            // The "mm':'ss" format omits the hours component, so only minutes and seconds appear.
            timer_txt.text = span.ToString("mm':'ss");
            // Dividing by Cost and multiplying by 1.25 (that is, 1 / 0.8) measures progress
            // against the shortened duration. Example: Cost 60, boosted, 24 s left gives 1 - 24 /
            // 60 * 1.25 = 0.5.
            timer_img.fillAmount = 1f - (float)span.TotalSeconds / (float)skill.Cost * (Game_Data.Ins().Is_Factory_Efficiency_Up ? 1.25f : 1f);
        }
        // 时间错误
        else
        {
            // Without synced game time, no remaining time can be computed, so a network-error
            // label and an empty bar are shown.
            timer_txt.text = LocalizationManager.GetTermTranslation("UI_Internet_Error");
            timer_img.fillAmount = 0;
        }

        // 库存不为空
        if(line.Produced_Count > 0)
        {
            // The working collect button appears only when there is stock; fake_btn stands in its
            // place otherwise.
            get_btn.SetActive(true);
            fake_btn.SetActive(false);
        }
        else
        {
            get_btn.SetActive(false);
            fake_btn.SetActive(true);
        }
    }

    /// <summary>
    /// 解锁槽位
    /// </summary>
    public void Unlock_Line()
    {
        // 加速中禁止操作
        if (Produce_Mgr.Ins().Is_Speeding())
        {
            // This early return, repeated in every action except Get_Item, ignores taps while
            // Produce_Mgr reports a speed-up.
            return;
        }

        var cost_pop = Start_UI_Root.Ins().gold_cost_pop_mgr;

        string title = LocalizationManager.GetTermTranslation("UI_New_Line_Title");
        string content = LocalizationManager.GetTermTranslation("UI_New_Line_Des");

        // Cost is FACTORY_LINE_UPGRADE_COST * FACTORY_LINE_UPGRADE_FACTOR ^ Factory_Lv, in int
        // arithmetic. With base 100, factor 2 and Factory_Lv 3 it would be 800.
        int next_line_cost = Define.FACTORY_LINE_UPGRADE_COST;
        for (int i = 0; i < Game_Data.Ins().Factory_Lv; i++)
        {
            next_line_cost *= Define.FACTORY_LINE_UPGRADE_FACTOR;
        }

        // Factory_Lv only changes when the popup invokes Unlock_Callback, not here.
        cost_pop.Show(0, title, content, next_line_cost, true, Unlock_Callback);

        // For tutorial
        {
            // Opening the popup completes the first new-line tutorial step.
            if(Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_New_Line_1)
            {
                Start_UI_Root.Ins().tutorial_mgr.Go_Next();
            }
        }
    }

    /// <summary>
    /// 解锁完成
    /// </summary>
    private void Unlock_Callback()
    {
        // Raising Factory_Lv makes Refresh treat the next slot index as unlocked; this callback
        // does not check the level against FACTORY_LINE_LIMIT.
        Game_Data.Ins().Factory_Lv += 1;

        // Saved immediately so the unlock persists.
        Save_Load_Manager.Ins().Save_Game();

        // 下一段引导
        if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_New_Line_2)
        {
            // The second tutorial step advances only after the unlock has actually happened.
            Start_UI_Root.Ins().tutorial_mgr.Go_Next();
        }
    }

    /// <summary>
    /// 更改设置
    /// </summary>
    public void Reset_Line()
    {
        // 加速中禁止操作
        if (Produce_Mgr.Ins().Is_Speeding())
        {
            return;
        }

        // 正常时间
        if(Game_Timer.Has_Update_Time)
        {
            // The selection popup receives this slot's index. Like Speed_Up, this action is
            // refused without synced time and shows a retry tip instead.
            Factory_Mgr.Ins().Open_Produce_Select(line_index);

            // For tutorial
            {
                if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_Set_Item_1)
                {
                    Start_UI_Root.Ins().tutorial_mgr.Go_Next();
                }
            }
        }
        // 错误时间
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Internet_Error_Try_Again"));
        }
    }

    /// <summary>
    /// 加速生产
    /// </summary>
    public void Speed_Up()
    {
        // 加速中禁止操作
        if (Produce_Mgr.Ins().Is_Speeding())
        {
            return;
        }

        // 正常时间
        if (Game_Timer.Has_Update_Time)
        {
            // The popup is handed both payment paths as callbacks, and it decides which one runs.
            Start_UI_Root.Ins().speed_up_pop_mgr.Show(Gold_Speed_Up, Ad_Speed_Up);

            // For tutorial
            {
                if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_Speed_Up_1)
                {
                    Start_UI_Root.Ins().tutorial_mgr.Go_Next();
                }
            }
        }
        // 错误时间
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Internet_Error_Try_Again"));
        }
    }

    /// <summary>
    /// 金币加速单条生产线
    /// </summary>
    private void Gold_Speed_Up()
    {
        // The gold path plays the short 1.5 s clock animation, lets Produce_Mgr apply the speed-up
        // to this line, and then saves.
        Factory_Mgr.Ins().Speed_Up_Line();

        Produce_Mgr.Ins().Gold_Speed_Up_Line(line_index);

        Save_Load_Manager.Ins().Save_Game();

        // Talking Data GA

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "分布", "加速生产线" },
        };

        TalkingDataGA.OnEvent("金币全额", parameters);
        // Records a purchase of one "加速生产" priced at LINE_SPEED_UP_COST.
        TDGAItem.OnPurchase("加速生产", 1, Define.LINE_SPEED_UP_COST);
    }

    /// <summary>
    /// 广告加速单条生产
    /// </summary>
    private void Ad_Speed_Up()
    {
        // The ad path plays the longer 3 s factory animation, even though Ad_Speed_Up_Line still
        // acts on this one line.
        Factory_Mgr.Ins().Speed_Up_Factory();

        Produce_Mgr.Ins().Ad_Speed_Up_Line(line_index);

        Save_Load_Manager.Ins().Save_Game();

        // Talking Data GA

        // 引导不计
        if(Tutorial_Mgr.tutorial_step != Define.Tutorial_Step.Factory_Speed_Up_1 && Tutorial_Mgr.tutorial_step != Define.Tutorial_Step.Factory_Speed_Up_2)
        {

            // Ad views made during the two speed-up tutorial steps are not reported.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "分布", "加速生产线" },
            };

            TalkingDataGA.OnEvent("广告点", parameters);
        }
    }

    /// <summary>
    /// 领取道具
    /// </summary>
    public void Get_Item()
    {
        // 库存不为空
        if (line.Produced_Count > 0)
        {
            // 飞出道具动画
            Factory_Mgr.Ins().Get_Item(line.Item_Index, icon_img.transform, line.Produced_Count);

            // 增加背包库存
            Game_Data.Ins().Skill_Storage[line.Item_Index] += line.Produced_Count;

            // 记录道具获得数
            Game_Data.Ins().Achieve_Produce_Skill[line.Item_Index] += line.Produced_Count;

            // 重置库存数
            line.Produced_Count = 0;

            // Collecting starts the fly animation from icon_img with the count before it is
            // zeroed. It adds the same count to both Skill_Storage and Achieve_Produce_Skill, then
            // resets the line and saves. An empty line does nothing and saves nothing.
            Save_Load_Manager.Ins().Save_Game();
        }
    }

    /// <summary>
    /// 升级库容
    /// </summary>
    public void Storage_Up()
    {
        // 加速中禁止操作
        if (Produce_Mgr.Ins().Is_Speeding())
        {
            return;
        }

        var cost_pop = Start_UI_Root.Ins().gold_cost_pop_mgr;

        string title = LocalizationManager.GetTermTranslation("UI_Line_Upgrade_Title");
        // The description inserts FACTORY_STORAGE_UPGRADE, the capacity each level adds in the
        // Refresh formula.
        string content = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Line_Upgrade_Des", Define.FACTORY_STORAGE_UPGRADE.ToString());

        // Cost is FACTORY_STORAGE_UPGRADE_BASIC * FACTORY_STORAGE_UPGRADE_FACTOR ^
        // Storage_Limit_Lv, built up by the loop below.
        int level_up_cost = Define.FACTORY_STORAGE_UPGRADE_BASIC;
        for (int i = 0; i < line.Storage_Limit_Lv; i++)
        {
            level_up_cost *= Define.FACTORY_STORAGE_UPGRADE_FACTOR;
        }

        // The level changes only in Storage_Up_Callback, after the popup confirms.
        cost_pop.Show(1, title, content, level_up_cost, true, Storage_Up_Callback);

        // For tutorial
        {
            if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_Storage_Up_1)
            {
                Start_UI_Root.Ins().tutorial_mgr.Go_Next();
            }
        }
    }

    /// <summary>
    /// 升级完成
    /// </summary>
    private void Storage_Up_Callback()
    {
        // One level adds FACTORY_STORAGE_UPGRADE to capacity, and twice that while the storage
        // boost is active.
        line.Storage_Limit_Lv += 1;

        Save_Load_Manager.Ins().Save_Game();

        // 下一段引导
        if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_Storage_Up_2)
        {
            Start_UI_Root.Ins().tutorial_mgr.Go_Next();
        }
    }

    /// <summary>
    /// 改变当前生产道具
    /// </summary>
    public void Change_Produce()
    {
        // 加速中禁止操作
        if (Produce_Mgr.Ins().Is_Speeding())
        {
            return;
        }

        var check = Start_UI_Root.Ins().check_pop_mgr;

        string title = LocalizationManager.GetTermTranslation("UI_Line_Stop_Title");
        string content = LocalizationManager.GetTermTranslation("UI_Line_Stop_Des");

        // Stop_Line runs only on confirmation; null is passed as the cancel action.
        check.Show(title, content, Stop_Line, null);
    }

    /// <summary>
    /// 停止当前生产线
    /// </summary>
    private void Stop_Line()
    {
        // 如果库存不为空则继续领取
        if(line.Produced_Count > 0)
        {
            // Any stock is collected first so that stopping does not leave produced items on an
            // idle line.
            Get_Item();
        }

        // Writing this marker makes Refresh show the empty layout for the slot.
        line.Item_Index = "NoUse";
    }
}
