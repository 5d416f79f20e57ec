/*
 * Seven-day sign-in menu. Refresh fills each day's title and reward text from localization terms
 * and marks each day as claimed, claimable or not yet open. Do_Sign_In grants a reward only for
 * the current day's index. It also requires that the game time has been updated and that the last
 * sign-in fell on another date. It then advances the index, records the time, redraws the menu,
 * saves the game and reports an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class Sign_In_Mgr : Menu_Manager
{
    [SerializeField]
    List<Text> title_list;
    [SerializeField]
    List<Text> des_list;
    [SerializeField]
    List<GameObject> btn_list;
    [SerializeField]
    List<GameObject> get_list;

    public override void Do_Show()
    {
        base.Do_Show();
        Refresh();
    }

    public override void Do_Close()
    {
        base.Do_Close();
    }

    void Refresh()
    {
        // Each list needs at least seven entries, or the indexing throws.
        for (int i = 0; i < 7; i++)
        {
            int index = i + 1;
            title_list[i].text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Sign_In_Day",index.ToString());
            des_list[i].text = LocalizationManager.GetTermTranslation("UI_Sign_In_Reward_"+index.ToString());
            // For example, with Sign_In_Index 3, days 1–3 show their claimed mark, day 4 shows its
            // button and days 5–7 show neither.
            if (i<Game_Data.Ins().Sign_In_Index)
            {
                get_list[i].SetActive(true);
                btn_list[i].SetActive(false);
            }
            else if(i==Game_Data.Ins().Sign_In_Index)
            {
                get_list[i].SetActive(false);
                btn_list[i].SetActive(true);
            }
            else
            {
                get_list[i].SetActive(false);
                btn_list[i].SetActive(false);
            }
        }
    }

    public void Do_Sign_In(int id)
    {
        // Any other id does nothing and shows no message.
        if(id==Game_Data.Ins().Sign_In_Index)
        {
            if(Game_Timer.Has_Update_Time)
            {
                // Only calendar dates are compared, so one claim is allowed per date of game time.
                if (Game_Timer.GameTimer.Date != Game_Data.Ins().Sign_In_Time.Date)
                {
                    switch (id)
                    {
                        // Ids 0, 2, 4 and 6 add stored uses or unlock skills. Ids 1, 3 and 5 grant
                        // gold and report it through TDGAVirtualCurrency.
                        case 0:
                            Game_Data.Ins().Skill_Storage["Vacuum_Cleaner"] += 20;
                            break;
                        case 1:
                            Game_Data.Ins().Gold += 5000;
                            TDGAVirtualCurrency.OnReward(5000d, "签到");
                            break;
                        case 2:
                            Game_Data.Ins().Skill_Lock["Nunchucks"] = true;
                            break;
                        case 3:
                            Game_Data.Ins().Gold += 10000;
                            TDGAVirtualCurrency.OnReward(10000d, "签到");
                            break;
                        case 4:
                            Game_Data.Ins().Skill_Lock["Chili_Oil"] = true;
                            break;
                        case 5:
                            Game_Data.Ins().Gold += 30000;
                            TDGAVirtualCurrency.OnReward(30000d, "签到");
                            break;
                        case 6:
                            Game_Data.Ins().Skill_Lock["Vacuum_Cleaner"] = true;
                            break;
                    }
                    // After the seventh claim the index is 7, so Refresh marks every day as
                    // claimed and shows no button.
                    Game_Data.Ins().Sign_In_Index++;
                    Game_Data.Ins().Sign_In_Time = Game_Timer.GameTimer;
                    Refresh();
                    Save_Load_Manager.Ins().Save_Game();
                    // The event records the new index, which is the number of days claimed so far.
                    Dictionary<string, object> ga_dict = new Dictionary<string, object>
                        {
                            {"天数",Game_Data.Ins().Sign_In_Index.ToString() },
                        };
                    TalkingDataGA.OnEvent("签到", ga_dict);
                }
                else
                {
                    // The player already signed in on this date, so a tip is shown instead.
                    Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("Ui_Sign_In_Today"));
                }
            }
            else
            {
                // Game time has not been updated yet, so the player is asked to try again.
                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Internet_Error_Try_Again"));
            }
        }
    }
}
