/*
 * Speed-up popup that offers two paths: pay 600 gold or watch an ad. Show stores one callback per
 * path and colours the price by whether the player can afford it. Each callback runs at most once
 * per Show and is then cleared, and the popup closes after a successful path.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class Speed_Up_Pop_Mgr : MonoBehaviour
{

    [SerializeField]
    Text gold_txt;

    Define.CallBack gold_callback;
    Define.CallBack ad_callback;
    public void Show(Define.CallBack gold_cb, Define.CallBack ad_cb)
    {
        gold_callback = gold_cb;
        ad_callback = ad_cb;
        gold_txt.text = 600.ToString();
        // Button colour index 0 marks an affordable price and index 1 an unaffordable one.
        if(Game_Data.Ins().Gold>=600)
        {
            gold_txt.color = Define.BUTTON_COLOR[0];
        }
        else
        {
            gold_txt.color = Define.BUTTON_COLOR[1];
        }
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Gold_Speed_Up()
    {
        if (Game_Data.Ins().Gold >= 600)
        {
            Game_Data.Ins().Gold -= 600;
            Audio_Manager.Ins().play_se("Purchase");
            if (gold_callback != null)
            {
                gold_callback();
                // Cleared after running, so the callback fires only once per Show.
                gold_callback = null;
            }
            Close();
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Not_Enough_Money"));
        }
    }

    public void Ad_Speed_Up()
    {
        // During this tutorial step the ad is skipped and treated as watched, and then the
        // tutorial advances.
        if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_Speed_Up_2)
        {
            Ad_Callback(true);
            Start_UI_Root.Ins().tutorial_mgr.Go_Next();
        }
        else
        {
            if (Ad_Manager.Ins().Has_Ad_Ready())
            {
                // Ad_Callback receives whether the ad completed.
                Ad_Manager.Ins().Show_Ad(false, Ad_Callback);
            }
            else
            {
                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
            }
        }
    }

    void Ad_Callback(bool is_success)
    {
        if (is_success)
        {
            // If no ad callback is stored, a successful ad leaves the popup open.
            if (ad_callback != null)
            {
                ad_callback();
                ad_callback = null;
                Close();
            }
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
        }
    }
}
