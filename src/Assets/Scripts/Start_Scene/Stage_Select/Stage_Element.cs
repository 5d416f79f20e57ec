/*
 * Builds one stage-select card: Init_Element stores a stage id and calls Refresh, which reads
 * unlock flags from Game_Data's Stage_Lock and stage and monster definitions from Sys_Data, then
 * sets the background, title, boss icon, small-monster icons and four mode badges with their red
 * dots. The id "Tutorial" takes its own path in both Refresh and Click and returns before any
 * Stage_Lock lookup. Click records the list position first, then either loads the "game" scene
 * with tutorial flags set on Game_Manager, enters the stage through Start_UI_Root, or shows a tip
 * when the stage is locked. Set_Small_Monster picks at most six monster keys and fills the
 * monster_icon slots in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Stage_Element : MonoBehaviour
{
    [SerializeField] private Image stage_BG;
    [SerializeField] private GameObject lock_obj;
    [SerializeField] private GameObject stage_lock_obj;
    [SerializeField] private Text stage_id_txt;
    [SerializeField] private Image boss_icon;
    /// <summary>
    /// Set_Small_Monster writes slots 0 to 5, so this array needs at least six entries.
    /// </summary>
    [SerializeField] private Image[] monster_icon;
    [SerializeField] private RectTransform line_trans;
    [SerializeField] private RectTransform monster_trans;

    [SerializeField] private Image Double_Amount_img;
    [SerializeField] private GameObject Amount_Red_Pot;
    [SerializeField] private Image Double_Hp_img;
    [SerializeField] private GameObject Hp_Red_Pot;
    [SerializeField] private Image Blind_img;
    [SerializeField] private GameObject Blind_Red_Pot;
    [SerializeField] private Image One_Blood_img;
    [SerializeField] private GameObject Blood_Red_Pot;

    /// <summary>
    /// Key into Game_Data.Stage_Lock and Sys_Data.Stage, or the special value "Tutorial"; it must
    /// be set through Init_Element before Refresh or Click run.
    /// </summary>
    private string stage_id;

    /// <summary>
    /// Refresh is public, so the card can be redrawn later without calling this again.
    /// </summary>
    public void Init_Element(string id)
    {
        stage_id = id;

        Refresh();
    }


    #region Refresh
    /// <summary>
    /// Tutorial card: both lock overlays are off, the boss slot shows the "Normal_1" icon, and the
    /// small-monster group and all four mode badges are hidden.
    /// </summary>
    private void Refresh_Tutorial()
    {
        lock_obj.SetActive(false);
        stage_lock_obj.SetActive(false);

        stage_BG.sprite = Texture_Manager.Ins().Stage_BG_normal;
        stage_id_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Tutorial");

        // Same width the regular layout uses when a boss icon is shown.
        line_trans.sizeDelta = new Vector2(350, 7);
        monster_trans.gameObject.SetActive(false);

        boss_icon.gameObject.SetActive(true);
        boss_icon.sprite = Texture_Manager.Ins().Mosquito_Icon["Normal_1"];

        Double_Amount_img.gameObject.SetActive(false);
        Double_Hp_img.gameObject.SetActive(false);
        Blind_img.gameObject.SetActive(false);
        One_Blood_img.gameObject.SetActive(false);
    }


    public void Refresh()
    {
        if (stage_id == "Tutorial")
        {
            Refresh_Tutorial();
            return;
        }

        // Sets the background and lock_obj from the normal unlock flag; the boss position chosen
        // here only shows for unlocked stages, because the locked branch further down hides
        // boss_icon.
        if (Game_Data.Ins().Stage_Lock[stage_id].Unlock_Normal)
        {//關卡啟用 - UI 更新
            stage_BG.sprite = Texture_Manager.Ins().Stage_BG_normal;

            lock_obj.SetActive(true);
            boss_icon.rectTransform.anchoredPosition = new Vector2(180, -100);
        }
        else
        {//關卡未啟用
            stage_BG.sprite = Texture_Manager.Ins().Stage_BG_lock;

            lock_obj.SetActive(false);
            boss_icon.rectTransform.anchoredPosition = new Vector2(0, -100);
        }

        //可接入關卡的字串資源
        stage_id_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Stage_Title", new string[] { stage_id });

        // Same flag checked again after the title: unlocked stages show the monster group, locked
        // stages hide it and the boss and show stage_lock_obj instead.
        if (Game_Data.Ins().Stage_Lock[stage_id].Unlock_Normal)
        {//關卡啟用 - UI 更新
            Rule.Stage_Data stage_data = Sys_Data.Ins().Stage[stage_id];
            monster_trans.gameObject.SetActive(true);
            // A boss counts only when Boss is non-empty and not "NoUse"; then the line is 350 wide
            // and the monster group sits at x -120 to leave room, otherwise the line widens to 450
            // and the group moves to x -20.
            if (stage_data.Boss.Length > 0 && stage_data.Boss != "NoUse")
            {//boss 存在

                line_trans.sizeDelta = new Vector2(350, 7);
                boss_icon.gameObject.SetActive(true);
                string icon_key = Sys_Data.Ins().Monster[stage_data.Boss].Icon_Key;
                boss_icon.sprite = Texture_Manager.Ins().Mosquito_Icon[icon_key];
                monster_trans.anchoredPosition = new Vector2(-120, 0);
            }
            else
            {//boss 未設定
                line_trans.sizeDelta = new Vector2(450, 7);
                boss_icon.gameObject.SetActive(false);
                monster_trans.anchoredPosition = new Vector2(-20, 0);
            }
            Set_Small_Monster();

            stage_lock_obj.gameObject.SetActive(false);
        }
        else
        {//關卡未啟用
            line_trans.sizeDelta = new Vector2(350, 7);
            monster_trans.gameObject.SetActive(false);
            boss_icon.gameObject.SetActive(false);
            stage_lock_obj.gameObject.SetActive(true);
        }

        // Each badge reads its own flag and the next one in the chain (Double Amount, Double Hp,
        // Blind, One Blood, Complete_All_Mode): sprite 2 when its own flag is off, 3 with a red
        // dot when on but the next is off, 5 without a dot when both are on. Example:
        // Unlock_Double_Amount true, Unlock_Double_Hp false gives Amount_Mode[3] and the dot
        // shown.
        Stage_Lock stage_lock_info = Game_Data.Ins().Stage_Lock[stage_id];
        if (stage_lock_info.Unlock_Double_Amount)
        {
            if (stage_lock_info.Unlock_Double_Hp)
            {
                Double_Amount_img.sprite = Texture_Manager.Ins().Amount_Mode[5];
                Amount_Red_Pot.SetActive(false);
            }
            else
            {
                Double_Amount_img.sprite = Texture_Manager.Ins().Amount_Mode[3];
                Amount_Red_Pot.SetActive(true);
            }
        }
        else
        {
            Double_Amount_img.sprite = Texture_Manager.Ins().Amount_Mode[2];
            Amount_Red_Pot.SetActive(false);
        }

        // The Hp badge also needs stage "5" normally unlocked, as Blind needs "10" and One Blood
        // needs "15"; these keys must exist in Stage_Lock. Example: Unlock_Double_Hp true while
        // stage "5" is locked gives Hp_Mode[2] and no dot.
        if (stage_lock_info.Unlock_Double_Hp && Game_Data.Ins().Stage_Lock["5"].Unlock_Normal)
        {
            if (stage_lock_info.Unlock_Blind)
            {
                Double_Hp_img.sprite = Texture_Manager.Ins().Hp_Mode[5];
                Hp_Red_Pot.SetActive(false);
            }
            else
            {
                Double_Hp_img.sprite = Texture_Manager.Ins().Hp_Mode[3];
                Hp_Red_Pot.SetActive(true);
            }
        }
        else
        {
            Double_Hp_img.sprite = Texture_Manager.Ins().Hp_Mode[2];
            Hp_Red_Pot.SetActive(false);
        }

        if (stage_lock_info.Unlock_Blind && Game_Data.Ins().Stage_Lock["10"].Unlock_Normal)
        {
            if (stage_lock_info.Unlock_One_Blood)
            {
                Blind_img.sprite = Texture_Manager.Ins().Blind_Mode[5];
                Blind_Red_Pot.SetActive(false);
            }
            else
            {
                Blind_img.sprite = Texture_Manager.Ins().Blind_Mode[3];
                Blind_Red_Pot.SetActive(true);
            }
        }
        else
        {
            Blind_img.sprite = Texture_Manager.Ins().Blind_Mode[2];
            Blind_Red_Pot.SetActive(false);
        }

        // Last badge in the chain, so Complete_All_Mode decides between sprite 5 and the red-dot
        // sprite 3.
        if (stage_lock_info.Unlock_One_Blood && Game_Data.Ins().Stage_Lock["15"].Unlock_Normal)
        {
            if (stage_lock_info.Complete_All_Mode)
            {
                One_Blood_img.sprite = Texture_Manager.Ins().Blood_Mode[5];
                Blood_Red_Pot.SetActive(false);
            }
            else
            {
                One_Blood_img.sprite = Texture_Manager.Ins().Blood_Mode[3];
                Blood_Red_Pot.SetActive(true);
            }
        }
        else
        {
            One_Blood_img.sprite = Texture_Manager.Ins().Blood_Mode[2];
            Blood_Red_Pot.SetActive(false);
        }
    }
#endregion Refresh


    public void Click()
    {
        // Runs first on every path, including before the tutorial scene load, so the list position
        // is saved whatever the outcome.
        Stage_Select_Mgr.Ins().Record_Stage_Pos();              

        if (stage_id == "Tutorial")
        {//教學模式
            // These Game_Manager fields are static and keep values from an earlier run, so every
            // mode flag is cleared before the tutorial starts.
            Game_Manager.Is_Endless = false;
            Game_Manager.Stage_Index = stage_id;
            Game_Manager.Is_Double_Amount = false;
            Game_Manager.Is_Double_Hp = false;
            Game_Manager.Is_Blind = false;
            Game_Manager.Is_One_Blood = false;

            Game_Manager.Is_Tutorial = true;

            //進入戰鬥場景
            SceneManager.LoadSceneAsync("game");
            // Stops here so the tutorial id is never used as a Stage_Lock key.
            return;
        }
         
        // Only unlocked stages are passed on; this path leaves the Game_Manager flags to
        // Start_UI_Root.
        if (Game_Data.Ins().Stage_Lock[stage_id].Unlock_Normal)
        {
            Start_UI_Root.Ins().enter_stage(stage_id);
        }
        else
        {
            // Locked stages only get a localized floating tip and nothing else changes.
            Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Stage_Unlock_Tip"));
        }
    }

    #region Set_Monster
    /// <summary>
    /// Walks six regions in a fixed order and keeps at most one key per region, the highest level
    /// present (3 over 2 over 1); list order becomes slot order. Example: Monster_List with
    /// India_1, India_2 and Japan_1 gives ["India_2", "Japan_1"], filling slots 0 and 1 and hiding
    /// 2 to 5.
    /// </summary>
    private void Set_Small_Monster()
    {
        Dictionary<string, int> monster_list = Sys_Data.Ins().Stage[stage_id].Monster_List;
        // Set when a key of any level is found in any region, not only level 3, and it decides
        // whether the Normal fallback below runs.
        bool has_3_level = false;
        List<string> use_key_list = new List<string>();
        //印度
        if (monster_list.ContainsKey("India_3"))
        {
            has_3_level = true;
            use_key_list.Add("India_3");
        }
        else if (monster_list.ContainsKey("India_2"))
        {
            has_3_level = true;
            use_key_list.Add("India_2");
        }
        else if (monster_list.ContainsKey("India_1"))
        {
            has_3_level = true;
            use_key_list.Add("India_1");
        }
        //非洲
        if (monster_list.ContainsKey("Africa_3"))
        {
            has_3_level = true;
            use_key_list.Add("Africa_3");
        }
        else if (monster_list.ContainsKey("Africa_2"))
        {
            has_3_level = true;
            use_key_list.Add("Africa_2");
        }
        else if (monster_list.ContainsKey("Africa_1"))
        {
            has_3_level = true;
            use_key_list.Add("Africa_1");
        }
        //日本
        if (monster_list.ContainsKey("Japan_3"))
        {
            has_3_level = true;
            use_key_list.Add("Japan_3");
        }
        else if (monster_list.ContainsKey("Japan_2"))
        {
            has_3_level = true;
            use_key_list.Add("Japan_2");
        }
        else if (monster_list.ContainsKey("Japan_1"))
        {
            has_3_level = true;
            use_key_list.Add("Japan_1");
        }
        //俄羅斯
        if (monster_list.ContainsKey("Russia_3"))
        {
            has_3_level = true;
            use_key_list.Add("Russia_3");
        }
        else if (monster_list.ContainsKey("Russia_2"))
        {
            has_3_level = true;
            use_key_list.Add("Russia_2");
        }
        else if (monster_list.ContainsKey("Russia_1"))
        {
            has_3_level = true;
            use_key_list.Add("Russia_1");
        }
        //英國
        if (monster_list.ContainsKey("Britain_3"))
        {
            has_3_level = true;
            use_key_list.Add("Britain_3");
        }
        else if (monster_list.ContainsKey("Britain_2"))
        {
            has_3_level = true;
            use_key_list.Add("Britain_2");
        }
        else if (monster_list.ContainsKey("Britain_1"))
        {
            has_3_level = true;
            use_key_list.Add("Britain_1");
        }
        //埃及
        if (monster_list.ContainsKey("Egypt_3"))
        {
            has_3_level = true;
            use_key_list.Add("Egypt_3");
        }
        else if (monster_list.ContainsKey("Egypt_2"))
        {
            has_3_level = true;
            use_key_list.Add("Egypt_2");
        }
        else if (monster_list.ContainsKey("Egypt_1"))
        {
            has_3_level = true;
            use_key_list.Add("Egypt_1");
        }

        //無國家 boss 處理
        if (!has_3_level)
        {
            // Fallback used only when no region key matched: Normal_Boss_2 wins over Normal_2 over
            // Normal_1, and if none is present the list stays empty and all six slots are hidden.
            string normal_boss_2_key = "Normal_Boss_2";
            string normal_2_key = "Normal_2";
            string normal_1_key = "Normal_1";
            if (monster_list.ContainsKey(normal_boss_2_key))
            {
                use_key_list.Add(normal_boss_2_key);
            }
            else if (monster_list.ContainsKey(normal_2_key))
            {
                use_key_list.Add(normal_2_key);
            }
            else if (monster_list.ContainsKey(normal_1_key))
            {
                use_key_list.Add(normal_1_key);
            }
        }

        for (int i = 0; i < use_key_list.Count; i++)
        {
            // Each chosen key is looked up in Sys_Data.Monster, and its Icon_Key in Mosquito_Icon,
            // so both tables need those entries.
            string icon_key = Sys_Data.Ins().Monster[use_key_list[i]].Icon_Key;
            monster_icon[i].gameObject.SetActive(true);
            monster_icon[i].sprite = Texture_Manager.Ins().Mosquito_Icon[icon_key];
        }


        // Hides every slot past the last used one up to index 5, clearing icons left from an
        // earlier Refresh of a different stage.
        for (int i = use_key_list.Count; i < 6; i++)
        {
            monster_icon[i].gameObject.SetActive(false);
        }

    }

#endregion Set_Monster
}
