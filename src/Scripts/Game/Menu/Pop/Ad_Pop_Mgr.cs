/*
 * Popup that offers an ad. Set_Info fills its four texts and keeps the callback, and Show_Ad plays
 * an ad with that callback if Ad_Manager has one ready, otherwise it shows a localized float tip.
 * Close only hides the popup.
 */
using UnityEngine.UI;
using UnityEngine;

public class Ad_Pop_Mgr : MonoBehaviour
{
    [SerializeField] private Text title_txt;
    [SerializeField] private Text des_1_txt;
    [SerializeField] private Text btn_txt;
    [SerializeField] private Text des_2_txt;

    /// <summary>
    /// Stays null until Set_Info runs, so calling Show_Ad before Set_Info passes null to
    /// Ad_Manager.
    /// </summary>
    private Define.Ad_CallBack ad_callback;
    public void Set_Info(string title,
        string des_1, string btn,
        string des_2, Define.Ad_CallBack cb)
    {
        title_txt.text = title;
        des_1_txt.text = des_1;
        btn_txt.text = btn;
        des_2_txt.text = des_2;
        ad_callback = cb;
    }

    public void Show_Ad()
    {
        if (Ad_Manager.Ins().Has_Ad_Ready() == true)
        {
            Ad_Manager.Ins().Show_Ad(true, ad_callback);
        }
        else
        {
            Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
        }
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
