/*
 * A pre-game menu that offers an optional rewarded ad granting one of three buffs before play
 * begins. Can_Show lets the menu appear only when an ad is ready. Each buff button shows a
 * closeable ad. On success, its callback sets one Game_Manager factor, shows the matching buff
 * ring, closes the menu, starts the game and logs an analytics event. On failure it shows a tip
 * and leaves the menu open. Close starts the game without setting any factor.
 */
using System.Collections.Generic;

public class Ad_On_Start : Menu_Manager
{
    public override bool Can_Show()
    {
        if (!Ad_Manager.Ins().Has_Ad_Ready()) return false;
        return true;
    }

    public override void Do_Show()
    {
        base.Do_Show();
    }

    public override void Do_Close()
    {
        base.Do_Close();
    }

    public void Close()
    {
        // The menu is closed before the game starts, the same order that every ad callback
        // follows.
        Game_UI_Root.Ins().Close_Menu();
        Game_Manager.Ins().Game_Start();
    }

    public void Skill_Save_Up()
    {
        Ad_Manager.Ins().Show_Ad(is_closeable: true, Skill_Save_Up_Callback);
    }

    private void Skill_Save_Up_Callback(bool is_success)
    {
        if (is_success)
        {
            Game_Manager.Ins().Skill_Save_Factor = 1f;
            // Buff_Ring indices 0, 1 and 2 pair with Skill_Save_Up, Damage_Up and CD_Speed_Up
            // respectively.
            Game_UI_Root.Ins().Set_Ad_Buff(Texture_Manager.Ins().Buff_Ring[0]);
            Game_UI_Root.Ins().Close_Menu();
            Game_Manager.Ins().Game_Start();
            Dictionary<string, object> kv = new Dictionary<string, object> { { "分布", "广告光环-减少消耗" } };
            TalkingDataGA.OnEvent("广告点", kv);
        }
        else
        {
            // The menu stays open on failure, so the player can pick a buff again or call Close.
            Game_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
        }
    }

    public void Damage_Up()
    {
        Ad_Manager.Ins().Show_Ad(is_closeable: true, Damage_Up_Callback);
    }

    private void Damage_Up_Callback(bool is_success)
    {
        if (is_success)
        {
            Game_Manager.Ins().Damage_Factor = 2;
            Game_UI_Root.Ins().Set_Ad_Buff(Texture_Manager.Ins().Buff_Ring[1]);
            Game_UI_Root.Ins().Close_Menu();
            Game_Manager.Ins().Game_Start();
            Dictionary<string, object> kv = new Dictionary<string, object> { { "分布", "广告光环-增加伤害" } };
            TalkingDataGA.OnEvent("广告点", kv);
        }
        else
        {
            Game_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
        }
    }

    public void CD_Speed_Up()
    {
        Ad_Manager.Ins().Show_Ad(is_closeable: true, CD_Speed_Up_Callback);
    }

    private void CD_Speed_Up_Callback(bool is_success)
    {
        if (is_success)
        {
            Game_Manager.Ins().Skill_CD_Factor = 2f;
            Game_UI_Root.Ins().Set_Ad_Buff(Texture_Manager.Ins().Buff_Ring[2]);
            Game_UI_Root.Ins().Close_Menu();
            Game_Manager.Ins().Game_Start();
            Dictionary<string, object> kv = new Dictionary<string, object> { { "分布", "广告光环-减少CD" } };
            TalkingDataGA.OnEvent("广告点", kv);
        }
        else
        {
            Game_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
        }
    }
}
