/*
 * Drives the pre-battle preparation screen: equipped item slots, a scrollable list of owned items,
 * the stage challenge-mode summary or the endless-mode record, and the chosen character. Do_Show
 * builds the item elements once, then refreshes everything from Game_Data on each showing.
 * Refresh_Storage clears equipped slots the player can no longer use before the slot and storage
 * elements redraw. Item selection flows from Show_Item_Des, which remembers the id, to
 * Show_Info_Pop, which opens the detail popup for it. A first-time player is put into the equip
 * tutorial, and Update forwards frames to the tutorial manager while that step is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rule;

public class Prepair_Game_Mgr : Menu_Manager
{
    /// <summary>
    /// Set in Awake and returned by Ins(); the most recently awakened instance wins.
    /// </summary>
    static Prepair_Game_Mgr instance;

    [SerializeField] private GameObject mode_group_obj;
    [SerializeField] private GameObject mode_lock_obj;
    [SerializeField] private List<Image> mode_img_list;
    [SerializeField] private Text Mode_Count_txt;
    [SerializeField] private Text Victory_Reward_Factor_txt;

    [SerializeField] private GameObject equip_tip;

    [SerializeField] private RectTransform view_rect;
    [SerializeField] private RectTransform content_trans;
    [SerializeField] private GridLayoutGroup grid;
    [SerializeField] private Scroll_Tip scroll_tip;
    [SerializeField] private GameObject element_prefab;
    /// <summary>
    /// Slot elements for Equip_List entries 1 to EQUIP_COUNT-1; element k shows entry k+1, and
    /// entry 0 gets no element here.
    /// </summary>
    [SerializeField] private List<Skill_Element> equip_list;
    /// <summary>
    /// Storage elements keyed by skill Index; null until Init runs, so Hide_Cover and
    /// Refresh_Storage need Init first.
    /// </summary>
    Dictionary<string, Skill_Element> storage_list;

    [SerializeField] private GameObject mode_select_obj;
    [SerializeField] private GameObject endless_des_obj;
    [SerializeField] private Text highscore_txt;
    [SerializeField] private GameObject mode_selected_obj;
    [SerializeField] private Text mode_select_tip_txt;

    [SerializeField] private GameObject item_info_obj;
    [SerializeField] private Image rank_img;
    [SerializeField] private Image icon_img;
    [SerializeField] private Image type_img;
    [SerializeField] private Text name_txt;
    [SerializeField] private Text des_txt;

    [SerializeField] private GameObject pop_cover;
    [SerializeField] private Package_Pop package_pop;

    [SerializeField] private Image character_potrait_img;
    [SerializeField] private Text character_name_txt;

    bool has_init = false;
    /// <summary>
    /// Id of the item last opened with Show_Item_Des, later read by Show_Info_Pop.
    /// </summary>
    string show_item_id;

    public static Prepair_Game_Mgr Ins()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    void Init()
    {
        // Starts at 1, so Equip_List entry 0 is skipped; with EQUIP_COUNT of 4, elements 0..2 get
        // slots 1..3.
        for (int i = 1; i < Define.EQUIP_COUNT; i++)
        {
            equip_list[i - 1].Set_Skill(i);
        }

        storage_list = new Dictionary<string, Skill_Element>();
        List<Skill_Data> skill_list = new List<Skill_Data>();
        foreach (var item in Game_Data.Ins().Skill_Storage)
        {
            Skill_Data skill = Sys_Data.Ins().Skill[item.Key];
            // Only entries whose skill is an item with a non-negative Achieve_Type get a storage
            // element.
            if (skill.Achieve_Type >= 0 && skill.Is_Item)
            {
                skill_list.Add(skill);
            }
        }
        // Lower Priority values appear first in the grid.
        skill_list.Sort((p1, p2) => { return p1.Priority.CompareTo(p2.Priority); });
        foreach (var item in skill_list)
        {
            Skill_Element ele = Object.Instantiate(element_prefab).GetComponent<Skill_Element>();
            // Passing false keeps the prefab's local layout so the grid places it.
            ele.transform.SetParent(content_trans, false);
            ele.Set_Skill(item.Index);
            storage_list.Add(item.Index, ele);
        }
    }

    public override void Do_Show()
    {
        base.Do_Show();

        // Elements are instantiated only on the first showing; later showings just refresh them.
        if (!has_init)
        {
            has_init = true;
            Init();
        }

        if (Game_Manager.Is_Endless)
        {
            Refresh_Endless();
            mode_select_obj.SetActive(false);
            endless_des_obj.SetActive(true);
        }
        else
        {
            mode_select_obj.SetActive(true);
            endless_des_obj.SetActive(false);
            Refresh_Stage_Info();
        }

        // Fighting_Character's integer value indexes the portrait array, and its name builds the
        // localization key.
        character_potrait_img.sprite = Texture_Manager.Ins().Character_Potrait[(int)Game_Data.Ins().Fighting_Character];
        character_name_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Character_" + Game_Data.Ins().Fighting_Character.ToString());

        // Runs after Init, which creates storage_list, and before Show_Tutorial, which reads the
        // slots this call may have cleared.
        Refresh_Storage();
        Hide_Item_Des();
        Hide_Cover();
        Close_Pop();
        Show_Tutorial();
    }

    //============================================================================UI Function
    public void Open_Mode_Select_Pop()
    {
        string cur = Game_Manager.Stage_Index;
        // The mode popup opens only once the current stage has unlocked challenge modes; otherwise
        // the tap does nothing.
        if (Game_Data.Ins().Stage_Lock[cur].Unlock_Double_Amount)
        {
            Start_UI_Root.Ins().Show_Menu(Start_UI_Root.Menu_Index.Mode_Select);
        }
    }

    public void Open_Character_Select_Pop()
    {
        Start_UI_Root.Ins().character_select();
    }

    public void Start_Game()
    {
        // Cleared so that launching from this screen does not run the game as a tutorial.
        Game_Manager.Is_Tutorial = false;
        Start_UI_Root.Ins().Close_All_Menu();
        SceneManager.LoadSceneAsync("game");
    }

    //================================================================================
    void Update()
    {
        // The tutorial manager gets per-frame updates only during the equip step that
        // Show_Tutorial starts.
        if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Prepair_Equip)
        {
            Start_UI_Root.Ins().tutorial_mgr.Do_Update();
        }
    }

    void Refresh_Endless()
    {
        highscore_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Kill_Record") + Game_Data.Ins().Record_Kill.ToString();
    }

    void Refresh_Stage_Info()
    {
        string cur = Game_Manager.Stage_Index;
        Stage_Lock stage = Game_Data.Ins().Stage_Lock[cur];
        if (stage.Unlock_Double_Amount)
        {
            mode_group_obj.SetActive(true);
            mode_lock_obj.SetActive(false);

            // Active modes are packed to the left in the fixed order amount, hp, blind, one-blood,
            // each using sprite 4 of its set; with only hp and blind on, slots 0 and 1 show them
            // and slots 2 and 3 get Blood_Mode[0]. Assumes mode_img_list has at least four images.
            int img_count = 0;
            if (Game_Manager.Is_Double_Amount)
            {
                mode_img_list[img_count].sprite = Texture_Manager.Ins().Amount_Mode[4];
                img_count++;
            }
            if (Game_Manager.Is_Double_Hp)
            {
                mode_img_list[img_count].sprite = Texture_Manager.Ins().Hp_Mode[4];
                img_count++;
            }
            if (Game_Manager.Is_Blind)
            {
                mode_img_list[img_count].sprite = Texture_Manager.Ins().Blind_Mode[4];
                img_count++;
            }
            if (Game_Manager.Is_One_Blood)
            {
                mode_img_list[img_count].sprite = Texture_Manager.Ins().Blood_Mode[4];
                img_count++;
            }
            for (int i = img_count; i < 4; i++)
            {
                mode_img_list[i].sprite = Texture_Manager.Ins().Blood_Mode[0];
            }
        }
        else
        {
            mode_group_obj.SetActive(false);
            mode_lock_obj.SetActive(true);
        }

        Math_Utils.Get_Reward_Factor();
        // Each active mode adds a bonus that grows by 0.1 with every earlier active mode,
        // whichever modes they are: the first adds 0.35, then 0.45, 0.55, 0.65. Hp plus blind
        // gives 1 + 0.35 + 0.45 = 1.8, shown as "×180%"; all four give 3.0, "×300%".
        float factor = 1f;
        int count = 0;
        float fac = 0.35f;
        if (Game_Manager.Is_Double_Amount)
        {
            count++;
            factor += fac;
            fac += 0.1f;
        }
        if (Game_Manager.Is_Double_Hp)
        {
            count++;
            factor += fac;
            fac += 0.1f;
        }
        if (Game_Manager.Is_Blind)
        {
            count++;
            factor += fac;
            fac += 0.1f;
        }
        if (Game_Manager.Is_One_Blood)
        {
            count++;
            factor += fac;
        }
        if (count > 0)
        {
            mode_selected_obj.SetActive(true);
            mode_select_tip_txt.gameObject.SetActive(false);
            Mode_Count_txt.text = count.ToString();
            Victory_Reward_Factor_txt.text = "×" + (factor * 100f).ToString() + "%";
        }
        else
        {
            mode_selected_obj.SetActive(false);
            mode_select_tip_txt.gameObject.SetActive(true);
            // With no mode chosen, the tip depends on whether modes are unlocked yet.
            if (stage.Unlock_Double_Amount)
                mode_select_tip_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Mode_Select_Tip_2");
            else
                mode_select_tip_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Mode_Select_Tip_1");
        }
    }

    public void Hide_Cover()
    {
        foreach (var item in equip_list)
        {
            item.Hide_Cover();
        }
        foreach (var item in storage_list)
        {
            item.Value.Hide_Cover();
        }
    }

    public void Refresh_Storage()
    {
        for (int i = 1; i < Define.EQUIP_COUNT; i++)
        {
            // Slots holding an item whose stock is zero or that the current character cannot use
            // are reset to "NoUse". An empty id is left as it is.
            string id = Game_Data.Ins().Equip_List[i];
            if (id.Length > 0 && id != "NoUse")
            {
                if (Game_Data.Ins().Skill_Storage[id] <= 0 || !Utils.Can_Charater_Use_Item(Game_Data.Ins().Fighting_Character, id))
                {
                    Game_Data.Ins().Equip_List[i] = "NoUse";
                }
            }
        }

        foreach (var item in equip_list)
        {
            item.Refresh();
        }
        int can_use_count = 0;
        int equip_count = 0;
        // Only items with stock above zero count toward the grid rows and the equip hint.
        foreach (var item in storage_list)
        {
            item.Value.Refresh();
            if (Game_Data.Ins().Skill_Storage[item.Key] > 0)
            {
                can_use_count++;
            }
        }
        // Scans every Equip_List entry, slot 0 included. Any non-empty id, "NoUse" too, is looked
        // up in the Skill table, and only entries flagged as items count as equipped.
        foreach (var item in Game_Data.Ins().Equip_List)
        {
            if (item.Length > 0)
            {
                if (Sys_Data.Ins().Skill[item].Is_Item)
                {
                    equip_count++;
                }
            }
        }

        // The equip hint shows only when the player owns a usable item but has none equipped.
        if (can_use_count > 0 && equip_count <= 0)
        {
            equip_tip.SetActive(true);
        }
        else 
        {
            equip_tip.SetActive(false);
        }

        Vector2 content_size = content_trans.rect.size;
        // Five columns per row, rounded up: 7 usable items give (7+4)/5 = 2 rows, and 0 give 0
        // rows.
        int row_num = (can_use_count + 4) / 5;
        // Height is rows of cell plus spacing, less the trailing spacing, plus 40 of padding, and
        // never shorter than the viewport, so the list fills the view even when nearly empty.
        content_size.y = Mathf.Max(view_rect.rect.height, row_num * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + 40f);
        content_trans.sizeDelta = content_size;

        // Updates the scroll hint after the content has been resized.
        scroll_tip.On_Value_Change();
    }

    public void Show_Item_Des(string skill_id)
    {
        show_item_id = skill_id;
        item_info_obj.SetActive(true);
        Skill_Data skill = Sys_Data.Ins().Skill[skill_id];
        // The rank frame is always sprite 0 here, whatever the skill.
        rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
        icon_img.sprite = Texture_Manager.Ins().Skill_Icon[skill.UI_Key];
        type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)skill.Item_Type];
        name_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(skill.Name_Key);
        des_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(skill.Func_Des_Key);
    }

    public void Hide_Item_Des()
    {
        item_info_obj.SetActive(false);
    }

    public void Show_Info_Pop()
    {
        pop_cover.SetActive(true);
        // Reads the id stored by the last Show_Item_Des, so that must run first; the stock count
        // comes from Skill_Storage.
        package_pop.Do_Show(show_item_id, 3, Game_Data.Ins().Skill_Storage[show_item_id], null);
    }

    public void Close_Pop()
    {
        pop_cover.SetActive(false);
        package_pop.gameObject.SetActive(false);
    }

    public void Show_Tutorial()
    {
        // A player counts as new when no slot from 1 up holds a real item and every
        // Achieve_Kill_By_Skill value is zero or less.
        bool new_player = true;
        for (int i = 1; i < Define.EQUIP_COUNT; i++)
        {
            if (Game_Data.Ins().Equip_List[i].Length > 0 && Game_Data.Ins().Equip_List[i] != "NoUse")
            {
                new_player = false;
            }
        }
        foreach (var item in Game_Data.Ins().Achieve_Kill_By_Skill.Values)
        {
            if (item > 0)
            {
                new_player = false;
                break;
            }
        }
        if (new_player)
        {
            // Sets the step that Update watches, then starts it.
            Tutorial_Mgr.tutorial_step = Define.Tutorial_Step.Prepair_Equip;
            Start_UI_Root.Ins().tutorial_mgr.Do_Step();
        }
    }
}
