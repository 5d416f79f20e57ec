/*
 * Keeps the shared server-time estimate moving by adding the real seconds elapsed each frame, once
 * a server time has been received.
 */
using UnityEngine;

public class CountDownTimer : MonoBehaviour
{
    private float realTimeLast;

    // Use this for initialization
    void Start()
    {
        this.realTimeLast = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        if (RankingListLongLiveData.a_uniq.is_curr_time_got)
            RankingListLongLiveData.a_uniq.curr_time_evaluate = RankingListLongLiveData.a_uniq.curr_time_evaluate.AddSeconds(Time.realtimeSinceStartup - this.realTimeLast);
        // The baseline is updated every frame, even before the time arrives, so the first advance
        // covers only one frame.
        this.realTimeLast = Time.realtimeSinceStartup;
    }
}
