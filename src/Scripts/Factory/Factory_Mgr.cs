/*
 * Singleton controller for the factory menu. It switches among the factory, upgrade and storage
 * panels along with their tab highlights, keeps a stack of popups behind one shared cover, updates
 * the menu red dots from Produce_Mgr every frame, and plays the speed-up clock and item-flying
 * animations. Each Open_* method hides the current top popup and pushes its own. Close_Pop pops
 * the top and reshows the one beneath, so each open should be matched by one close. Ins() returns
 * the instance stored in Awake.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Factory_Mgr : Menu_Manager
{
    /// <summary>
    /// Assigned in Awake, so Ins() returns null until then, and the last object to wake wins.
    /// </summary>
    private static Factory_Mgr instance;

    [SerializeField]
    private Factory_UI factory_ui;
    [SerializeField]
    private Upgrade_UI upgrade_ui;
    [SerializeField]
    private Storage_UI storage_ui;

    /// <summary>
    /// Indices 0, 1 and 2 mark the factory, upgrade and storage tabs, so the list needs at least
    /// three entries.
    /// </summary>
    [SerializeField]
    private List<GameObject> switch_tags;

    // Pop Related
    [SerializeField]
    private GameObject pop_cover;
    [SerializeField]
    private List<Shop_Pop> pop_list;

    /// <summary>
    /// The top of the stack is the visible popup; those beneath are hidden but kept for reopening.
    /// </summary>
    private Stack<Shop_Pop> active_pop = new Stack<Shop_Pop>();

    /// <summary>
    /// Gates Cover_Close; every Open_* method sets it to true.
    /// </summary>
    private bool is_cover_close = false;

    // Item Animation
    [SerializeField]
    private Transform package_trans;

    [SerializeField]
    private GameObject point_blocker;

    [SerializeField]
    private GameObject item_prefab;

    // Speed Up Animation
    [SerializeField]
    private GameObject clock_obj;

    [SerializeField]
    private Transform hour_pointer;

    [SerializeField]
    private Transform minute_pointer;

    [SerializeField]
    private Transform item_container;

    [SerializeField]
    private List<GameObject> red_dot_list;

    public static Factory_Mgr Ins()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 进入菜单
    /// </summary>
    public override void Do_Show()
    {
        base.Do_Show();

        // 正常时间
        if (Game_Timer.Has_Update_Time)
        {
            // The factory panel needs synced game time for its timers, so the menu opens on
            // storage when time isn't synced.
            Click_Factory();
        }
        // 错误时间
        else
        {
            Click_Storage();
        }
    }

    /// <summary>
    /// 关闭所有面板
    /// </summary>
    private void close_all()
    {
        // Hides all three panels and all tags, so each Click_* method ends with exactly one panel
        // and one tag shown.
        factory_ui.Do_Hide();
        upgrade_ui.Do_Hide();
        storage_ui.Do_Hide();

        foreach(var item in switch_tags)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// 开启储藏面板
    /// </summary>
    public void Click_Storage()
    {
        close_all();
        switch_tags[2].SetActive(true);
        storage_ui.Do_Show();
    }

    /// <summary>
    /// 开启工厂面板
    /// </summary>
    public void Click_Factory()
    {
        close_all();
        switch_tags[0].SetActive(true);
        factory_ui.Do_Show();
    }

    /// <summary>
    /// 开启升级面板
    /// </summary>
    public void Click_Upgrade()
    {
        close_all();
        switch_tags[1].SetActive(true);
        upgrade_ui.Do_Show();
    }

    /// <summary>
    /// 点击关闭面板
    /// </summary>
    public void Cover_Close()
    {
        if (is_cover_close)
        {
            // Tapping the cover closes only the top popup.
            Close_Pop();
        }
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    public void Close_Pop()
    {
        // 当前面板关闭
        active_pop.Pop().Do_Hide();

        // 面板栈中没有更多面板
        if (active_pop.Count <= 0)
        {
            // The Pop above needs at least one open popup, because Stack.Pop throws when the stack
            // is empty. The cover hides only once the last popup is gone.
            pop_cover.SetActive(false);
        }
        // 面板栈中仍有面板则开启
        else
        {
            // The popup underneath is reshown through its parameterless Do_Show, not with the
            // arguments it was first opened with.
            active_pop.Peek().Do_Show();
        }
    }

    /// <summary>
    /// 开启道具信息面板
    /// </summary>
    public void Open_Package(string id, int m_type, int show_count, List<Rule.Skill_Data> s_list)
    {
        is_cover_close = true;
        pop_cover.SetActive(true);

        // 最顶面板关闭
        if (active_pop.Count > 0)
        {
            // Hiding the current top first keeps exactly one popup visible.
            active_pop.Peek().Do_Hide();
        }
        
        // 开启道具信息面板
        active_pop.Push(pop_list[1]);
        // This overload passes the item id, type, count and skill list through to the popup.
        active_pop.Peek().Do_Show(id, m_type, show_count, s_list);
    }

    /// <summary>
    /// 开启升级面板
    /// </summary>
    public void Open_Upgrade(string id)
    {
        is_cover_close = true;
        pop_cover.SetActive(true);

        // 最顶面板关闭
        if (active_pop.Count > 0)
        {
            active_pop.Peek().Do_Hide();
        }
        // 开启升级面板
        active_pop.Push(pop_list[2]);
        active_pop.Peek().Do_Show(id);
    }

    /// <summary>
    /// 关闭升级面板
    /// </summary>
    public void Close_Upgrade_Pop()
    {
        // The upgrade panel's storage display is refreshed only if that panel is currently active.
        Close_Pop();

        // 面板刷新
        if (upgrade_ui.gameObject.activeSelf)
        {
            upgrade_ui.Refresh_Storage();
        }
    }

    /// <summary>
    /// 开启生产线选择面板（由工厂界面调用）
    /// </summary>
    public void Open_Produce_Select(int id)
    {
        is_cover_close = true;
        pop_cover.SetActive(true);

        // 最顶面板关闭
        if (active_pop.Count > 0)
        {
            active_pop.Peek().Do_Hide();
        }

        // 开启生产线选择面板
        active_pop.Push(pop_list[3]);
        // id is the line index passed by Factory_Element.Reset_Line.
        active_pop.Peek().Do_Show(id);
    }

    /// <summary>
    /// Polled every frame: the red dots show when Produce_Mgr reports a full or idle line, and hide
    /// otherwise or whenever time isn't synced.
    /// </summary>
    private void Update()
    {
        // 判断红点显示
        if (Game_Timer.Has_Update_Time)
        {
            // 满库存或有闲置生产线，则显示
            if (Produce_Mgr.Ins().is_full || Produce_Mgr.Ins().is_idle)
            {
                foreach (var item in red_dot_list)
                {
                    item.SetActive(true);
                }
            }
            // 无满库存且无闲置生产线，则隐藏
            else
            {
                foreach (var item in red_dot_list)
                {
                    item.SetActive(false);
                }
            }
        }
        // 时间异常
        else
        {
            foreach (var item in red_dot_list)
            {
                item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 单条生产线加速动画
    /// </summary>
    public void Speed_Up_Line()
    {
        // 开启防点击
        point_blocker.SetActive(true);

        // 开启加速动画
        clock_obj.SetActive(true);
        // Resetting both hands makes each play start from twelve o'clock.
        hour_pointer.localEulerAngles = Vector3.zero;
        minute_pointer.localEulerAngles = Vector3.zero;

        // Over 1.5 s at linear speed, the hour hand turns -15 degrees and the minute hand a half
        // turn. FastBeyond360 applies the full angle as given.
        hour_pointer.DOLocalRotate(new Vector3(0, 0, -15), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
        minute_pointer.DOLocalRotate(new Vector3(0, 0, -180), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear);

        // The timer matches the tween length, so the input blocker and clock stay up for exactly
        // the animation.
        vp_Timer.In(1.5f, delegate ()
        {
            // 关闭防点击
            point_blocker.SetActive(false);

            // 关闭加速动画
            clock_obj.SetActive(false);
        });
    }

    /// <summary>
    /// 单工厂加速动画
    /// </summary>
    public void Speed_Up_Factory()
    {
        // 开启防点击
        point_blocker.SetActive(true);

        // 开启加速动画
        clock_obj.SetActive(true);
        hour_pointer.localEulerAngles = Vector3.zero;
        minute_pointer.localEulerAngles = Vector3.zero;

        // The 3 s version turns the minute hand two full turns (-720 degrees) and the hour hand
        // -60 degrees.
        hour_pointer.DOLocalRotate(new Vector3(0, 0,-60), 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
        minute_pointer.DOLocalRotate(new Vector3(0, 0,-720), 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear);

        vp_Timer.In(3f, delegate ()
        {
            // 关闭防点击
            point_blocker.SetActive(false);

            // 关闭加速动画
            clock_obj.SetActive(false);
        });
    }

    /// <summary>
    /// 单个道具飞行动画
    /// </summary>
    public void Get_Item(string item_key, Transform from_trans,int count)
    {
        // 生成道具
        GameObject item_obj = Instantiate(item_prefab);
        var item_trans = item_obj.transform;

        // The flying copy shows the item key and the collected count.
        item_obj.GetComponent<Item_UI>().Init(item_key, count);

        // Parenting with worldPositionStays false and then setting the world position places the
        // copy exactly over the source icon.
        item_trans.SetParent(item_container, false);
        item_trans.position = from_trans.position;

        // A 0.5 s move to the package icon, followed by a drop sound and destruction of the copy.
        // This is purely visual; the caller updates inventory itself.
        item_trans.DOMove(package_trans.position, 0.5f, false).OnComplete(
            delegate()
            {
                Audio_Manager.Ins().play_se("Item_Drop");
                Destroy(item_obj);
            });
    }
}
