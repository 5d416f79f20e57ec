/*
 * Shows one producible item in a factory line's selection popup, with its icons, production time,
 * stock count and lock state. Init stores the item id and fills the icons and time text; Refresh
 * then binds the line index, updates the count and shows or hides the element. Click needs both
 * calls to have run first: it writes the item onto the bound line, resets that line's progress,
 * closes the popup, saves, and may advance the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using Rule;

public class Produce_Select_Element : MonoBehaviour
{
    [SerializeField] private Image rank_img;
    [SerializeField] private Image icon_img;
    [SerializeField] private Image type_img;
    [SerializeField] private Text time_txt;
    [SerializeField] private Text count_txt;
    string item_index;
    int line_index;
    [HideInInspector] public bool is_active;

    public void Init(string id)
    {
        item_index = id;
        Skill_Data skill = Sys_Data.Ins().Skill[item_index];
        rank_img.sprite = Texture_Manager.Ins().Skill_Rank[6];
        icon_img.sprite = Texture_Manager.Ins().Skill_Icon[skill.UI_Key];
        type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)skill.Item_Type];
        string time_des;
        // With an integer Cost of 125 this gives "2m5s", 120 gives "2m", and 45 gives "45s".
        if (skill.Cost >= 60)
        {
            time_des = (skill.Cost / 60).ToString() + "m";
            if ((skill.Cost % 60) != 0)
            {
                time_des += (skill.Cost % 60).ToString() + "s";
            }
        }
        else
        {
            time_des = skill.Cost.ToString() + "s";
        }
        time_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Factory_Select_Time") + time_des;
    }

    public void Refresh(int line_id)
    {
        line_index = line_id;
        count_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Factory_Select_Count") + Game_Data.Ins().Skill_Storage[item_index].ToString();
        // Visibility follows Skill_Lock, and is_active mirrors it so the state can be read without
        // querying the GameObject.
        if (Game_Data.Ins().Skill_Lock[item_index])
        {
            gameObject.SetActive(true);
            is_active = true;
        }
        else
        {
            gameObject.SetActive(false);
            is_active = false;
        }
    }

    public void Click()
    {
        // line_index comes from the last Refresh; before any Refresh it is 0.
        Factory_Line line = Game_Data.Ins().Factory_Lines[line_index];
        line.Item_Index = item_index;
        // Resetting the count and stamping the start with the game timer starts the new item's
        // production from now.
        line.Produced_Count = 0;
        line.Start_Produce_Time = Game_Timer.GameTimer;
        Factory_Mgr.Ins().Close_Pop();

        // Saves after the line change so the new assignment persists.
        Save_Load_Manager.Ins().Save_Game();
        if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Factory_Set_Item_2)
        {
            Start_UI_Root.Ins().tutorial_mgr.Go_Next();
        }
    }
}
