/*
 * The factory panel. The first time it shows, it builds one Factory_Element per line up to
 * FACTORY_LINE_LIMIT, locked ones included, and sizes the scroll content to fit them. While
 * active, it refreshes the two 24-hour ad boost timers and all elements every frame. The ad
 * buttons show a rewarded ad through Ad_Manager. On success, the callback sets the boost flag and
 * its start time in Game_Data and saves.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Factory_UI : MonoBehaviour
{
    // 工厂加速锁定
    [SerializeField]
    private GameObject  efficiency_up_btn;
    [SerializeField]
    private GameObject  efficiency_up_timer;
    [SerializeField]
    private Text        efficiency_up_timer_txt;

    // 库容加速锁定
    [SerializeField]
    private GameObject  storage_up_btn;
    [SerializeField]
    private GameObject  storage_up_timer;
    [SerializeField]
    private Text        storage_up_timer_txt;

    // 滚动相关
    [SerializeField]
    private RectTransform view_rect;

    [SerializeField]
    private RectTransform content_trans;

    [SerializeField]
    private GridLayoutGroup grid;

    [SerializeField]
    private Scroll_Tip scroll_tip;

    // 预设
    [SerializeField]
    private GameObject element_prefab;

    // 生产线列表
    private List<Factory_Element> ele_list;

    // 是否已初始化
    private bool has_init = false;

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // ele_list exists only after the first Do_Show, so Refresh and Get_First_Element depend on
        // that call having happened.
        ele_list = new List<Factory_Element>();

        for (int i=0;i<Define.FACTORY_LINE_LIMIT;i++)
        {
            var ele = Instantiate(element_prefab).GetComponent<Factory_Element>();
            ele.transform.SetParent(content_trans, false);
            // Element i is bound to Factory_Lines[i].
            ele.Init(i);

            ele_list.Add(ele);
        }

        // 刷新窗口
        var view = content_trans.rect.size;
        // Treats each element as one row: count * (cell + spacing) - spacing + 20 of padding,
        // never below the viewport height. With 5 lines, cell 200 and spacing 10, that gives 5 *
        // 210 - 10 + 20 = 1060.
        view.y = Mathf.Max(view_rect.rect.height, ele_list.Count * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + 20);
        content_trans.sizeDelta = view;

        // Updates the scroll hint for the new content size.
        scroll_tip.On_Value_Change();
    }

    /// <summary>
    /// 进入UI
    /// </summary>
    public void Do_Show()
    {
        gameObject.SetActive(true);

        // 第一次初始化
        if(!has_init)
        {
            // The flag is set before Init so the elements are built only once.
            has_init = true;
            Init();
        }

        Refresh();
    }

    /// <summary>
    /// 退出UI
    /// </summary>
    public void Do_Hide()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Refreshing every frame keeps the countdowns and slot timers live while the panel is
        // open.
        Refresh();
    }

    /// <summary>
    /// 刷新状态
    /// </summary>
    private void Refresh()
    {
        // 库存上限加倍未失效
        if (Game_Data.Ins().Is_Factory_Storage_Up)
        {
            // While the storage boost is on, its button is replaced by the countdown.
            storage_up_btn.SetActive(false);
            storage_up_timer.SetActive(true);

            // 时间正常
            if (Game_Timer.Has_Update_Time)
            {
                System.TimeSpan delta_span = new System.TimeSpan(24, 0, 0);
                // Remaining time is start + 24 h - now: started at 10:00 with the time now 15:30,
                // it shows 18:30:00.
                var span = Game_Data.Ins().Factory_Storage_Up_Time + delta_span - Game_Timer.GameTimer;

                // "hh" prints only the hours component, so a remainder of exactly 24:00:00
                // displays as 00:00:00.
                storage_up_timer_txt.text = LocalizationManager.GetTermTranslation("UI_Factory_Storage_Timer") + System.Environment.NewLine + span.ToString("hh':'mm':'ss");
            }
            // 时间异常
            else
            {
                storage_up_timer_txt.text = LocalizationManager.GetTermTranslation("UI_Internet_Error");
            }
        }
        // 库存上限加倍失效
        else
        {
            storage_up_btn.SetActive(true);
            storage_up_timer.SetActive(false);
        }

        // 提高效率未失效
        if (Game_Data.Ins().Is_Factory_Efficiency_Up)
        {
            efficiency_up_btn.SetActive(false);
            efficiency_up_timer.SetActive(true);

            // 时间正常
            if (Game_Timer.Has_Update_Time)
            {
                System.TimeSpan delta_span = new System.TimeSpan(24, 0, 0);
                // Same 24-hour countdown, measured from the efficiency boost's own start time.
                var span = Game_Data.Ins().Factory_Efficiency_Up_Time + delta_span - Game_Timer.GameTimer;

                // Reuses the storage timer's label term for the efficiency countdown.
                efficiency_up_timer_txt.text = LocalizationManager.GetTermTranslation("UI_Factory_Storage_Timer") + System.Environment.NewLine + span.ToString("hh':'mm':'ss");
            }
            // 时间异常
            else
            {
                efficiency_up_timer_txt.text = LocalizationManager.GetTermTranslation("UI_Internet_Error");
            }
        }
        // 提高效率失效
        else
        {
            efficiency_up_btn.SetActive(true);
            efficiency_up_timer.SetActive(false);
        }

        // 刷新生产线显示
        foreach(var item in ele_list)
        {
            item.Refresh();
        }
    }

    /// <summary>
    /// 看广告提升效率
    /// </summary>
    public void Ad_Speed_Up()
    {
        // 广告已就绪
        if (Ad_Manager.Ins().Has_Ad_Ready())
        {
            // Show_Ad passes Speed_Up_Callback a flag telling whether the ad played through.
            Ad_Manager.Ins().Show_Ad(true, Speed_Up_Callback);
        }
        // 广告未就绪
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
        }
    }

    /// <summary>
    /// 激励广告回调
    /// </summary>
    private void Speed_Up_Callback(bool is_success)
    {
        // 广告播放成功
        if(is_success)
        {
            // 限定加速生效
            Game_Data.Ins().Is_Factory_Efficiency_Up = true;
            // Recording the current game time starts a full 24-hour window for both the countdown
            // and the element timers.
            Game_Data.Ins().Factory_Efficiency_Up_Time = Game_Timer.GameTimer;

            // Saved immediately so the boost persists.
            Save_Load_Manager.Ins().Save_Game();

            // Talking Data GA
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "分布", "工厂提升效率" },
            };

            TalkingDataGA.OnEvent("广告点", parameters);
        }
        // 广告播放未完成
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
        }
    }

    /// <summary>
    /// 看广告扩充库存
    /// </summary>
    public void Ad_Storage_Up()
    {
        // 广告已就绪
        if (Ad_Manager.Ins().Has_Ad_Ready())
        {
            // Same ad flow as Ad_Speed_Up, but for the storage boost.
            Ad_Manager.Ins().Show_Ad(true, Storage_Up_Callback);
        }
        // 广告未就绪
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
        }
    }

    /// <summary>
    /// 激励广告回调
    /// </summary>
    private void Storage_Up_Callback(bool is_success)
    {
        // 广告播放成功
        if (is_success)
        {
            // 限定扩充生效
            Game_Data.Ins().Is_Factory_Storage_Up = true;
            // This start time feeds the storage countdown in Refresh.
            Game_Data.Ins().Factory_Storage_Up_Time = Game_Timer.GameTimer;

            Save_Load_Manager.Ins().Save_Game();

            // Talking Data GA
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "分布", "工厂扩充库容" },
            };

            TalkingDataGA.OnEvent("广告点", parameters);
        }
        // 广告播放未完成
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
        }
    }

    /// <summary>
    /// 获取第一个工厂生产线，用于新手引导
    /// </summary>
    public Factory_Element Get_First_Element()
    {
        // Requires the elements to have been built by the first Do_Show.
        return ele_list[0];
    }
}
