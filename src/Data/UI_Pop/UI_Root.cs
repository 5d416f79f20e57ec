/*
 * Base behaviour for a UI root that sizes its RectTransform from the device screen and the design
 * size in Define, then derives Define's save and create areas from that size. It also shows a
 * floating tip that hides itself after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Root : MonoBehaviour
{
    public static int screen_width = Define.SCREEN_WIDTH;
    public static int screen_height = Define.SCREEN_HEIGHT;
    protected void Reset_Cavans_Size()
    {
        screen_width = Define.SCREEN_WIDTH;
        screen_height = Define.SCREEN_HEIGHT;
        if (Screen.width / Screen.height > screen_width / screen_width)
        {
            // Keeps the design height and scales the width to the screen; with design 1080x1920
            // and a 1200x1920 screen, temp is 1200*1920/1920 = 1200, which is at least 1080, so
            // the width becomes 1200.
            int temp = Screen.width * screen_height / Screen.height;
            if (temp >= Define.SCREEN_WIDTH)
            {
                screen_width = temp;
            }
            else
            {
                // Otherwise the design width is kept and the height is scaled to the screen's
                // aspect instead.
                screen_height = Screen.height * screen_width / Screen.width;
            }
        }
        else
        {
            int temp = Screen.height * screen_width / Screen.width;
            if (temp >= Define.SCREEN_HEIGHT)
            {
                screen_height = temp;
            }
            else
            {
                screen_width = Screen.width * screen_height / Screen.height;
            }
        }
        this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(screen_width, screen_height);

        Define.SAVE_AREA.center = new Vector2(0, 200);
        // These areas are the canvas size minus fixed margins, so they must be set after the size
        // above is computed.
        Define.SAVE_AREA.size = new Vector2(screen_width - 180, screen_height - 600);
        Define.CREATE_AREA.center = Vector2.zero;
        Define.CREATE_AREA.size = new Vector2(screen_width - 30, screen_height - 300);
    }

    [SerializeField] protected GameObject float_tip_obj;
    [SerializeField] protected Text float_tip_txt;
    vp_Timer.Handle float_tip_handle = new vp_Timer.Handle();
    public void Show_Float_Tip(string str)
    {
        float_tip_obj.SetActive(true);
        float_tip_txt.text = str;
        // Cancelling first restarts the three-second countdown when a new tip arrives while one is
        // still showing.
        vp_Timer.Cancel(float_tip_handle);
        vp_Timer.In(3, Close_Float_Tip,float_tip_handle);
    }

    public void Close_Float_Tip()
    {
        if (float_tip_obj != null)
        {
        float_tip_obj.SetActive(false);
    }
    }
}
