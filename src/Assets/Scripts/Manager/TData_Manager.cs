/*
 * Starts an analytics session in Start and builds a profile named from the device id. OnDestroy
 * saves the game and then ends the session.
 */
using UnityEngine;

public class TData_Manager : MonoBehaviour
{
    public static string deviceId;
    public static TDGAProfile profile;

    private void Start()
    {
        TalkingDataGA.BackgroundSessionEnabled();

        //只需要调用在游戏开始调用一次即可
        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "LorneRa");

        //获取用户角色ID，开发者可以自定义，这里为方便测试，自动产生一个
        deviceId = TalkingDataGA.GetDeviceId();

        profile = TDGAProfile.SetProfile("User_" + deviceId);
    }

    private void OnDestroy()
    {
        Save_Load_Manager.Ins().Save_Game();

        TalkingDataGA.OnEnd();
    }

    public static void Set_Level(int lv)
    {
        // Calls made before Start has built the profile are ignored.
        if (profile != null)
        {
            profile.SetLevel(lv);
        }
    }
}
