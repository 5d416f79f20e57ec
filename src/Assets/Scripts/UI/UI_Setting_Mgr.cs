/*
 * Settings menu. On show, it copies the stored volumes (0–1) into 0–100 sliders and labels and
 * displays the nickname. The slider callbacks pass value / 100 to the audio manager, and closing
 * the menu saves the configuration.
 */
using UnityEngine;
using UnityEngine.UI;

public class Setting_Mgr : Menu_Manager {
    [SerializeField]
    Slider BGM_slider;
    [SerializeField]
    Slider SE_slider;
    [SerializeField]
    Text BGM_txt;
    [SerializeField]
    Text SE_txt;
    [SerializeField]
    InputField nickname_input;
    public override void Do_Show()
    {
        base.Do_Show();
        // For example, a stored volume of 0.756 rounds to 76 on the slider.
        BGM_slider.value = Mathf.RoundToInt(Configure_Data.Ins().Bgm_Volume * 100);
        SE_slider.value = Mathf.RoundToInt(Configure_Data.Ins().Se_Volume * 100);
        BGM_txt.text = BGM_slider.value.ToString();
        SE_txt.text = SE_slider.value.ToString();
        nickname_input.text = Game_Data.Ins().Nick_Name;
    }

    public void BGM_Volume_Change()
    {
        Audio_Manager.Ins().set_bgm_volume(BGM_slider.value / 100);
        BGM_txt.text = BGM_slider.value.ToString();
    }

    public void SE_Volume_Change()
    {
        Audio_Manager.Ins().set_se_volume(SE_slider.value / 100);
        SE_txt.text = SE_slider.value.ToString();
    }

    public override void Do_Close()
    {
        base.Do_Close();
        Save_Load_Manager.Ins().Save_Configure();
    }
}
