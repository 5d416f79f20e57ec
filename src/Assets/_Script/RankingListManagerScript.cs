/*
 * A menu that shows the ranking list and, when enabled, syncs the local endless-mode record with
 * the server. Each request runs as a coroutine started on the list generator's MonoBehaviour. It
 * sets is_refreshing_user_info while in flight, and both the error and success callbacks clear it;
 * the screen blocker reads this flag. Replies are parsed as JSON and branched on user_status. A
 * NOT_EXIST reply to the game info update triggers registration, and records that are accepted,
 * beaten, or flagged as cheated are wiped locally.
 */
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class RankingListManagerScript : Menu_Manager
{
    public SwitchButtonCompoScript switch_buttom_compo;
    public GameObject ranking_list_menu;
    public ScoreItemGenerScript score_item_gener;

    //标记用户信息是否正在刷新,注意这个布尔值只要任意一种用户信息在刷新就会为真
    public bool is_refreshing_user_info = false;

    /// <summary>
    /// Runs each time the object is enabled, so every opening resubmits the stored record.
    /// Registration details are resent only when the game data flags them as changed.
    /// </summary>
    private void OnEnable()
    {
        //这里进行一个刷新用户信息的操作
        UserGameInfoUpdate();
        if (Game_Data.Ins().Register_Data_Changed)
        {
            UserRegisterInfoUpdate();
        }
    }

    /// <summary>
    /// Zeroes the stored best score, kills, time and wave. It is called after the server accepts
    /// the record, already holds a better one, or flags the upload as cheated.
    /// </summary>
    public void ClearGameEndlessData()
    {
        Game_Data game_data = Game_Data.Ins();
        game_data.Highest_Score = 0;
        game_data.Record_Kill = 0;
        game_data.Record_Time = 0;
        game_data.Record_Wave = 0;
    }

    /// <summary>
    /// Submits the stored best score, kills, time and wave with the device identifier and password.
    /// The int cast drops any fraction of the record time.
    /// </summary>
    public void UserGameInfoUpdate()
    {
        Game_Data game_data = Game_Data.Ins();
        Debug.Log("尝试更新用户游戏信息");

        // Set before the coroutine starts, so the screen blocker covers the list until a callback
        // clears it.
        is_refreshing_user_info = true;


        score_item_gener.StartCoroutine(
            WebOperator.WebOperatorFunctions.UpdateUserGameInfoProcedure(
                SystemInfo.deviceUniqueIdentifier,
                game_data.Password.ToString(),
                game_data.Highest_Score,
                game_data.Record_Kill,
                (int)game_data.Record_Time,
                game_data.Record_Wave,
                req_err =>
                {
                    // On request failure, clears the flag and shows the localized Pop_01 tip.
                    is_refreshing_user_info = false;
                    Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_01"));
                },
                req =>
                {
                    is_refreshing_user_info = false;
                    // The body is deserialized to UserInfoUpdateResponse, and its user_status
                    // string selects the branch below. An unlisted status falls to the default
                    // tip.
                    WebModels.UserInfoUpdateResponse response = JsonConvert.DeserializeObject<WebModels.UserInfoUpdateResponse>(req.downloadHandler.text);
                    switch (response.user_status)
                    {
                        case "NOT_EXIST":
                            {
                                // The server has no such user, so the full record is uploaded as a
                                // new registration, which sets the flag again.
                                Debug.Log("尝试注册");
                                UserRegister();
                                break;
                            }
                        case "CHEATED":
                            {
                                // The localized message is a format string whose placeholder
                                // receives affected_row.
                                Start_UI_Root.Ins().Show_Float_Tip(string.Format(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_03"), response.affected_row));

                                ClearGameEndlessData();
                                break;
                            }
                        case "OK":
                            {
                                // OK means the record was accepted, so success is shown and the
                                // local record cleared.
                                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_Success"));

                                ClearGameEndlessData();
                                break;
                            }
                        case "LESS_THEN_RECORD":
                            {
                                // The server keeps a higher record, and the local one is cleared
                                // without a tip.
                                ClearGameEndlessData();
                                break;
                            }
                        case "PASSWORD_MISMATCH":
                            {
                                // No tip and no clearing, so the local record stays and is resent
                                // on the next enabling.
                                break;
                            }
                        default:
                            {
                                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_05"));
                                break;
                            }
                    }
                }
            )

        );

    }


    /// <summary>
    /// Sends the nickname and password when registration data has changed. Nothing local changes on
    /// success. Only CHEATED clears the record.
    /// </summary>
    private void UserRegisterInfoUpdate()
    {

        is_refreshing_user_info = true;

        Game_Data game_data = Game_Data.Ins();
        score_item_gener.StartCoroutine(
            WebOperator.WebOperatorFunctions.UpdateUserRegisterInfoProcedure(
                SystemInfo.deviceUniqueIdentifier,
                game_data.Password.ToString(),
                game_data.Nick_Name,
                game_data.Password.ToString(),
                req_err =>
                {
                    is_refreshing_user_info = false;
                    Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_01"));
                },
                req =>
                {
                    is_refreshing_user_info = false;
                    WebModels.UserInfoUpdateResponse response = JsonConvert.DeserializeObject<WebModels.UserInfoUpdateResponse>(req.downloadHandler.text);
                    switch (response.user_status)
                    {
                        case "NOT_EXIST":
                            {
                                Debug.Log("用户不存在");
                                break;
                            }
                        case "CHEATED":
                            {
                                Start_UI_Root.Ins().Show_Float_Tip(string.Format(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_03"), response.affected_row));
                                ClearGameEndlessData();
                                break;
                            }
                        case "PASSWORD_MISMATCH":
                            {
                                break;
                            }
                        case "OK":
                            {
                                break;
                            }
                        default:
                            {
                                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_05"));
                                break;
                            }
                    }
                }
            )

        );

    }

    /// <summary>
    /// Uploads the full record as a new user and is reached only from the NOT_EXIST branch of the
    /// game info update. OK and CHEATED both clear the local record. Cheating here shows the Pop_04
    /// tip instead of Pop_03.
    /// </summary>
    private void UserRegister()
    {

        is_refreshing_user_info = true;

        Game_Data game_data = Game_Data.Ins();
        score_item_gener.StartCoroutine(
            WebOperator.WebOperatorFunctions.UploadUserInfoProcedure(
                SystemInfo.deviceUniqueIdentifier,
                game_data.Password.ToString(),
                game_data.Nick_Name,
                game_data.Highest_Score,
                game_data.Record_Kill,
                (int)game_data.Record_Time,
                game_data.Record_Wave,
                req_err =>
                {
                    is_refreshing_user_info = false;
                    Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_01"));
                },
                req =>
                {
                    is_refreshing_user_info = false;
                    WebModels.UserInfoUpdateResponse response = JsonConvert.DeserializeObject<WebModels.UserInfoUpdateResponse>(req.downloadHandler.text);
                    switch (response.user_status)
                    {
                        case "CHEATED":
                            {
                                Start_UI_Root.Ins().Show_Float_Tip(string.Format(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_04"), response.affected_row));

                                ClearGameEndlessData();
                                break;
                            }
                        case "OK":
                            {
                                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_Success"));
                                ClearGameEndlessData();
                                break;
                            }
                        default:
                            {
                                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Ranking_Error_Pop_05"));
                                break;
                            }
                    }
                }
            )

        );
    }

    void Awake()
    {
        // Awake runs before OnEnable, so the switch component is ready before the first requests
        // are sent.
        switch_buttom_compo.Init();


    }

    void Start()
    {

    }

    void Update()
    {

    }

    public override bool Can_Show()
    {
        return true;
    }

    public override void Do_Show()
    {
        // Shows both the list menu object and this object. Enabling this one triggers OnEnable and
        // its server sync.
        ranking_list_menu.SetActive(true);
        gameObject.SetActive(true);
    }

    public override void Do_Close()
    {
        // Hides both objects, so the next Do_Show re-enables this one and syncs again.
        ranking_list_menu.SetActive(false);
        gameObject.SetActive(false);
    }
}
