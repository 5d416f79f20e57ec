/*
 * Drives a character-selection screen where one of four characters is selected at a time. Refresh
 * redraws the name, lock overlays, life icons, talent text and buttons from select_character and
 * the shared Game_Data singleton. Each click handler sets the selection, moves the selection mark,
 * plays that character's idle animation and refreshes. Unlocking and upgrading go through the
 * gold-cost popup, whose callbacks change Game_Data, save the game and refresh. Showing the screen
 * resets the selection to Father.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class Gym_Mgr : Menu_Manager
{
    [SerializeField]
    List<GameObject> lock_list;
    [SerializeField]
    List<GameObject> mark_list;
    [SerializeField]
    Animator ani;
    [SerializeField]
    Text name_txt;
    [SerializeField]
    List<GameObject> life_list;
    [SerializeField]
    GameObject unlock_btn;
    [SerializeField]
    GameObject upgrade_btn;
    [SerializeField]
    Text ability_txt;
    [SerializeField]
    Text talent_txt;
    [SerializeField]
    Text talent_des_txt;
    [SerializeField]
    Transform talent_trans;
    /// <summary>
    /// Resting position of talent_trans, captured once in Init so that each Refresh offsets from
    /// the original spot rather than from the last shifted one.
    /// </summary>
    Vector2 talent_pos;

    /// <summary>
    /// Set by the click handlers; Refresh and both popups read it.
    /// </summary>
    Define.Character select_character;

    bool has_init = false;

    void Init()
    {
        has_init = true;
        // Must run before the first Refresh moves talent_trans; capturing the position later would
        // record an already shifted spot.
        talent_pos = talent_trans.localPosition;
    }

    public override void Do_Show()
    {
        base.Do_Show();
        if (!has_init)
        {
            Init();
        }
        // Father_Click then resets the selection to Father and refreshes again, so every opening
        // starts on Father with the first mark shown.
        Refresh();
        Father_Click();
    }

    void Refresh()
    {
        name_txt.text = LocalizationManager.GetTermTranslation("UI_Character_" + select_character.ToString());
        // A false Character_Lock entry shows that character's lock overlay. Indices 0 to 3 pair
        // with Father, Mother, Older_Sister and Cat, the same order the click handlers use for
        // mark_list.
        lock_list[0].SetActive(!Game_Data.Ins().Character_Lock[Define.Character.Father]);
        lock_list[1].SetActive(!Game_Data.Ins().Character_Lock[Define.Character.Mother]);
        lock_list[2].SetActive(!Game_Data.Ins().Character_Lock[Define.Character.Older_Sister]);
        lock_list[3].SetActive(!Game_Data.Ins().Character_Lock[Define.Character.Cat]);

        int life = 0;
        // Each case picks the base life and the talent texts. Father's talent is filled without
        // checking Character_Lock, while the others show placeholders while their entry is false.
        switch (select_character)
        {
            case Define.Character.Father:
                life = Define.PLAYER_BASIC_HP_FATHER;
                talent_txt.text = LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + Game_Data.Ins().Strength_Lv;
                // The inserted value is base damage plus level times per-level damage, so with
                // base 10, 2 per level and level 3 it reads 16.
                talent_des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), (Define.BASIC_STRENGTH_DAMAGE + Game_Data.Ins().Strength_Lv * Define.STRENGTH_DAMAGE_PER_LV).ToString());
                break;
            case Define.Character.Mother:
                life = Define.PLAYER_BASIC_HP_MOTHER;
                if (Game_Data.Ins().Character_Lock[select_character])
                {
                    talent_txt.text = LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + Game_Data.Ins().Charm_Lv;
                    // Charm level times the per-level effect, formatted as a percent by Utils.
                    talent_des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), Utils.Convert_float_To_Percent(Game_Data.Ins().Charm_Lv * Define.CHARM_EFFECT_PER_LV));
                }
                else
                {
                    talent_txt.text = "???";
                    talent_des_txt.text = "?????";
                }
                break;
            case Define.Character.Older_Sister:
                life = Define.PLAYER_BASIC_HP_SISTER;
                if (Game_Data.Ins().Character_Lock[select_character])
                {
                    talent_txt.text = LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + Game_Data.Ins().Agile_Lv;
                    talent_des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), Utils.Convert_float_To_Percent(Game_Data.Ins().Agile_Lv * Define.AGILE_EFFECT_PER_LV));
                }
                else
                {
                    talent_txt.text = "???";
                    talent_des_txt.text = "?????";
                }
                break;
            case Define.Character.Cat:
                life = Define.PLAYER_BASIC_HP_CAT;
                if (Game_Data.Ins().Character_Lock[select_character])
                {
                    talent_txt.text = LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + Game_Data.Ins().Will_Lv;
                    // The cat's description inserts the raw level rather than a scaled value.
                    talent_des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), Game_Data.Ins().Will_Lv.ToString());
                }
                else
                {
                    talent_txt.text = "???";
                    talent_des_txt.text = "?????";
                }
                break;
            default:
                break;
        }

        // Turns on the first life icons only. With life 3 and five icons, indices 0 to 2 are on
        // and 3 to 4 are off, and the default case leaves life at 0, which hides all of them.
        for (int i = 0; i < life_list.Count; i++)
        {
            life_list[i].SetActive(i < life);
        }

        ability_txt.text = LocalizationManager.GetTermTranslation("Ability_" + select_character.ToString());
        // Pushes the talent block down by the ability text's height, so it sits under text of any
        // length. For example, talent_pos.y 0 and a preferredHeight of 40 give y -40.
        Vector2 temp = talent_pos;
        temp.y -= ability_txt.preferredHeight;
        talent_trans.localPosition = temp;
        // Exactly one of the two buttons is active, chosen by the same flag.
        unlock_btn.SetActive(!Game_Data.Ins().Character_Lock[select_character]);
        upgrade_btn.SetActive(Game_Data.Ins().Character_Lock[select_character]);
    }

    void Hide_All_Mark()
    {
        foreach (GameObject mark in mark_list)
        {
            mark.SetActive(false);
        }
    }

    /// <summary>
    /// Each click handler follows the same steps, and the mark index and animation name must match
    /// the character's slot.
    /// </summary>
    public void Father_Click()
    {
        select_character = Define.Character.Father;
        Hide_All_Mark();
        mark_list[0].SetActive(true);
        ani.Play("Gym_Father_Normal");
        Refresh();
    }

    public void Mother_Click()
    {
        select_character = Define.Character.Mother;
        Hide_All_Mark();
        mark_list[1].SetActive(true);
        ani.Play("Gym_Mother_Normal");
        Refresh();
    }

    public void Sister_Click()
    {
        select_character = Define.Character.Older_Sister;
        Hide_All_Mark();
        mark_list[2].SetActive(true);
        ani.Play("Gym_Sister_Normal");
        Refresh();
    }

    public void Cat_Click()
    {
        select_character = Define.Character.Cat;
        Hide_All_Mark();
        mark_list[3].SetActive(true);
        ani.Play("Gym_Cat_Normal");
        Refresh();
    }

    public void Unlock_Character()
    {
        Gold_Cost_Pop_Mgr pop = Start_UI_Root.Ins().gold_cost_pop_mgr;
        string title = LocalizationManager.GetTermTranslation("UI_Unlock_Character");
        string des = LocalizationManager.GetTermTranslation("Ability_" + select_character.ToString());
        // Father and Mother keep 50000; the popup receives the cost together with Unlock_Callback.
        int cost = 50000;
        switch (select_character)
        {
            case Define.Character.Older_Sister:
                cost = 100000;
                break;
            case Define.Character.Cat:
                cost = 150000;
                break;
        }
        pop.Show(2, title, des, cost, true, Unlock_Callback);
    }

    /// <summary>
    /// Passed to the popup. It marks the character unlocked, persists that, then redraws so the
    /// lock overlay and unlock button disappear.
    /// </summary>
    void Unlock_Callback()
    {
        Game_Data.Ins().Character_Lock[select_character] = true;
        Save_Load_Manager.Ins().Save_Game();
        Refresh();
    }

    public void Upgrade_Character()
    {
        Gold_Cost_Pop_Mgr pop = Start_UI_Root.Ins().gold_cost_pop_mgr;
        string title = LocalizationManager.GetTermTranslation("UI_Ungrade_Character");
        string des = LocalizationManager.GetTermTranslation("Talent_Effect_" + select_character.ToString());
        // The cost depends on the selected character and comes from Utils.
        int cost = Utils.Get_Character_Upgrade_Cost(select_character);
        pop.Show(3, title, des, cost, true, Upgrade_Callback);
    }

    /// <summary>
    /// Passed to the popup. It plays the selected character's upgrade animation and raises its
    /// talent level by one, then saves and redraws so the Lv text and description show the new
    /// level.
    /// </summary>
    void Upgrade_Callback()
    {
        switch (select_character)
        {
            case Define.Character.Father:
                ani.Play("Gym_Father_Upgrade");
                Game_Data.Ins().Strength_Lv++;
                break;
            case Define.Character.Mother:
                ani.Play("Gym_Mother_Upgrade");
                Game_Data.Ins().Charm_Lv++;
                break;
            case Define.Character.Older_Sister:
                ani.Play("Gym_Sister_Upgrade");
                Game_Data.Ins().Agile_Lv++;
                break;
            case Define.Character.Cat:
                ani.Play("Gym_Cat_Upgrade");
                Game_Data.Ins().Will_Lv++;
                break;
            default:
                break;
        }
        Save_Load_Manager.Ins().Save_Game();
        Refresh();
    }
}
