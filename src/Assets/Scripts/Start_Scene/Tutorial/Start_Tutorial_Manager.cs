/*
 * Drives the start-scene tutorial overlay, with each stage chosen by the shared static
 * Tutorial_Mgr.tutorial_step. Do_Step reactivates the overlay and clears the panels. It then
 * applies the current step, usually cutting a hole in the cover over a target rect and showing the
 * guide with localized text. Go_Next and Check_Equip advance by incrementing the step and calling
 * Do_Step again, so they depend on the enum's declared order. Do_Update must be called from
 * outside; it only polls for an equipped item during Prepair_Equip.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Start_Tutorial_Manager : MonoBehaviour
{
    [SerializeField] private List<GameObject> tutorial_list;
    [SerializeField] private ScrollRect factory_scroll;
    [SerializeField] private Cover_Hole cover_hole;
    [SerializeField] private GameObject girl_guide;
    [SerializeField] private Text speech_txt;

    [SerializeField] private Factory_UI factory_ui;
    [SerializeField] private Produce_Select_Pop select_pop;
    [SerializeField] private RectTransform[] rect_list;

    [SerializeField] private GameObject exit_btn;

    public void Do_Step()
    {
        //重置為啟動狀態
        gameObject.SetActive(true);



        // Close_All hides the panels, guide and exit button, but not cover_hole. The cover
        // therefore stays up from the previous step unless a case turns it off.
        Close_All();

        switch (Tutorial_Mgr.tutorial_step)
        {
            case Define.Tutorial_Step.Factory_Enter:
                // Tops gold up to 800 only when below that; a larger balance is left unchanged.
                if (Game_Data.Ins().Gold < 800)
                {
                    Game_Data.Ins().Gold = 800;
                }
                cover_hole.gameObject.SetActive(true);
                cover_hole.make_a_hole_for_button(Start_UI_Root.Ins().factory_rt);

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_1");
                break;
            case Define.Tutorial_Step.Factory_New_Line_1:
                // Scrolling stays locked through the factory steps so the holes stay over their
                // targets; Factory_End unlocks it.
                factory_scroll.vertical = false;

                // Placing the hole is deferred by 0.03 seconds, so the target rect is read after
                // that delay rather than during this call.
                vp_Timer.In(0.03f, delegate {
                    cover_hole.gameObject.SetActive(true);
                    cover_hole.make_a_hole_for_button(factory_ui.Get_First_Element().new_line_rect);
                });

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_2");
                break;
            case Define.Tutorial_Step.Factory_New_Line_2:
                cover_hole.gameObject.SetActive(true);
                // rect_list[0] serves both New_Line_2 and Storage_Up_2, and Speed_Up_2 uses
                // rect_list[1], so the array needs at least two entries.
                cover_hole.make_a_hole_for_button(rect_list[0]);

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_3");
                break;
            case Define.Tutorial_Step.Factory_Set_Item_1:
                cover_hole.gameObject.SetActive(true);
                cover_hole.make_a_hole_for_button(factory_ui.Get_First_Element().set_produce_rect);

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_4");
                break;
            case Define.Tutorial_Step.Factory_Set_Item_2:
                // Deferred like Factory_New_Line_1, so the first entry of the selection popup is
                // read 0.03 seconds later.
                vp_Timer.In(0.03f, delegate {
                    cover_hole.gameObject.SetActive(true);
                    cover_hole.make_a_hole_for_button(select_pop.Get_First_Element());
                });

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_5");
                break;
            case Define.Tutorial_Step.Factory_Storage_Up_1:
                cover_hole.gameObject.SetActive(true);
                cover_hole.make_a_hole_for_button(factory_ui.Get_First_Element().storage_up_rect);

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_6");
                break;
            case Define.Tutorial_Step.Factory_Storage_Up_2:
                cover_hole.gameObject.SetActive(true);
                cover_hole.make_a_hole_for_button(rect_list[0]);

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_7");
                break;
            case Define.Tutorial_Step.Factory_Speed_Up_1:
                cover_hole.gameObject.SetActive(true);
                cover_hole.make_a_hole_for_button(factory_ui.Get_First_Element().speed_up_rect);

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_8");
                break;
            case Define.Tutorial_Step.Factory_Speed_Up_2:
                cover_hole.gameObject.SetActive(true);
                cover_hole.make_a_hole_for_button(rect_list[1]);

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_9");
                break;
            case Define.Tutorial_Step.Factory_Get_Item:
                cover_hole.gameObject.SetActive(true);
                cover_hole.make_a_hole_for_button(factory_ui.Get_First_Element().get_rect);

                // This step needs no input: after 3 seconds the cover is hidden and the tutorial
                // advances by itself.
                vp_Timer.In(3, delegate {
                    cover_hole.gameObject.SetActive(false);
                    Go_Next();
                });
                break;
            case Define.Tutorial_Step.Factory_Speech:
                // Indexes 1 here and 0 in the Prepair steps, so tutorial_list needs at least two
                // entries.
                tutorial_list[1].SetActive(true);
                exit_btn.SetActive(true);

                girl_guide.SetActive(true);
                speech_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial_Factory_10");
                break;
            case Define.Tutorial_Step.Factory_End:
                // Hides the whole overlay and restores the scrolling that Factory_New_Line_1
                // disabled.
                gameObject.SetActive(false);
                factory_scroll.vertical = true;
                break;
            case Define.Tutorial_Step.Prepair_Equip:
                cover_hole.gameObject.SetActive(false);
                tutorial_list[0].SetActive(true);
                break;
            case Define.Tutorial_Step.Prepair_End:
                tutorial_list[0].SetActive(false);
                gameObject.SetActive(false);
                break;
            default:
                break;
        }


    }

    /// <summary>
    /// Meant to be called repeatedly; in every step other than Prepair_Equip it does nothing.
    /// </summary>
    public void Do_Update()
    {
        Define.Tutorial_Step current = Tutorial_Mgr.tutorial_step;
        if (current == Define.Tutorial_Step.Prepair_Equip)
        {
            //listen skill equip
            Check_Equip();
        }
    }

    public void Close_All()
    {
        foreach (GameObject obj in tutorial_list)
        {
            obj.SetActive(false);
        }
        girl_guide.SetActive(false);

        exit_btn.SetActive(false);
    }

    public void Check_Equip()
    {
        bool check_equip = false;

        // Starts at index 1, so slot 0 is never examined. A slot counts when it is non-empty and
        // not "NoUse". Example: {"A", "", "NoUse"} yields false, because "A" sits in the skipped
        // slot 0.
        for (int i = 1; i < Define.EQUIP_COUNT; i++)
        {
            if (Game_Data.Ins().Equip_List[i].Length > 0 &&
                Game_Data.Ins().Equip_List[i] != "NoUse")
            {
                check_equip = true;
            }
        }

        if (check_equip)
        {
            // Moves to the next enum value after Prepair_Equip and applies it at once, so polling
            // stops after the first detected equip.
            Tutorial_Mgr.tutorial_step++;
            Do_Step();
        }
    }

    /// <summary>
    /// Shared advance path, also used by the timer in Factory_Get_Item.
    /// </summary>
    public void Go_Next()
    {
        Tutorial_Mgr.tutorial_step++;
        Do_Step();
    }


}
