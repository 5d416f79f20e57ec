/*
 * Shows the stage clear result: kill counts, a one-time item unlock, and a gold reward that is
 * credited at once while its shown value counts up. Do_Show also records progress through
 * Unlock_Stage and sends analytics. An optional rewarded ad credits the same gold a second time.
 * Update copies the animated show_gold and ad_gold into their texts every frame, and Do_Close
 * saves and returns to the start scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 关卡结算界面控制器 
/// </summary>
public class Victory_Stage : Menu_Manager
{
    #region Inspector
    [SerializeField] private GameObject unlock_obj;
    [SerializeField] private Image unlock_rank;
    [SerializeField] private Image unlock_icon;
    [SerializeField] private Image unlock_type;
    [SerializeField] private Text  unlock_info;
    [SerializeField] private Text kill_count_txt;
    [SerializeField] private Text kill_score_txt;
    [SerializeField] private Text raw_gold_txt;
    [SerializeField] private Text gold_factor_txt;
    [SerializeField] private Text character_bouns_txt;
    [SerializeField] private Text result_gold_txt;
    [SerializeField] private Text double_gold_txt;
    [SerializeField] private GameObject reward_up_obj;
    [SerializeField] private Transform close_trans;

    // 放弃加成，金币划线
    [SerializeField] private GameObject gold_delete;
    #endregion

    // 最后一项等于含折扣加成的 gold 
    private int gold;
    /// <summary>
    /// The value the result text displays; a tween drives it.
    /// </summary>
    private int show_gold;
    private float gold_factor = 1;
    private float calculate_time = 1;
    float timer = 0;

    /// <summary>
    /// Animated doubled total shown after the reward ad.
    /// </summary>
    private int ad_gold = 0;
    private int ad_skill = 0;
    private void Update ()
    {
        // 随着 show_gold 的变化刷新显示
        result_gold_txt.text = show_gold.ToString ();
        timer += Time.deltaTime;

        // 随着 ad_gold 的变化
        double_gold_txt.text = ad_gold.ToString ();
    }
    

    public override void Do_Show ()
    {
        // 广告按钮双倍金币
        gold_delete.SetActive (false);
        double_gold_txt.gameObject.SetActive (false);
    
        // 各项数字
        kill_count_txt.text = Game_Manager.Ins ().kills_count.ToString();
        kill_score_txt.text = Game_Manager.Ins ().kill_reward.ToString();

        // 先将解锁设置为不可见，然后检查是否有解锁，有解锁则可见并设置列表高度
        Stage_Lock lock_data = Game_Data.Ins ().Stage_Lock[Game_Manager.Stage_Index];

        // 解锁情况
        bool is_unlock = false;
        // The item unlock only fires while Unlock_Double_Amount is still false. Unlock_Stage,
        // called below, sets it true, so this check must stay before that call or it would never
        // fire.
        if( lock_data.Unlock_Double_Amount == false )
        {
            Rule.Stage_Data stage_data = Sys_Data.Ins ().Stage [Game_Manager.Stage_Index];
            // An empty key or "NoUse" marks a stage with no item to unlock.
            if( stage_data.Unlock_Item.Length > 0 && stage_data.Unlock_Item != "NoUse" )
            {
                Rule.Skill_Data skill_data = Sys_Data.Ins().Skill[stage_data.Unlock_Item];
                Game_Data.Ins().Skill_Lock[skill_data.Index] = true;
                string item_name = I2.Loc.LocalizationManager.GetTermTranslation (skill_data.Name_Key);
                unlock_info.text = Insert_Value_Utils.Do_Insert_Value_By_Key ("UI_Unlock_Item_Des", item_name);
                is_unlock = true;
                // 设置表现
                unlock_rank.sprite = Texture_Manager.Ins().Skill_Rank [6];  // 解锁的都是 5 星
                unlock_icon.sprite = Texture_Manager.Ins().Skill_Icon [skill_data.UI_Key];
                unlock_type.sprite = Texture_Manager.Ins().Skill_Type_Icon [(int)skill_data.Item_Type];
            }
        }

        // The panel is 780 tall with the unlock row and 510 without it.
        if( is_unlock )
        {
            unlock_obj.SetActive (true);
            gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (500f, 780f);
        }
        else 
        {
            unlock_obj.SetActive (false);
            gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (500f, 510f);
        }

        Unlock_Stage ();

        // 检查关卡结束广告可用性
        if( Ad_Manager.Ins().Has_Ad_Ready () && Game_Data.Ins().Stage_Lock["4"].Unlock_Normal == true )
        {
            reward_up_obj.SetActive (true);
        }
        else 
        {
            reward_up_obj.SetActive (false);
            close_trans.DOLocalMoveX (0, 0);
        }

        // 角色加成
        character_bouns_txt.text = " x " + Game_Manager.Charm_Factor.ToString ("P0");

        // 赏金 = 一定和 kill_score 有关系的数值 ，计算（* 系数 * Game_Manager.charm_factor） 向上取整
        gold = Mathf.CeilToInt ((Game_Manager.Ins ().kill_reward / (float)Define.KILL_REWARD_FACTOR));

        // 初始化，以便计算动画
        show_gold = gold;

        // 因为显示的 gold_factor 和运行过程中并不统一（会小），所以展示效果时记一个临时值，作为具体计算使用 
        gold_factor = Math_Utils.Get_Reward_Factor ();
        // The factor also serves as the count-up duration in seconds, so a factor of 1.5 animates
        // for 1.5 s.
        calculate_time = gold_factor;
        // Worked example: kill_reward 250 with a factor of 100 gives ceil(2.5) = 3. With
        // gold_factor 1.5 and Charm_Factor 1.2, ceil(3 × 1.5 × 1.2) = ceil(5.4) = 6 is credited.
        gold = Mathf.CeilToInt (gold * gold_factor * Game_Manager.Charm_Factor);
        Game_Data.Ins().Gold += gold;

        raw_gold_txt.text = show_gold.ToString ();
        gold_factor_txt.text = " x " + gold_factor.ToString ("P0");
        result_gold_txt.text = show_gold.ToString ();
        // The getter returns 0, so the result text counts up from 0 to the credited gold, while
        // raw_gold_txt keeps the base amount.
        DOTween.To (()=> 0, x => show_gold = x, gold, calculate_time);
        base.Do_Show ();

        // 金额
        var temp_dic = new Dictionary <string, object> ();
        // Integer division rounds down to thousands; for example, 2345 is logged as "2000".
        temp_dic.Add ("金额", (gold / 1000 * 1000).ToString ());

        TalkingDataGA.OnEvent ("通关未翻倍", temp_dic);
        TDGAVirtualCurrency.OnReward (gold, "通关奖励");

        // 难度
        int difficult = 0;
        // Difficulty is the number of active modifiers, 0 to 4, and is appended to the mission
        // name.
        if (Game_Manager.Is_Double_Amount)
        {
            difficult ++;
        }
        if( Game_Manager.Is_Double_Hp )
        {
            difficult ++;
        }
        if( Game_Manager.Is_Blind )
        {
            difficult ++;
        }
        if (Game_Manager.Is_One_Blood)
        {
            difficult ++;
        }
        TDGAMission.OnCompleted (Game_Manager.Stage_Index + " 难度" + difficult.ToString ());
    }

    public override void Do_Close ()
    {
        base.Do_Close ();
        // KillAll stops every DOTween tween, including the count-ups, before the save and the
        // return to the start scene.
        DOTween.KillAll ();
        Save_Load_Manager.Ins().Save_Game ();
        Game_Manager.Auto_Enter_ID = 1;
        Game_UI_Root.Ins().Return_To_Start ();
    }

    public void Close ()
    {
        // 音效
        Game_UI_Root.Ins().Close_Menu ();
        Audio_Manager.Ins().play_se("Purchase");
    }

    public void Gold_Up ()
    {
        // Does not check ad readiness here; Do_Show only shows this button when an ad was ready.
        Ad_Manager.Ins().Show_Ad(true, Gold_Up_Callback);
    }

    private void Gold_Up_Callback (bool is_success)
    {
        if (is_success)
        {
            // 关闭 gold_up_obj 显示 close_btn
            reward_up_obj.SetActive (false);
            close_trans.DOLocalMoveX (0, 0);
            // 给 gold 翻倍 => 2 倍的 gold 保持比例
            Game_Data.Ins().Gold += gold;

            // ad_gold 动画
            DOTween.To (() => ad_gold, x => ad_gold = x, gold * 2, 2f);

            // 双倍 gold 显示，gold_delete 显示
            double_gold_txt.gameObject.SetActive (true);
            gold_delete.SetActive (true);

            // 记录额外获得的 gold
            TDGAVirtualCurrency.OnReward (gold, "通关奖励");

            // 打点数值
            int difficult = 0;
            if (Game_Manager.Is_Double_Amount)
                difficult++;
            if (Game_Manager.Is_Double_Hp)
                difficult++;
            if (Game_Manager.Is_Blind)
                difficult++;
            if (Game_Manager.Is_One_Blood)
                difficult++;
        
            var temp_dic1 = new Dictionary <string, object> ();
            temp_dic1.Add ("金额", (gold / 1000 * 1000).ToString ());
            TalkingDataGA.OnEvent ("通关广告翻倍", temp_dic1);

            // 广告打点
            var temp_dic2 = new Dictionary <string, object> ();
            temp_dic2.Add ("分布", "通关翻倍");
            TalkingDataGA.OnEvent ("广告点", temp_dic2);
        } 
        else 
        {
            Game_UI_Root.Ins().Show_Float_Tip (I2.Loc.LocalizationManager.GetTermTranslation ("UI_Warming_Ad_Not_Complete"));
        }
    }

    // 解锁逻辑
    private void Unlock_Stage ()
    {
        // Stage_Index must parse as an int and must exist as a Stage_Lock key.
        int id = int.Parse (Game_Manager.Stage_Index);
        var stage_lock_dic = Game_Data.Ins ().Stage_Lock;
        string next_stage_id = (id + 1).ToString ();

        // 解锁无尽模式
        if( id >= Define.ENDLESS_UNLOCK )
        {
            Game_Data.Ins().Endless_Unlock = true;
        }

        // The next stage is unlocked only if its key exists and it is still locked, so the last
        // stage unlocks nothing here.
        if( stage_lock_dic.ContainsKey (next_stage_id) && stage_lock_dic[next_stage_id].Unlock_Normal == false )
        {
            // 解锁正常难度 
            TData_Manager.Set_Level (id); 
            stage_lock_dic [next_stage_id].Unlock_Normal = true;
        }

        // 解锁下一难度 
        Stage_Lock stage_lock = stage_lock_dic [id.ToString ()];
        // Each difficulty unlock needs the previous modifier active in this run. Any clear unlocks
        // double amount, a double-amount clear unlocks double hp, and so on up to
        // Complete_All_Mode after a one-blood clear.
        if ( stage_lock.Unlock_Double_Amount == false )
        {
            stage_lock.Unlock_Double_Amount = true;
        }
        if( Game_Manager.Is_Double_Amount == true && stage_lock.Unlock_Double_Hp == false )
        {
            stage_lock.Unlock_Double_Hp = true;
        }
        if( Game_Manager.Is_Double_Hp == true && stage_lock.Unlock_Blind == false )
        {
            stage_lock.Unlock_Blind = true;
        }
        if( Game_Manager.Is_Blind == true && stage_lock.Unlock_One_Blood == false )
        {
            stage_lock.Unlock_One_Blood = true;
        }
        if (Game_Manager.Is_One_Blood == true && stage_lock.Complete_All_Mode == false )
        {
            stage_lock.Complete_All_Mode = true;
        }
        
        // 完成度更新
        int difficult = 0;
        if (Game_Manager.Is_Double_Amount)
        {
            difficult++;
        }
        if( Game_Manager.Is_Double_Hp )
        {
            difficult++;
        }
        if( Game_Manager.Is_Blind )
        {
            difficult++;
        }
        if (Game_Manager.Is_One_Blood)
        {
            difficult++;
        }

        // Keeps the best modifier count: a stored 3 stays 3 after a clear with 2.
        if( Game_Data.Ins().Achieve_Stage[Game_Manager.Stage_Index] < difficult )
        {
            Game_Data.Ins().Achieve_Stage[Game_Manager.Stage_Index] = difficult;
        }
    }

    /// <summary>
    /// 查看解锁道具信息
    /// </summary>
    public void Show_Info ()
    {
        // Uses the same rule as Do_Show to decide whether the stage has an unlock item.
        Rule.Stage_Data stage_data = Sys_Data.Ins ().Stage [Game_Manager.Stage_Index];
        if( stage_data.Unlock_Item.Length > 0 && stage_data.Unlock_Item != "NoUse" )
        {
            Rule.Skill_Data skill_data = Sys_Data.Ins().Skill[stage_data.Unlock_Item];
            Game_UI_Root.Ins().Show_Item_Info (skill_data.Index);
        }
    }
}
