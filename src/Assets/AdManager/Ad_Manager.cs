/*
 * Lazily creates a singleton component on the "Dont_Destory_Root" object that wraps Pangle_Mgr for
 * full-screen ads and enforces a 180-second gap between ads, using Game_Timer and the last show
 * time kept in Game_Data. Show_Ad stores the caller's callback, and Ad_End forwards Pangle_Mgr's
 * result to it. A blocked request shows a floating countdown tip instead of an ad.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Ad_Manager : MonoBehaviour {
    private static Ad_Manager instance;

    /// <summary>
    /// Init runs only on the first call, so pangle_mgr exists before Has_Ad_Ready or Show_Ad use
    /// it.
    /// </summary>
    public static Ad_Manager Ins() {
        if (instance == null) {
            instance = GameObject.Find("Dont_Destory_Root").AddComponent<Ad_Manager>();
            instance.Init();
        }

        return instance;
    }

    private Define.Ad_CallBack callback;
    private Pangle_Mgr pangle_mgr;
    private void Init() {
        pangle_mgr = this.gameObject.AddComponent<Pangle_Mgr>();
        pangle_mgr.Init();
    }

    public bool Has_Ad_Ready() {
        return pangle_mgr.Has_FullScreen_Ad_Ready();
    }

    public void Show_Ad(bool is_closeable, Define.Ad_CallBack cb) {
        // The cooldown is checked only once Game_Timer has a time. Inside the window, a closeable
        // request still plays without moving Last_Ad_Show_Time. For example, 45 seconds after the
        // last ad, a non-closeable request shows a tip reading 135.
        if (Game_Timer.Has_Update_Time) {
            TimeSpan sp = Game_Timer.GameTimer - Game_Data.Ins().Last_Ad_Show_Time;
            if (sp.TotalSeconds >= 180) {
                Game_Data.Ins().Ad_CD_Info = "";
                Game_Data.Ins().Last_Ad_Show_Time = Game_Timer.GameTimer;
            }
            else {
                if (!is_closeable) {
                    Show_CD_Float(sp.TotalSeconds);
                    return;
                }
            }
        }

        // Each call replaces the stored callback, so Ad_End notifies only the latest caller.
        callback = cb;
        pangle_mgr.Show_FullScreen_Ad(Ad_End);
    }

    public void Ad_End(bool is_success) {
        callback(is_success);
    }

    private void Show_CD_Float(double sc) {
        string ad_cd_info = Game_Data.Ins().Ad_CD_Info;
        if (ad_cd_info.Length <= 0 || ad_cd_info == "") {
            // The integer Random.Range excludes its upper bound, so the key is picked from Ad_CD_1
            // to Ad_CD_22. It is kept until the cooldown clears it, so repeated taps show the same
            // message.
            ad_cd_info = "Ad_CD_" + UnityEngine.Random.Range(1, 23);

            Game_Data.Ins().Ad_CD_Info = ad_cd_info;
        }

        // The cast truncates the elapsed time, so 45.9 seconds gives "135".
        var str = Insert_Value_Utils.Do_Insert_Value_By_Key(ad_cd_info, (180 - (int)sc).ToString()); ;
        Scene scene = SceneManager.GetActiveScene();
        string scene_name = scene.name;
        // Scenes other than "start" and "game" show no tip.
        switch (scene_name) {
            case "start":
                Start_UI_Root.Ins().Show_Float_Tip(str);
                break;
            case "game":
                Game_UI_Root.Ins().Show_Float_Tip(str);
                break;
        }
    }
}
