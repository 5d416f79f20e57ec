/*
 * Shows the production gathered since the last save. With a non-empty list it displays the elapsed
 * time and fills one item slot per produced item in order; otherwise the popup stays hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class Hang_Up_Pop_Mgr : MonoBehaviour
{
    [SerializeField]
    Text des_txt;
    [SerializeField]
    List<Item_UI> item_list;

    public void Show_Pop(List<Store_Item> produce_list)
    {
        if (produce_list.Count > 0)
        {
            gameObject.SetActive(true);
            TimeSpan time = Game_Timer.GameTimer - Game_Data.Ins().Last_Save_Time;
            // TotalHours keeps counting past 24, so 26 h 5 min 3 s formats as 26:05:03.
            string str = Define.TEXT_COLOR[3] + ((int)time.TotalHours).ToString("00") + time.ToString("':'mm':'ss") + Define.COLOR_END;
            des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Login_Produce_Des", str);
            int count = 0;
            foreach (var item in produce_list)
            {
                item_list[count].gameObject.SetActive(true);
                item_list[count].Init(item.Item_Index, item.Package_Count);
                count++;
            }
            // Hides the unused slots up to FACTORY_LINE_LIMIT; item_list needs at least that many
            // entries, and produce_list no more.
            for (int i = count; i < Define.FACTORY_LINE_LIMIT; i++)
            {
                item_list[i].gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Get_Item()
    {
        gameObject.SetActive(false);
        // Closes the popup before calling factory on the UI root.
        Start_UI_Root.Ins().factory();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
