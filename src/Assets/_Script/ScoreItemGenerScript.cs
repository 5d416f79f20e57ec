/*
 * Builds and refreshes three ranking lists (top players, players near this device, hall of fame)
 * and feeds them to a vertical scrolling list. Init must run first: it binds the shared list
 * storage from RankingListLongLiveData, registers one refresh delegate per list type, and wires
 * the list's pull-down and pull-up drag callbacks. All refreshes go through RefreshRankingList,
 * which sets a per-type refreshing flag before the matching Imple_ method starts a web coroutine.
 * Both the error and success callbacks clear that flag and can redisplay the current list.
 * ItemGener turns each RankingListInfo into a UI row, picking the prefab by info type.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using I2.Loc;

public class ScoreItemGenerScript : MonoBehaviour
{




    //这些数据保存于生成器
    //每个排名列表都有一个,分置于首页编号和生成预制体编号中（也可以复用）

    public VerticalItemsShowerScript vertical_items_shower_script;

    public ScreenBlockerScript screen_blocker_script;

    //4种项的预制体
    public RectTransform[] item_template_array;

    //奖牌资源
    public Sprite[] medal_sprites;

    /// <summary>
    /// Row background and bar sprites that ItemGener applies only to the row whose device_id equals
    /// this device's id.
    /// </summary>
    public Sprite self_bg;
    public Sprite self_bar;

    //一个计时器预制体
    public SimpleTimer simple_timer_prefab;

    private void Start()
    {
        
    }

    //关闭时协程随之停止，其刷新标志不会再被清除
    private void OnDisable()
    {
        // The null check covers a disable before Init has run. Keys are copied with ToList because
        // assigning a value while enumerating the live Keys collection would throw; clearing every
        // flag lets the next refresh pass the duplicate guard in RefreshRankingList.
        if (ranking_list_refreshing_flag != null)
        {
            foreach (var key in ranking_list_refreshing_flag.Keys.ToList())
            {
                ranking_list_refreshing_flag[key] = false;
            }
        }
    }

    public bool inited = false;
    public void Init()
    {
        inited = true;

        // Compared with each row's device_id to highlight the player's own row, and sent with the
        // near-list request.
        device_id = SystemInfo.deviceUniqueIdentifier;


        Debug.Log("初始化");

        //绑定需要的变量，至此已经完成了生成器运行的前置条件
        ranking_list_data_dict_ref = RankingListLongLiveData.a_uniq.ranking_list_data_dict;

        // Both dictionaries are created fresh here, so calling Init again drops any in-flight
        // refreshing flags and replaces the dispatch table.
        ranking_list_refresh_action_dict = new Dictionary<RankingListType, RankingListRefreshAction>();

        ranking_list_refreshing_flag = new Dictionary<RankingListType, bool>();

        //初始化刷新数据的动作
        ranking_list_refresh_action_dict[RankingListType.Top_List] = Imple_RefreshTopPlayer;
        ranking_list_refresh_action_dict[RankingListType.Near_List] = Imple_RefreshNearPlayer;
        ranking_list_refresh_action_dict[RankingListType.Hof_List] = Imple_RefreshHofPlayer;

        // Walks every enum value below the RankingListType_Num sentinel (0, 1, 2). Each flag
        // starts false, and a missing list is added as empty so later indexers never throw; lists
        // already in the long-lived store are kept, so data fetched earlier survives.
        for (int i = 0; i < (int)RankingListType.RankingListType_Num; i++)
        {
            RankingListType temp_type = (RankingListType)i;
            ranking_list_refreshing_flag[temp_type] = false;
            if (!ranking_list_data_dict_ref.ContainsKey(temp_type))
            {
                ranking_list_data_dict_ref[temp_type] = new List<RankingListInfo>();
            }
        }

        current_ranking_list_type = RankingListType.Top_List;


        // The shower is initialised before its drag callbacks are assigned and before LoadAction
        // runs at the end of Init.
        vertical_items_shower_script.Init();


        //绑定展示列表的动作
        vertical_items_shower_script.vertical_items_shower.drag_over_up_action = () =>
        {
            // The flag is checked and cleared first, so one drag past the top fires at most one
            // refresh.
            if (vertical_items_shower_script.vertical_items_shower.drag_over_up_flag)
            {
                vertical_items_shower_script.vertical_items_shower.drag_over_up_flag = false;
                //刷新列表
                //简易计时器

                if (RankingListLongLiveData.a_uniq.can_refresh_by_user)
                {
                    RefreshCurrentRankingList();
                    RankingListLongLiveData.a_uniq.can_refresh_by_user = false;
                    SimpleTimer new_timer = Instantiate(simple_timer_prefab);
                    DontDestroyOnLoad(new_timer);//防止计时器被销毁导致无法执行动作
                    new_timer.TimerStart(() =>
                    {
                        RankingListLongLiveData.a_uniq.can_refresh_by_user = true;
                    });
                }
                else
                {
                    //启动一个虚拟的刷新协程以防止用户数据混淆+卖萌

                    RankingListType fake_type = current_ranking_list_type;
                    // During cooldown, the current type's flag is set so a real refresh of it is
                    // blocked while the wait coroutine runs. The type is captured in fake_type so
                    // the right flag is cleared even if the user switches lists meanwhile; the
                    // cached list is then shown again.
                    ranking_list_refreshing_flag[fake_type] = true;

                    StartCoroutine(WebOperator.WebOperatorFunctions.GetTimeKillerProcedure
                    (() =>
                    {
                        Debug.Log("虚假刷新完成");
                        ranking_list_refreshing_flag[fake_type] = false;

                        ShowRankingListNoCheck();
                    }));
                }

                Debug.Log("刷新!");
            }
        };

        vertical_items_shower_script.vertical_items_shower.drag_over_bottom_action = () =>
        {
            if (vertical_items_shower_script.vertical_items_shower.drag_over_bottom_flag)
            {
                vertical_items_shower_script.vertical_items_shower.drag_over_bottom_flag = false;
                //刷新列表
                //检查是否需要刷新，如果需要那么这次执行一个刷新列表项(尤其是排名在50以后的地方)的动作

                if (current_ranking_list_type == RankingListType.Hof_List && !ranking_list_refreshing_flag[RankingListType.Hof_List])
                {
                    // Counts the room header rows already loaded. That count is passed where the
                    // first hall-of-fame load passes 0, so the next request follows the rooms
                    // already on screen.
                    int time_count = 0;

                    foreach (var item in ranking_list_data_dict_ref[RankingListType.Hof_List])
                    {
                        if (item.info_type == RankingListInfo.InfoType.ROOM)
                        {
                            time_count++;
                        }
                    }

                    ranking_list_refreshing_flag[RankingListType.Hof_List] = true;

                    StartCoroutine(WebOperator.WebOperatorFunctions.GetHOFListProcedure(
                        time_count,
                        5,
                        req_err =>
                        {
                            ranking_list_refreshing_flag[RankingListType.Hof_List] = false;
                            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_01"));
                        },
                        res =>
                        {
                            Debug.Log("刷新完成");

                            // Groups the rows by room. A room header is emitted the first time a
                            // hof_room_id appears in this response, then a user row for every
                            // item. For example, room ids 7, 7, 9 give: room7, user, user, room9,
                            // user.
                            List<RankingListInfo> actual_hof_list = new List<RankingListInfo>();
                            HashSet<int> appear_set = new HashSet<int>();

                            foreach (var item in res)
                            {
                                if (!appear_set.Contains(item.hof_room_id))
                                {
                                    appear_set.Add(item.hof_room_id);

                                    WebModels.HofRoomItem hofRoomItem = new WebModels.HofRoomItem();
                                    hofRoomItem.hof_room_id = item.hof_room_id;
                                    hofRoomItem.start_date = item.start_date;
                                    hofRoomItem.end_date = item.end_date;
                                    actual_hof_list.Add(new RankingListInfo(hofRoomItem));
                                }

                                WebModels.UserViewItem userViewItem = new WebModels.UserViewItem(item); ;
                                actual_hof_list.Add(new RankingListInfo(userViewItem));
                            }

                            // Appended rather than replaced, so earlier pages stay and the ROOM
                            // count above grows for the next page.
                            ranking_list_data_dict_ref[RankingListType.Hof_List].AddRange(actual_hof_list);//合并而不是覆盖

                            ranking_list_refreshing_flag[RankingListType.Hof_List] = false;

                            // The view is reloaded only if the user is still on the hall-of-fame
                            // list. It passes false where ShowRankingListNoCheck passes true.
                            if (current_ranking_list_type == RankingListType.Hof_List)
                            {
                                vertical_items_shower_script.vertical_items_shower.LoadFromItem(
                                    ItemGener,
                                    ranking_list_data_dict_ref[RankingListType.Hof_List],
                                    item_template_array[0],
                                    false //合并而不是覆盖
                                );
                            }
                        }
                    ));

                }
            }
        };


        // Runs after both drag callbacks are assigned.
        vertical_items_shower_script.vertical_items_shower.LoadAction();
    }

    [HideInInspector]
    public RankingListType current_ranking_list_type;


    /// <summary>
    /// Holds the same dictionary object as the long-lived singleton, so every assignment here
    /// writes straight into storage that outlives this component.
    /// </summary>
    [HideInInspector]
    public Dictionary<RankingListType, List<RankingListInfo>> ranking_list_data_dict_ref;

    /// <summary>
    /// Dispatch table from list type to its Imple_ refresh method, filled in Init;
    /// RefreshRankingList refuses types missing from it.
    /// </summary>
    [HideInInspector]
    public Dictionary<RankingListType, RankingListRefreshAction> ranking_list_refresh_action_dict;

    /// <summary>
    /// 排名列表正在刷新标志，注意dict的key从0开始
    /// </summary>
    public Dictionary<RankingListType, bool> ranking_list_refreshing_flag;

    /// <summary>
    /// Stays empty until Init reads the device identifier.
    /// </summary>
    private string device_id = "";

    /// <summary>
    /// 这种操作应该在前置刷新动作完成后执行
    /// </summary>
    /// <param name="_ranking_list_type"></param>
    public void SetRankingList(RankingListType _ranking_list_type)
    {
        // Only changes which list later calls use; it neither fetches nor displays, so
        // ShowRankingList must follow.
        current_ranking_list_type = _ranking_list_type;
    }

    /// <summary>
    /// 排行榜的显示激活函数
    /// 这个函数会先检查想要激活的榜单有没有数据，如果有的话那么直接执行动作加载
    /// 如果没有那么启动刷新协程，在协程执行完毕后执行加载
    /// </summary>
    public void ShowRankingList()
    {
        // An empty list triggers a refresh that displays on success. If a refresh of that type is
        // already running, the call does nothing, and the running refresh shows the list only if
        // it was started with show set.
        if (!ranking_list_data_dict_ref.ContainsKey(current_ranking_list_type) || ranking_list_data_dict_ref[current_ranking_list_type].Count == 0)
        {
            RefreshRankingList(current_ranking_list_type, true);//刷新函数自带防止重复加载的功能
        }
        else
        {
            ShowRankingListNoCheck();
        }
    }


    public void ShowRankingListNoCheck()
    {
        // Always displays the current type, whatever list was just refreshed, and always passes
        // template 0 together with true.
        vertical_items_shower_script.vertical_items_shower.LoadFromItem(
            ItemGener,
            ranking_list_data_dict_ref[current_ranking_list_type],
            item_template_array[0],
            true
        );
    }

    /// <summary>
    /// 刷新列表的派发动作
    /// 统一由此入口进入
    /// </summary>
    /// <param name="_ranking_list_type"></param>
    public void RefreshRankingList(RankingListType _ranking_list_type, bool show_after_refresh)
    {

        // A type without a delegate, such as the RankingListType_Num sentinel, logs an error and
        // returns without touching its flag.
        if (!ranking_list_refresh_action_dict.ContainsKey(_ranking_list_type))
        {
            Debug.LogError("缺失刷新某排行榜的函数！");
            return;
        }

        // Duplicate guard: while a refresh of this type is running, further requests are dropped
        // rather than queued.
        if (!ranking_list_refreshing_flag[_ranking_list_type])
        {
            ranking_list_refreshing_flag[_ranking_list_type] = true;
            ranking_list_refresh_action_dict[_ranking_list_type].Invoke(show_after_refresh, _ranking_list_type);
        }
    }

    /// <summary>
    /// The list type is passed in so each implementation writes its result and clears the flag in
    /// the slot it was started for.
    /// </summary>
    [HideInInspector]
    public delegate void RankingListRefreshAction(bool show_after_refresh, RankingListType _ranking_list_type);

    [HideInInspector]
    public enum RankingListType
    {
        Top_List,
        Near_List,
        Hof_List,
        /// <summary>
        /// Count sentinel used as a loop bound in Init and RefreshAllRankingList, so it must stay
        /// last.
        /// </summary>
        RankingListType_Num
    }

    public void RefreshAllRankingList()
    {
        // Starts a refresh with display for every type. Each success calls ShowRankingListNoCheck
        // on the current type, so the view may reload up to three times.
        for (int i = (int)RankingListType.Top_List; i < (int)RankingListType.RankingListType_Num; i++)
        {
            Debug.Log((RankingListType)i);
            RefreshRankingList((RankingListType)i, true);
        }
    }

    public void RefreshCurrentRankingList()
    {
        RefreshRankingList(current_ranking_list_type, true);
    }

    /// <summary>
    /// 刷新前50用户的排行榜数据
    /// </summary>
    public void Imple_RefreshTopPlayer(bool _is_show_after_refresh, RankingListType _ranking_list_type)
    {
        // Asks for 100 entries.
        StartCoroutine(WebOperator.WebOperatorFunctions.GetTopRankingListProcedure(100,
            req_err =>
            {
                // On failure, the flag is cleared and a tip is shown. The cached list, possibly
                // empty, is still displayed when requested so the view is not left blank.
                ranking_list_refreshing_flag[_ranking_list_type] = false;
                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_01"));
                if (_is_show_after_refresh) ShowRankingListNoCheck();
            },
            res =>
            {
                Debug.Log("刷新完成");

                List<RankingListInfo> new_ranking_list = new List<RankingListInfo>();
                foreach (var item in res)
                {
                    new_ranking_list.Add(new RankingListInfo(item));
                }

                // Assigning a new list replaces the old one, so removed players disappear.
                ranking_list_data_dict_ref[_ranking_list_type] = new_ranking_list;//注意这是一个强制覆盖的操作而不是添加

                ranking_list_refreshing_flag[_ranking_list_type] = false;

                if (_is_show_after_refresh) ShowRankingListNoCheck();
            }));
    }

    /// <summary>
    /// 刷新附近50用户的排行榜数据
    /// </summary>
    public void Imple_RefreshNearPlayer(bool _is_show_after_refresh, RankingListType _ranking_list_type)
    {
        // Asks for 50 entries around this device, identified by device_id.
        StartCoroutine(WebOperator.WebOperatorFunctions.GetNearRankingListProcedure(50, device_id,
            req_err =>
            {
                ranking_list_refreshing_flag[_ranking_list_type] = false;

                // Response code 404 and response code 403 each get their own tip; any other
                // failure gets the general error tip.
                if (req_err.responseCode == 404)
                {
                    Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_06"));
                }
                else if (req_err.responseCode == 403)
                {
                    Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_07"));
                }
                else
                {
                    Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_01"));
                }
                if (_is_show_after_refresh) ShowRankingListNoCheck();
            },
            res =>
            {
                Debug.Log("刷新完成");

                List<RankingListInfo> new_ranking_list = new List<RankingListInfo>();
                foreach (var item in res)
                {
                    new_ranking_list.Add(new RankingListInfo(item));
                }

                ranking_list_data_dict_ref[_ranking_list_type] = new_ranking_list;//注意这是一个强制覆盖的操作而不是添加

                ranking_list_refreshing_flag[_ranking_list_type] = false;

                if (_is_show_after_refresh) ShowRankingListNoCheck();
            }));
    }


    //刷新高光时刻
    public void Imple_RefreshHofPlayer(bool _is_show_after_refresh, RankingListType _ranking_list_type)
    {
        // Starts from 0, the first page. Later pages are added by the bottom-drag callback in
        // Init.
        StartCoroutine(WebOperator.WebOperatorFunctions.GetHOFListProcedure(
            0,
            5,
            req_err =>
            {
                ranking_list_refreshing_flag[_ranking_list_type] = false;

                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_01"));
                if (_is_show_after_refresh) ShowRankingListNoCheck();
            },
            res =>
            {
                Debug.Log("刷新完成");

                List<RankingListInfo> actual_hof_list = new List<RankingListInfo>();
                HashSet<int> appear_set = new HashSet<int>();

                foreach (var item in res)
                {
                    if (!appear_set.Contains(item.hof_room_id))
                    {
                        appear_set.Add(item.hof_room_id);

                        WebModels.HofRoomItem hofRoomItem = new WebModels.HofRoomItem();
                        hofRoomItem.hof_room_id = item.hof_room_id;
                        hofRoomItem.start_date = item.start_date;
                        hofRoomItem.end_date = item.end_date;
                        actual_hof_list.Add(new RankingListInfo(hofRoomItem));
                    }

                    WebModels.UserViewItem userViewItem = new WebModels.UserViewItem(item); ;
                    actual_hof_list.Add(new RankingListInfo(userViewItem));
                }

                // Replacing the list also resets paging: the next bottom drag counts rooms in this
                // fresh first page only.
                ranking_list_data_dict_ref[_ranking_list_type] = actual_hof_list;//注意这是一个强制覆盖的操作而不是添加

                ranking_list_refreshing_flag[_ranking_list_type] = false;

                if (_is_show_after_refresh) ShowRankingListNoCheck();
            }));
    }

    /// <summary>
    /// 用户信息的项生成函数
    /// </summary>
    /// <param name="item_template"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    [Obsolete("这是一个朴素的项生成函数,认为项不会根据信息的不同而发生外观的变化")]
    private RectTransform NormalItemGener(RectTransform item_template, RankingListInfo info)
    {
        // Assumes the template has at least four Text children in this order, and one Image that
        // is tinted for the player's own row.
        RectTransform item = Instantiate(item_template);

        var texts = item.GetComponentsInChildren<Text>();

        WebModels.UserViewItem true_item = info.user_info_item;

        texts[0].text = "名称：" + true_item.nickname;
        texts[1].text = "击杀数：\n" + true_item.game_killed_num.ToString();
        texts[2].text = "分数：" + true_item.game_score.ToString();
        texts[3].text = "排名：" + true_item.order_index.ToString();

        if (true_item.device_id == device_id)
        {
            item.GetComponentInChildren<Image>().color = new Color(1f, 0.8f, 0.8f);
        }

        return item;
    }

    private RectTransform ItemGener(RectTransform item_template, RankingListInfo info)
    {
        RectTransform out_item;
        // The template's ScoreItemSelector supplies one prefab for user rows and one for room
        // rows.
        ScoreItemSelector selector = item_template.GetComponent<ScoreItemSelector>();

        if (info.info_type == RankingListInfo.InfoType.NORMAL)
        {
            out_item = Instantiate(selector.user_info_item);
            UserInfoItemAssembler r = out_item.GetComponent<UserInfoItemAssembler>();

            r.name_text.text = info.user_info_item.nickname;
            // Each prefab text works as a format string with a {0} placeholder. Because out_item
            // is a fresh instance, the text still holds that pattern every time.
            r.score_text.text = string.Format(r.score_text.text, info.user_info_item.game_score.ToString());
            r.kill_num_text.text = string.Format(r.kill_num_text.text, info.user_info_item.game_killed_num.ToString());
            r.wave_num_text.text = string.Format(r.wave_num_text.text, info.user_info_item.game_wave_num.ToString());

            r.country_or_region_text.text = "中国";

            //奖牌还是主动排名显示
            if (info.user_info_item.order_index > 3)
            {
                r.medal_image.enabled = false;
                r.order_text.text = string.Format(r.order_text.text, info.user_info_item.order_index.ToString());
            }
            else
            {
                r.order_text.enabled = false;
                r.medal_image.sprite = medal_sprites[Math.Min(info.user_info_item.order_index - 1, medal_sprites.Length - 1)];
            }

            // The server nickname on the player's own row is replaced with the locally stored one,
            // and the row gets the self sprites.
            if (device_id == info.user_info_item.device_id)
            {
                r.name_text.text = Game_Data.Ins().Nick_Name;
                r.bg.sprite = self_bg;
                r.bar_image.sprite = self_bar;
            }
        }
        else if (info.info_type == RankingListInfo.InfoType.ROOM)
        {
            out_item = Instantiate(selector.hof_room_item);
            HofRoomItemAssembler r = out_item.GetComponent<HofRoomItemAssembler>();

            r.room_text.text = string.Format(r.room_text.text, info.hof_room_item.hof_room_id.ToString());
            // The room row's time pattern takes two placeholders: {0} for the start date and {1}
            // for the end date.
            r.time_text.text = string.Format(r.time_text.text, info.hof_room_item.start_date, info.hof_room_item.end_date);

        }
        else
        {
            // Any other info type falls back to a user row labelled as undefined, so the list
            // still gets an item for every entry.
            out_item = Instantiate(selector.user_info_item);
            UserInfoItemAssembler r = out_item.GetComponent<UserInfoItemAssembler>();

            r.name_text.text = "未定义的信息类型";
        }

        return out_item;
    }
}
