/*
 * Runs a confirmation popup that charges gold for one of four kinds of upgrade or unlock, either
 * at full price or at a 60% price after a watched ad. Show must be called first: it stores the
 * cost, the cost kind and a success callback, fills the texts and picks the discount or normal
 * layout. Fully_Purchase charges at once. Ad_Purchase starts an ad, and the charge happens in
 * Ad_Callback only when the ad succeeds. Either successful path runs the callback once, hides the
 * popup and sends TalkingData events chosen by cost_type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using LitJson;
using DG.Tweening;

public class Gold_Cost_Pop_Mgr : MonoBehaviour
{
    [SerializeField]
    Text title_txt;
    [SerializeField]
    Text des_txt;
    [SerializeField]
    Text full_price_txt;
    [SerializeField]
    Text gold_price_txt;
    [SerializeField]
    Text cut_price_txt;
    [SerializeField]
    GameObject discount_obj;
    [SerializeField]
    GameObject normal_obj;

    /// <summary>
    /// Set by Show and read later by the purchase methods, so they hold the prices of the most
    /// recent Show.
    /// </summary>
    int full_price;
    int cut_price;
    /// <summary>
    /// Stored by Show, run at most once per successful purchase, then cleared.
    /// </summary>
    Define.CallBack purchase_callback;
    int cost_type;//0是解锁生产线，1是升级生产线，2是解锁角色，3是升级角色

    public void Show(int c_type, string title, string des, int cost, bool has_discount, Define.CallBack cb)
    {
        cost_type = c_type;
        gameObject.SetActive(true);
        title_txt.text = title;
        des_txt.text = des;
        full_price = cost;
        full_price_txt.text = cost.ToString();
        gold_price_txt.text = cost.ToString();
        // Both price labels use the first button colour when the player can afford the full price,
        // and the second colour otherwise.
        if (Game_Data.Ins().Gold >= full_price)
        {
            full_price_txt.color = Define.BUTTON_COLOR[0];
            gold_price_txt.color = Define.BUTTON_COLOR[0];
        }
        else
        {
            full_price_txt.color = Define.BUTTON_COLOR[1];
            gold_price_txt.color = Define.BUTTON_COLOR[1];
        }
        if (has_discount)
        {
            // Rounds down, so a cost of 1234 gives 0.6 × 1234 = 740.4, shown as 740.
            cut_price = Mathf.FloorToInt(0.6f * cost);
            cut_price_txt.text = cut_price.ToString();
            // Only one of the two layouts is active at a time.
            discount_obj.SetActive(true);
            normal_obj.SetActive(false);
        }
        else
        {
            discount_obj.SetActive(false);
            normal_obj.SetActive(true);
        }
        purchase_callback = cb;
    }

    /// <summary>
    /// Charges full_price only if current gold covers it. Otherwise it shows a localized
    /// not-enough-money tip and leaves the popup open.
    /// </summary>
    public void Fully_Purchase()
    {
        if (Game_Data.Ins().Gold >= full_price)
        {
            Game_Data.Ins().Gold -= full_price;
            Audio_Manager.Ins().play_se("Purchase");
            // The callback runs before Close and is nulled afterwards, so a later purchase without
            // a new Show cannot run it again.
            if (purchase_callback != null)
            {
                purchase_callback();
                purchase_callback = null;
            }
            Close();
            // Each cost_type sends its own events and an item spend of full_price. Case 2 sends no
            // amount event, and any value outside 0 to 3 sends nothing.
            switch (cost_type)
            {
                case 0:
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    // Integer division floors the amount to a whole thousand, e.g. 12345 / 1000 *
                    // 1000 = 12000.
                    dic.Add("金额", (full_price / 1000 * 1000).ToString());
                    TalkingDataGA.OnEvent("全额解锁生产线", dic);
                    Dictionary<string, object> dic2 = new Dictionary<string, object>();
                    dic2.Add("分布", "解锁生产线");
                    TalkingDataGA.OnEvent("金币全额", dic2);
                    TDGAItem.OnPurchase("解锁生产线花费", 1, full_price);
                    break;
                case 1:
                    Dictionary<string, object> dic3 = new Dictionary<string, object>();
                    dic3.Add("金额", (full_price / 1000 * 1000).ToString());
                    TalkingDataGA.OnEvent("全额升级生产线", dic3);
                    Dictionary<string, object> dic4 = new Dictionary<string, object>();
                    dic4.Add("分布", "升级生产线");
                    TalkingDataGA.OnEvent("金币全额", dic4);
                    TDGAItem.OnPurchase("升级生产线花费", 1, full_price);
                    break;
                case 2:
                    Dictionary<string, object> dic5 = new Dictionary<string, object>();
                    dic5.Add("分布", "解锁角色");
                    TalkingDataGA.OnEvent("金币全额", dic5);
                    TDGAItem.OnPurchase("解锁角色花费", 1, full_price);
                    break;
                case 3:
                    Dictionary<string, object> dic6 = new Dictionary<string, object>();
                    dic6.Add("金额", (full_price / 1000 * 1000).ToString());
                    TalkingDataGA.OnEvent("全额升级角色", dic6);
                    Dictionary<string, object> dic7 = new Dictionary<string, object>();
                    dic7.Add("分布", "升级角色");
                    TalkingDataGA.OnEvent("金币全额", dic7);
                    TDGAItem.OnPurchase("升级角色花费", 1, full_price);
                    break;
                default:
                    break;
            }
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Not_Enough_Money"));
        }
    }

    /// <summary>
    /// The gold check here uses cut_price, but no gold is taken yet. The deduction waits for
    /// Ad_Callback, and no ad is requested when none is ready.
    /// </summary>
    public void Ad_Purchase()
    {
        if (Game_Data.Ins().Gold >= cut_price)
        {
            if (Ad_Manager.Ins().Has_Ad_Ready())
            {
                Ad_Manager.Ins().Show_Ad(true, Ad_Callback);
            }
            else
            {
                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
            }
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Not_Enough_Money"));
        }
    }

    /// <summary>
    /// Called by Ad_Manager when the ad ends. On success it deducts cut_price and follows the same
    /// callback, close and event sequence as Fully_Purchase.
    /// </summary>
    void Ad_Callback(bool is_success)
    {
        if (is_success)
        {
            Game_Data.Ins().Gold -= cut_price;
            Audio_Manager.Ins().play_se("Purchase");
            if (purchase_callback != null)
            {
                purchase_callback();
                purchase_callback = null;
            }
            Close();
            switch (cost_type)
            {
                case 0:
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    // The amount bucket is still rounded from full_price, while the item spend
                    // below records the discounted cut_price.
                    dic.Add("金额", (full_price / 1000 * 1000).ToString());
                    TalkingDataGA.OnEvent("广告打折解锁生产线", dic);
                    Dictionary<string, object> dic2 = new Dictionary<string, object>();
                    dic2.Add("分布", "解锁生产线");
                    TalkingDataGA.OnEvent("广告点", dic2);
                    TDGAItem.OnPurchase("解锁生产线花费", 1, cut_price);
                    break;
                case 1:
                    Dictionary<string, object> dic3 = new Dictionary<string, object>();
                    dic3.Add("金额", (full_price / 1000 * 1000).ToString());
                    TalkingDataGA.OnEvent("广告打折升级生产线", dic3);
                    Dictionary<string, object> dic4 = new Dictionary<string, object>();
                    dic4.Add("分布", "升级生产线");
                    TalkingDataGA.OnEvent("广告点", dic4);
                    TDGAItem.OnPurchase("升级生产线花费", 1, cut_price);
                    break;
                case 2:
                    Dictionary<string, object> dic5 = new Dictionary<string, object>();
                    dic5.Add("分布", "解锁角色");
                    TalkingDataGA.OnEvent("广告点", dic5);
                    TDGAItem.OnPurchase("解锁角色花费", 1, cut_price);
                    break;
                case 3:
                    Dictionary<string, object> dic6 = new Dictionary<string, object>();
                    dic6.Add("金额", (full_price / 1000 * 1000).ToString());
                    TalkingDataGA.OnEvent("广告打折升级角色", dic6);
                    Dictionary<string, object> dic7 = new Dictionary<string, object>();
                    dic7.Add("分布", "升级角色");
                    TalkingDataGA.OnEvent("广告点", dic7);
                    TDGAItem.OnPurchase("升级角色花费", 1, cut_price);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // An unfinished ad charges nothing. The popup stays open and the callback stays
            // pending.
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
        }
    }

    /// <summary>
    /// Only hides the object. The stored prices and callback remain until the next Show.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
