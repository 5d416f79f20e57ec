/*
 * Debug overlay that sets a 60 FPS target, averages frames over each real-time interval and draws
 * the FPS with network and timer state near the bottom-right corner.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    public float f_UpdateInterval = 0.5f;

    private float f_LastInterval;

    private int i_Frames = 0;

    private float f_Fps;

    private GUIStyle fontStyle;

    void Start()
    {
        Application.targetFrameRate = 60;
        f_LastInterval = Time.realtimeSinceStartup;
        i_Frames = 0;
        fontStyle = new GUIStyle();
        fontStyle.normal.background = null;    //这是设置背景填充的
        fontStyle.normal.textColor = Color.black;   //设置字体颜色的

        fontStyle.fontSize = 20;       //当然，这是字体大小
    }

    private void OnGUI()
    {
        // The 550-wide label ends 10 pixels from the right edge and starts 30 pixels above the
        // bottom.
        GUI.Label(new Rect(Screen.width - 560, Screen.height - 30, 550, 200), "FPS:" + f_Fps.ToString("f2")
            + " NetWork:" + Game_Timer.Has_Update_Time + " Timer:" + Game_Timer.GameTimer, fontStyle);
    }
    void Update()
    {
        ++i_Frames;

        // Uses real time, so timeScale does not change the result. For example, 31 frames over
        // 0.52 s gives about 59.6 FPS.
        if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
        {
            f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;
        }
    }
}
