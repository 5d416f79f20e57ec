/*
 * Counts unscaled real time from a start value up to duration in a coroutine, then calls the
 * callback and destroys its own GameObject. While a count is running, TimerStart returns false and
 * starts nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleTimer : MonoBehaviour
{



    public float default_start_time = 0;
    public float duration = 10;
    float current_time;

    Coroutine cor;
    public bool TimerStart(System.Action act)
    {
        return TimerStart(act, default_start_time);
    }

    public bool TimerStart(System.Action act, float _start_time)
    {
        Debug.Log("试图计时");
        if (cor == null)
        {
            // The start value given here replaces default_start_time, so later calls to the
            // one-argument overload reuse it.
            default_start_time = _start_time;
            current_time = default_start_time;
            cor = StartCoroutine(TimeCounting(act));
            return true;
        }
        return false;
    }

    IEnumerator TimeCounting(System.Action act)
    {
        Debug.Log("开始计时");
        float lastDeviceTime = Time.realtimeSinceStartup;
        while (current_time < duration)
        {
            // The count uses realtimeSinceStartup, so it keeps going when Time.timeScale is zero.
            // The first pass adds about 0, so a start of 0 and a duration of 10 need about ten
            // one-second waits.
            current_time += Time.realtimeSinceStartup - lastDeviceTime;
            Debug.Log(current_time);
            lastDeviceTime = Time.realtimeSinceStartup;
            yield return new WaitForSecondsRealtime(1);
        }
        act();
        cor = null;
        Destroy(gameObject);
    }

}
