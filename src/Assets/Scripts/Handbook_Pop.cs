/*
 * Fills the monster detail popup from one Monster_Data entry. It plays the entry's animation,
 * writes localized name, stat labels, stat values, ability and description, then moves the
 * description block down by the ability text's height.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class Handbook_Pop : MonoBehaviour
{
    [SerializeField]
    Animator ani;
    [SerializeField]
    Text name_txt;
    [SerializeField]
    Text title_txt;
    [SerializeField]
    Text value_txt;
    [SerializeField]
    Text ability_txt;
    [SerializeField]
    Text des_txt;
    /// <summary>
    /// Guards a one-time capture of the description's starting position.
    /// </summary>
    bool is_init;

    [SerializeField]
    Transform des_trans;
    Vector2 des_pos;

    /// <summary>
    /// Saves the description's original local position, so every Do_Show offsets from that start
    /// and not from the previous shift.
    /// </summary>
    void Init()
    {
        is_init = true;
        des_pos = des_trans.localPosition;
    }

    public void Do_Show(Rule.Monster_Data md)
    {
        if (!is_init)
        {
            Init();
        }
        // Restarts the state named by Ani_Key on layer 0 from its beginning.
        ani.Play(md.Ani_Key, 0, 0);
        name_txt.text = LocalizationManager.GetTermTranslation(md.Name_Key);
        des_txt.text = LocalizationManager.GetTermTranslation(md.Des_Key);
        // Each label line matches the value line in the same row of value_txt: HP, speed, dodge,
        // armor and poison resist.
        title_txt.text = LocalizationManager.GetTermTranslation("UI_Mosquito_Hp") + System.Environment.NewLine
            + LocalizationManager.GetTermTranslation("UI_Mosquito_Speed") + System.Environment.NewLine
            + LocalizationManager.GetTermTranslation("UI_Mosquito_Dodge") + System.Environment.NewLine
            + LocalizationManager.GetTermTranslation("UI_Mosquito_Armor") + System.Environment.NewLine
            + LocalizationManager.GetTermTranslation("UI_Mosquito_Poison_Resist") + System.Environment.NewLine;
        // Speed shows Dodge_Speed divided by 10. The three rates go through the percent formatter.
        value_txt.text = md.HP + System.Environment.NewLine
            + (md.Dodge_Speed / 10) + System.Environment.NewLine
            + Utils.Convert_float_To_Percent(md.Dodge_Rate) + System.Environment.NewLine
            + Utils.Convert_float_To_Percent(md.Protect_Rate) + System.Environment.NewLine
            + Utils.Convert_float_To_Percent(md.Poison_Resist) + System.Environment.NewLine;
        ability_txt.text = LocalizationManager.GetTermTranslation(md.Ability_Des_Key);
        // Reads preferredHeight right after setting the ability text, so the shift matches the new
        // text's height.
        Vector2 temp = des_pos;
        temp.y -= ability_txt.preferredHeight;
        des_trans.localPosition = temp;
    }

    /// <summary>
    /// Closing goes through Handbook_Mgr and does not hide this object directly.
    /// </summary>
    public void Close()
    {
        Handbook_Mgr.Ins().Close_Pop();
    }
}
