/*
 * Runs the endless-mode item reinforcement panel. Each showing rolls four distinct items the
 * fighting character may use, lets the player select one, and applies a fixed count (doubled after
 * a rewarded ad) to equipment slots 1 and up. Every reroll path calls Refresh, Reset_Element and
 * Refresh_Info in that order to reroll the data, redraw the cards and redraw the info pane.
 * Rerolls cost either gold, which grows by a fixed step per paid reroll, or a rewarded ad. When
 * Apply finds no slot to refill or replace, the item waits in overflow_item until Drop_Item
 * decides which slot gives way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 无尽模式道具强化控制器
/// </summary>
public class Reinforce_Mgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Ins returns null until the component has awoken.
    /// </summary>
    private static Reinforce_Mgr instance;

    /// <summary>
    /// Refresh fills this with four items; card i shows entry i, and select_id indexes it.
    /// </summary>
    private List<Rule.Skill_Data> reinforce_item = new List<Rule.Skill_Data> ();
    /// <summary>
    /// -1 means nothing is selected. Apply and Show_Info index reinforce_item with this value, so
    /// they need a selection first.
    /// </summary>
    private int select_id = -1;

    #region Inspector 
    [SerializeField] private Text Item_Title;
    [SerializeField] private Text Item_Dec;
    [SerializeField] private Text gold_txt;
    [SerializeField] private GameObject info_obj;
    [SerializeField] private GameObject double_obj;
    [SerializeField] private GameObject gold_refresh_obj;
    [SerializeField] private GameObject refresh_obj;
    [SerializeField] private GameObject fake_apply;
    [SerializeField] private GameObject true_apply;
    [SerializeField] private GameObject drop_pop;
    [SerializeField] private List<Reinforce_Element> ele_list;
    [SerializeField] private List<Reinforce_Element> drop_ele_list;
    #endregion 

    public static Reinforce_Mgr Ins ()
    {
        return instance;
    }

    /// <summary>
    /// Holds the item waiting for a slot when every slot is occupied and still has charges.
    /// </summary>
    private Rule.Skill_Data overflow_item;

    // 要花的钱 
    private int gold_cost;
    // 金币刷新个数
    private int gold_refresh_count;
    // 双倍加成
    private bool is_double;

    private void Awake ()
    {
        instance = this;
    }


    /// <summary>
    /// 显示界面 
    /// </summary>
    public void Do_Show ()
    {
        // Re-enables the double button and clears is_double before Reset_Element, so the cards
        // show the base count.
        double_obj.SetActive (true);
        select_id = - 1;
        is_double = false;
        Refresh ();
        Reset_Element ();
        Refresh_Info ();
        drop_pop.SetActive (false);

        // 金币刷新重置为 300
        gold_cost = Define.ENDLESS_REFRESH_COST;
        gold_refresh_count = 0;
        gold_txt.text = gold_cost.ToString ();
        // If the price is affordable, the gold reroll button shows with the price in
        // BUTTON_COLOR[0]. Otherwise the ad reroll button takes its place and the price turns
        // BUTTON_COLOR[1].
        if( Game_Data.Ins().Gold >= gold_cost)
        {
            gold_txt.color = Define.BUTTON_COLOR [0];
            gold_refresh_obj.SetActive (true);
            refresh_obj.SetActive (false);
        }
        else 
        {
            gold_txt.color = Define.BUTTON_COLOR [1];
            gold_refresh_obj.SetActive (false);
            refresh_obj.SetActive (true); 
        }
    }


    // 刷新右边信息栏
    private void Refresh_Info ()
    {
        // Without a selection, the fake apply button replaces the real one and the info panel is
        // hidden.
        if( select_id == -1)
        {
            Item_Title.text = "";
            // 请选择一个道具
            Item_Dec.text = I2.Loc.LocalizationManager.GetTermTranslation ("UI_Reinforce_Select");
            Item_Dec.alignment = TextAnchor.MiddleCenter;

            fake_apply.SetActive (true);
            true_apply.SetActive (false);
            info_obj.SetActive (false);
        }
        else 
        {
            Rule.Skill_Data data = reinforce_item [select_id];
            Item_Title.text = I2.Loc.LocalizationManager.GetTermTranslation (data.Name_Key);
            Item_Dec.text = I2.Loc.LocalizationManager.GetTermTranslation (data.Func_Des_Key);
            Item_Dec.alignment = TextAnchor.UpperLeft;

            fake_apply.SetActive (false);
            true_apply.SetActive (true);
            info_obj.SetActive (true);            
        }
    }

    // 刷新道具
    public void Reset_Element ()
    {
        // Each card's count is ENDLESS_REINFORCE_COUNT, doubled after the ad. Apply, Show_Drop_Pop
        // and Drop_Item repeat the same computation, so the shown and granted counts agree.
        int amount = Define.ENDLESS_REINFORCE_COUNT;
        if( is_double )
        {
            amount *= 2;
        }
        for (int i = 0; i < reinforce_item.Count; i++ )
        {
            ele_list [i].Set_Skill (i, reinforce_item [i], amount, false);
        }
    }

    // 刷新数据
    public void Refresh ()
    {
        reinforce_item.Clear ();

        // 静默随机，然后清空列表
        List<Rule.Skill_Data> temp_data = new List<Rule.Skill_Data> ();
        // The candidate pool is every skill row flagged Is_Item that Utils.Can_Charater_Use_Item
        // allows for the current fighting character.
        foreach( KeyValuePair<string, Rule.Skill_Data> skill_data in Sys_Data.Ins().Skill )
        {
            // 满足角色使用条件
            if( skill_data.Value.Is_Item == true && Utils.Can_Charater_Use_Item (Game_Data.Ins().Fighting_Character, skill_data.Key) )
            {
                temp_data.Add (skill_data.Value);
            }
        }


        // Draws four without repeats by removing each pick from the pool. For example, a pool of 6
        // gives draw ranges of 6, 5, 4 and 3. The pool needs at least four candidates.
        for ( int i = 0; i < 4; i++ )
        {
            int rand_id = Random.Range (0, temp_data.Count);
            reinforce_item.Add (temp_data [rand_id]);
            temp_data.RemoveAt (rand_id);   // 不重复随机
        }
    }

    // 显示当前选中道具
    public void Select_Element (int id)
    {
        select_id = id;
        // Only the card at the selected index is marked; all others are cleared.
        for( int i = 0; i < ele_list.Count; i++ )
        {
            ele_list [i].Set_Select_Mark (i == select_id);
        }
        Refresh_Info ();
    }

    // 点击切换
    public void Refresh_Click ()
    {
        // Rerolls by ad only when one is ready; the result arrives in Refresh_Callback.
        if( Ad_Manager.Ins().Has_Ad_Ready () )
        {
            Ad_Manager.Ins().Show_Ad(true, Refresh_Callback);
        }
        else 
        {
            Game_UI_Root.Ins().Show_Float_Tip (I2.Loc.LocalizationManager.GetTermTranslation ("UI_Warming_Not_Ad"));
        }
    }
    public void Gold_Refresh_Click ()
    {
        // With a base cost of 300, successive paid rerolls cost 300, 600, 900 and so on. The price
        // colour is then rechecked against the gold left after paying.
        if( Game_Data.Ins().Gold >= gold_cost )
        {
            Game_Data.Ins().Gold -= gold_cost;
            gold_cost += Define.ENDLESS_REFRESH_COST; // 刷新成功 +300
            gold_txt.text = gold_cost.ToString ();
            if( Game_Data.Ins().Gold >= gold_cost )
            {
                gold_txt.color = Define.BUTTON_COLOR [0];
            }
            else 
            {
                gold_txt.color = Define.BUTTON_COLOR [1];
            }

            select_id = -1;
            Refresh ();
            Reset_Element ();
            Refresh_Info ();
            // The counter only grows here. After the 3rd, 6th and later multiples of three paid
            // rerolls, or once the next price is unaffordable, the gold button gives way to the ad
            // button until an ad reroll restores it.
            gold_refresh_count++;
            // 使用 3 次1次将不使用金币刷新
            if( gold_refresh_count % 3 == 0 || Game_Data.Ins().Gold < gold_cost )
            {
                gold_refresh_obj.SetActive (false);
                refresh_obj.SetActive (true);
            }
        }
        else 
        {
            Game_UI_Root.Ins().Show_Float_Tip (I2.Loc.LocalizationManager.GetTermTranslation ("UI_Warming_Not_Enough_Money"));
        }
    }
    private void Refresh_Callback(bool is_success)
    {
        // A completed ad logs a TalkingData ad event, rerolls, and brings back the gold button if
        // the current price is affordable; the price itself stays as it was.
        if ( is_success )
        {
            var temp_dic = new Dictionary <string, object> ();
            temp_dic.Add ("分布", "刷新道具");
            TalkingDataGA.OnEvent ("广告点", temp_dic);

            select_id = -1;
            Refresh ();
            Reset_Element ();
            Refresh_Info ();

            // 刷新广告点击之后要恢复按钮背景
            if( Game_Data.Ins().Gold >= gold_cost )
            {
                gold_refresh_obj.SetActive (true);
                refresh_obj.SetActive (false);
            }
        }
        else 
        {
            Game_UI_Root.Ins().Show_Float_Tip (I2.Loc.LocalizationManager.GetTermTranslation ("UI_Warming_Ad_Not_Complete"));
        }
    }

    // 使加成翻倍
    public void Double_Count ()
    {
        if( Ad_Manager.Ins().Has_Ad_Ready () )
        {
            Ad_Manager.Ins().Show_Ad(true, Double_Callback);
        }
        else 
        {
            Game_UI_Root.Ins().Show_Float_Tip (I2.Loc.LocalizationManager.GetTermTranslation ("UI_Warming_Not_Ad"));
        }
    }
    private void Double_Callback(bool is_success)
    {
        if ( is_success )
        {
            var temp_dic = new Dictionary <string, object> ();
            temp_dic.Add ("分布", "无尽双倍道具");
            TalkingDataGA.OnEvent ("广告点", temp_dic);

            // 加成翻倍
            is_double = true;
            // Hiding the button limits doubling to once per showing; Do_Show brings it back.
            double_obj.SetActive (false);

            // 重新做加成并设置 icon
            Reset_Element ();

            // 然后结算信息重新刷新
            if( select_id >= 0 )
            {
                // Reselecting after Reset_Element restores the selection mark on the redrawn cards
                // and refreshes the info pane.
                Select_Element (select_id);
            }
        }
        else 
        {
            Game_UI_Root.Ins().Show_Float_Tip (I2.Loc.LocalizationManager.GetTermTranslation ("UI_Warming_Ad_Not_Complete"));
        }
    }

    /// <summary>
    /// 应用当前选中的道具到 skill_list 中
    /// </summary>
    public void Apply ()
    {
        // Both passes skip slot 0. The first pass refills a slot that already holds the same item
        // Index. The second pass takes the first empty or depleted slot through Replace_Skill and
        // fills it. For example, with four slots holding A, B, C (0 left) and D, choosing E
        // replaces slot 3.
        int amount = Define.ENDLESS_REINFORCE_COUNT;
        if( is_double )
        {
            amount *= 2;
        }
        Rule.Skill_Data data = reinforce_item [select_id];
        bool is_success = false;
        for ( int i = 1; i < Define.EQUIP_COUNT; i++ )
        {
            // 如果已经装备有相同道具，则加成已存在的
            if( Game_Manager.Ins().skill_list [i] != null && Game_Manager.Ins().skill_list[i].skill_data.Index == data.Index )
            {
                Game_Manager.Ins().skill_list [i].Refill (amount);
                is_success = true;
                break;
            }
        }

        if( is_success == false )
        {
            // 寻找合适的格子替换掉
            for( int i = 1; i < Define.EQUIP_COUNT; i++ )
            {
                if( Game_Manager.Ins().skill_list [i] == null || Game_Manager.Ins().skill_list[i].equip_count <= 0 )
                {
                    Game_Manager.Ins().Replace_Skill (i, data);
                    Game_Manager.Ins().skill_list [i].Refill (amount);
                    is_success = true;
                    break;
                }
            }
        }

        // 道具全满，弹出丢弃道具栏
        if( is_success == true )
        {
            // Overflow happens only when every slot is filled and still has charges.
            Game_UI_Root.Ins().Endless_Reinforce_End ();
        }
        else 
        {
            // 此时设置 overflow_item = 当前加成的道具 
            overflow_item = data;
            Show_Drop_Pop ();
        }
    }

    // 显示丢弃选项
    private void Show_Drop_Pop ()
    {
        int amount = Define.ENDLESS_REINFORCE_COUNT;
        if( is_double )
        {
            amount *= 2;
        }        
        // This is reached only when Apply's second pass found every slot non-null with charges
        // left, so reading skill_data here has a skill to read. Card i - 1 shows slot i with its
        // remaining count.
        for( int i = 1; i < Define.EQUIP_COUNT; i++ )
        {
            drop_ele_list [i - 1].Set_Skill (i, Game_Manager.Ins().skill_list [i].skill_data, Game_Manager.Ins().skill_list[i].equip_count, true);
        }

        // 第五个加载新的道具
        drop_ele_list [4].Set_Skill (5, overflow_item, amount, true);

        drop_pop.SetActive (true);
    }

    // 丢弃道具选择
    public void Drop_Item (int id)
    {
        // id 为 5 则抛弃新道具
        if( id != 5 )
        {
            int amount = Define.ENDLESS_REINFORCE_COUNT;
            if( is_double )
            {
                amount *= 2;
            }
            Game_Manager.Ins().Replace_Skill (id, overflow_item);
            Game_Manager.Ins().skill_list [id].Refill (amount);
        }

        Game_UI_Root.Ins().Endless_Reinforce_End ();
    }

    /// <summary>
    /// 显示选中道具信息面板
    /// </summary>
    public void Show_Info ()
    {
        // Requires a selection, since select_id indexes reinforce_item directly.
        Game_UI_Root.Ins().Show_Item_Info (reinforce_item [select_id].Index);
    }
}
