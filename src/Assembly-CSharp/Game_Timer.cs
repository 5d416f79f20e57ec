/*
 * Keeps a static clock advancing with frame time, resyncing it from network time when focus
 * returns and, while Has_Update_Time is false, about every thousand frames.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game_Timer : MonoBehaviour {
    public static bool Has_Update_Time;
    public static DateTime GameTimer;
    static int ReConnectTimer;
    
    void Start () {
    }
    
    void Update () {
        GameTimer = GameTimer.AddSeconds(Time.deltaTime);

        if (!Has_Update_Time) {
            // Counts frames, not seconds. Past 1000 the count is not reset until a resync
            // succeeds, so the resync is tried every frame until the scene and reachability checks
            // pass.
            ReConnectTimer++;
            if (ReConnectTimer > 1000) {
                if (SceneManager.GetActiveScene().buildIndex != 2 && Application.internetReachability != NetworkReachability.NotReachable) {
                    GameTimer = NTP.NetworkTime.GetInstance().GetNetworkTime();
                    ReConnectTimer = 0;
                }
            }
        }
    }
    private void OnApplicationFocus(bool isFocus)
    {
        if (isFocus) {
            GameTimer = NTP.NetworkTime.GetInstance().GetNetworkTime();
        }
    }
}
