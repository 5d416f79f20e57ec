/*
 * Shows one item in the upgrade panel and opens its upgrade pop-up when clicked. Set_Skill must
 * store the id before Refresh runs. Refresh reads the item's static data and its unlock flag from
 * the save. Click relies on the is_show value that Refresh last set. A locked item shows the
 * UnKnow icon and "???".
 */
using UnityEngine;
using UnityEngine.UI;
using Rule;

/// <summary>
/// 升级面板中的一个道具：已解锁的可打开升级弹窗
/// </summary>
public class Upgrade_Element : MonoBehaviour
{
    [SerializeField] private Image rank_img;
    [SerializeField] private Image icon_img;
    [SerializeField] private Image type_img;
    [SerializeField] private Text name_txt;
    [SerializeField] private Text lv_txt;

    [HideInInspector]
    public bool is_show = false;

    string index;

    public void Set_Skill(string id, Upgrade_UI mgr)
    {
        index = id;
    }

    public void Refresh()
    {
        Skill_Data skill = Sys_Data.Ins().Skill[index];
        is_show = Game_Data.Ins().Skill_Lock[index];
        rank_img.sprite = Texture_Manager.Ins().Skill_Rank[6];
        type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)skill.Item_Type];
        if (is_show)
        {
            icon_img.sprite = Texture_Manager.Ins().Skill_Icon[skill.UI_Key];
            name_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(skill.Name_Key);
            int lv = Game_Data.Ins().Skill_Lv[index];
            // The displayed level is one more than the stored level, so stored 0 shows Lv.1, and 9
            // or more shows Lv.Max.
            lv_txt.text = lv >= 9 ? "Lv.Max" : "Lv." + (lv + 1).ToString();
        }
        else
        {
            icon_img.sprite = Texture_Manager.Ins().Skill_Icon["UnKnow"];
            name_txt.text = "???";
            lv_txt.text = "";
        }
    }

    public void Click()
    {
        if (!is_show)
        {
            return;
        }
        // At level 9 or above a localized tip replaces the pop-up.
        if (Game_Data.Ins().Skill_Lv[index] >= 9)
        {
            Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Fully_Upgrade"));
            return;
        }
        Factory_Mgr.Ins().Open_Upgrade(index);
    }
}
