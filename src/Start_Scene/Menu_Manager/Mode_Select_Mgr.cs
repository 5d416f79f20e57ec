/*
 * Lets the player switch four challenge modes on or off for the current stage before playing it.
 * Do_Show copies the four Game_Manager flags into private pending fields. Each Change_* button
 * handler flips one of those fields and redraws the panel. Apply_Mode_Select writes the pending
 * fields back and closes the menu. Refresh_Mode_Select rebuilds every icon, description and the
 * reward multiplier from the pending fields and the unlock data each time, so it keeps no state of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class Mode_Select_Mgr : Menu_Manager
{
    [SerializeField] private Image Amount_img;
    [SerializeField] private Image Hp_img;
    [SerializeField] private Image Blind_img;
    [SerializeField] private Image Blood_img;
    [SerializeField] private Text Amount_Des_txt;
    [SerializeField] private Text Hp_Des_txt;
    [SerializeField] private Text Blind_Des_txt;
    [SerializeField] private Text Blood_Des_txt;

    /// <summary>
    /// Pending choices edited by the toggle buttons. They reach Game_Manager only in
    /// Apply_Mode_Select, and Do_Show reloads them, so toggles made without applying do not survive
    /// reopening the menu.
    /// </summary>
    private bool enable_amount = false;
    private bool enable_hp = false;
    private bool enable_blind = false;
    private bool enable_blood = false;

    [SerializeField] private Text Mode_Count_txt;
    [SerializeField] private Text Victory_Reward_Factor_txt;

    override public void Do_Show()
    {
        base.Do_Show();

        // Load the committed flags before drawing, so the panel opens showing the current
        // selection.
        enable_amount = Game_Manager.Is_Double_Amount;
        enable_hp = Game_Manager.Is_Double_Hp;
        enable_blind = Game_Manager.Is_Blind;
        enable_blood = Game_Manager.Is_One_Blood;

        Refresh_Mode_Select();
    }

    /// <summary>
    /// For each mode, the sprite depends on its state: index 2 when locked and 6 when on. When
    /// unlocked but off, it uses 5 if the next mode's unlock flag is set (Complete_All_Mode for the
    /// last mode) and 3 if not. The text switches between the mode's description term and its lock
    /// term.
    /// </summary>
    private void Refresh_Mode_Select()
    {
        string stage_index = Game_Manager.Stage_Index;
        Rule.Stage_Data stage_data = Sys_Data.Ins().Stage[stage_index];
        Stage_Lock s_lock = Game_Data.Ins().Stage_Lock[stage_index];
        // 双倍数量
        if (s_lock.Unlock_Double_Amount)
        {
            if (enable_amount)
            {
                Amount_img.sprite = Texture_Manager.Ins().Amount_Mode[6];
            }
            else
            {
                if (s_lock.Unlock_Double_Hp)
                {
                    Amount_img.sprite = Texture_Manager.Ins().Amount_Mode[5];
                }
                else
                {
                    Amount_img.sprite = Texture_Manager.Ins().Amount_Mode[3];
                }    
            }
            Amount_Des_txt.text = LocalizationManager.GetTermTranslation("UI_Double_Amount_Des");
        }
        else
        {
            Amount_img.sprite = Texture_Manager.Ins().Amount_Mode[2];
            Amount_Des_txt.text = LocalizationManager.GetTermTranslation("UI_Double_Amount_Lock");
        }
        // 双倍生命
        if (s_lock.Unlock_Double_Hp && Game_Data.Ins().Stage_Lock["5"].Unlock_Normal)
        {
            if (enable_hp)
            {
                Hp_img.sprite = Texture_Manager.Ins().Hp_Mode[6];
            }
            else
            {
                if (s_lock.Unlock_Blind)
                {
                    Hp_img.sprite = Texture_Manager.Ins().Hp_Mode[5];
                }
                else
                {
                    Hp_img.sprite = Texture_Manager.Ins().Hp_Mode[3];
                }
            }
            Hp_Des_txt.text = LocalizationManager.GetTermTranslation("UI_Double_Hp_Des");
        }
        else
        {
            Hp_img.sprite = Texture_Manager.Ins().Hp_Mode[2];
            Hp_Des_txt.text = LocalizationManager.GetTermTranslation("UI_Double_Hp_Lock");
        }
        // 黑白魔王
        if (s_lock.Unlock_Blind && Game_Data.Ins().Stage_Lock["10"].Unlock_Normal)
        {
            if (enable_blind)
            {
                Blind_img.sprite = Texture_Manager.Ins().Blind_Mode[6];
            }
            else
            {
                if (s_lock.Unlock_One_Blood)
                {
                    Blind_img.sprite = Texture_Manager.Ins().Blind_Mode[5];
                }
                else
                {
                    Blind_img.sprite = Texture_Manager.Ins().Blind_Mode[3];
                }
            }
            Blind_Des_txt.text = LocalizationManager.GetTermTranslation("UI_Blind_Des");
        }
        else
        {
            Blind_img.sprite = Texture_Manager.Ins().Blind_Mode[2];
            Blind_Des_txt.text = LocalizationManager.GetTermTranslation("UI_Blind_Lock");
        }
        // 逃出生天
        if (s_lock.Unlock_One_Blood && Game_Data.Ins().Stage_Lock["15"].Unlock_Normal)
        {
            if (enable_blood)
            {
                Blood_img.sprite = Texture_Manager.Ins().Blood_Mode[6];
            }
            else
            {
                if (s_lock.Complete_All_Mode)
                {
                    Blood_img.sprite = Texture_Manager.Ins().Blood_Mode[5];
                }
                else
                {
                    Blood_img.sprite = Texture_Manager.Ins().Blood_Mode[3];
                }
            }
            Blood_Des_txt.text = LocalizationManager.GetTermTranslation("UI_One_Blood_Des");
        }
        else
        {
            Blood_img.sprite = Texture_Manager.Ins().Blood_Mode[2];
            Blood_Des_txt.text = LocalizationManager.GetTermTranslation("UI_One_Blood_Lock");
        }

        // Each enabled mode adds a bonus that grows by 0.1 for every mode already counted, so the
        // total depends on how many modes are on, not which ones. One mode gives 1.35, two give 1
        // + 0.35 + 0.45 = 1.8, and all four give 1 + 0.35 + 0.45 + 0.55 + 0.65 = 3.0.
        float factor = 1;
        int count = 0;
        float extra = 0.35f;
        if (enable_amount) { ++count; factor += extra; extra += 0.1f; }
        if (enable_hp) { ++count; factor += extra; extra += 0.1f; }
        if (enable_blind) { ++count; factor += extra; extra += 0.1f; }
        if (enable_blood) { ++count; factor += extra; }
        Mode_Count_txt.text = count.ToString();
        // Shown as a percentage of the base reward; for example, a factor of 1.8 is displayed as
        // about ×180%.
        Victory_Reward_Factor_txt.text = "×" + (factor*100).ToString() + "%";
    }

    /// <summary>
    /// Ignores the click when double amount is locked for this stage; otherwise flips the pending
    /// choice and redraws.
    /// </summary>
    public void Change_Amount_Mode()
    {
        if (Game_Data.Ins().Stage_Lock[Game_Manager.Stage_Index].Unlock_Double_Amount)
        {
            enable_amount = !enable_amount;
            Refresh_Mode_Select();
        }
    }

    public void Change_Hp_Mode()
    {
        if (Game_Data.Ins().Stage_Lock[Game_Manager.Stage_Index].Unlock_Double_Hp && Game_Data.Ins().Stage_Lock["5"].Unlock_Normal)
        {
            enable_hp = !enable_hp;
            Refresh_Mode_Select();
        }
    }

    public void Change_Blind_Mode()
    {
        if (Game_Data.Ins().Stage_Lock[Game_Manager.Stage_Index].Unlock_Blind && Game_Data.Ins().Stage_Lock["10"].Unlock_Normal)
        {
            enable_blind = !enable_blind;
            Refresh_Mode_Select();
        }
    }

    public void Change_Blood_Mode()
    {
        if (Game_Data.Ins().Stage_Lock[Game_Manager.Stage_Index].Unlock_One_Blood && Game_Data.Ins().Stage_Lock["15"].Unlock_Normal)
        {
            enable_blood = !enable_blood;
            Refresh_Mode_Select();
        }
    }

    /// <summary>
    /// Commits the pending choices to Game_Manager, where Do_Show reads them next time, then closes
    /// this menu through Start_UI_Root.
    /// </summary>
    public void Apply_Mode_Select()
    {
        Game_Manager.Is_Double_Amount = enable_amount;
        Game_Manager.Is_Double_Hp = enable_hp;
        Game_Manager.Is_Blind = enable_blind;
        Game_Manager.Is_One_Blood = enable_blood;
        Start_UI_Root.Ins().Close_Menu();
    }
}
