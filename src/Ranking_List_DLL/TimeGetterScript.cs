/*
 * Fetches the server time once per session and shows the time left until the weekly ranking reset
 * at Monday midnight. Awake requests the time only if none is stored; the callback sets the
 * estimate, flags it as received and spawns a CountDownTimer that keeps it advancing. Update reads
 * that estimate each frame while the text is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class TimeGetterScript : MonoBehaviour
{
    public UnityEngine.UI.Text countdown_text;
    public CountDownTimer count_down_timer_prefab;
    
    public void Awake()
    {
        if (!RankingListLongLiveData.a_uniq.is_curr_time_got)
            StartCoroutine(WebOperator.WebOperatorFunctions.GetServerTimeProcedure((UnityWebRequest req) =>
            {
            }, (WebModels.ServerTime ser_time, float response_time) =>
            {
                RankingListLongLiveData.a_uniq.curr_time_evaluate = new DateTime(ser_time.y, ser_time.m, ser_time.d,
                    ser_time.h, ser_time.i, ser_time.s, ser_time.ms / 1000);
                // Adds the request's response time to the received time.
                RankingListLongLiveData.a_uniq.curr_time_evaluate =
                    RankingListLongLiveData.a_uniq.curr_time_evaluate.AddSeconds(response_time);
                RankingListLongLiveData.a_uniq.is_curr_time_got = true;
                // DontDestroyOnLoad keeps the timer alive across scene loads.
                DontDestroyOnLoad(Instantiate(count_down_timer_prefab));
            }));
    }

    // Update is called once per frame
    void Update()
    {
        if (countdown_text.enabled)
        {
            if (RankingListLongLiveData.a_uniq.is_curr_time_got)
            {
                DateTime dt = RankingListLongLiveData.a_uniq.curr_time_evaluate;
                int day_of_week = (int) dt.Date.DayOfWeek;
                // DayOfWeek is 0 for Sunday. For a Wednesday, 3 gives AddDays(-2), and Sunday
                // gives -6, so both land on the Monday of the current week.
                DateTime monday = dt.Date.AddDays(day_of_week >= 1 ? 1 - day_of_week : -6);
                // Example: Sunday 22:30 gives the previous Monday; adding 7 days gives the coming
                // midnight, so the countdown shows 1h30m.
                TimeSpan count_down_time = monday.AddDays(7) - dt;
                // TotalHours is truncated rather than taking Hours, so the hour figure can exceed
                // 24, up to 167.
                countdown_text.text = string.Format(
                    I2.Loc.LocalizationManager.GetTermTranslation("UI_Ranking_Countdown"),
                    (int) count_down_time.TotalHours, count_down_time.Minutes, count_down_time.Seconds);
            }
            else
            {
                countdown_text.text =
                    I2.Loc.LocalizationManager.GetTermTranslation("UI_Ranking_Countdown_Error");
            }
        }
    }
}
