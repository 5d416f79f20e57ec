/*
 * Shows one monster as a handbook tile: its real icon and localized name once its kill-type
 * achievement count is above zero, otherwise an unknown icon and "???". Clicking a discovered tile
 * opens its detail view.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class Handbook_Element : MonoBehaviour
{
    int index;
    [SerializeField]
    Image icon_img;
    [SerializeField]
    Text name_txt;

    Rule.Monster_Data md;

    /// <summary>
    /// Looks up the monster data by key and keeps the list position for Click. It must run before
    /// Refresh or Click, which both read md.
    /// </summary>
    public void Set_Mosquito(string key, int id)
    {
        index = id;
        md = Sys_Data.Ins().Monster[key];
        Refresh();
    }

    public void Refresh()
    {
        if (Game_Data.Ins().Achieve_Kill_Type[md.Index] > 0)
        {
            icon_img.sprite = Texture_Manager.Ins().Mosquito_Icon[md.Icon_Key];
            name_txt.text = LocalizationManager.GetTermTranslation(md.Name_Key);
        }
        else
        {
            icon_img.sprite = Texture_Manager.Ins().Mosquito_Icon["UnKnow"];
            name_txt.text = "???";
        }
    }

    /// <summary>
    /// Undiscovered tiles ignore the click.
    /// </summary>
    public void Click()
    {
        if (Game_Data.Ins().Achieve_Kill_Type[md.Index] > 0)
        {
            Handbook_Mgr.Ins().Show_Detail(md, index);
        }
    }

    
}
