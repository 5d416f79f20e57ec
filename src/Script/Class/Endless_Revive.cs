/*
 * An endless-mode game-over menu with a free revive, an ad revive and a countdown that falls back
 * to Skip. Each revive option is hidden once its Game_Manager flag is set. Do_Show sets the timer,
 * and Update counts it down each frame, calling Skip at zero. Reviving closes the menu and calls
 * Player_Revive. Skipping shows the result screen, records a beaten high score and saves.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class Endless_Revive : Menu_Manager
{
	[SerializeField]
	private Text score_txt;

	[SerializeField]
	private Text skip_timer_txt;

	[SerializeField]
	private GameObject ad_revive_obj;

	[SerializeField]
	private GameObject revive_obj;

	private float skip_timer;

	public override void Do_Show()
	{
		base.Do_Show();
		score_txt.text = Game_Manager.Ins().kill_reward.ToString();
		ad_revive_obj.SetActive(!Game_Manager.Ins().ad_revive);
		revive_obj.SetActive(!Game_Manager.Ins().free_revive);
		skip_timer = 15f;
		skip_timer_txt.text = ((int)skip_timer).ToString() + " " + LocalizationManager.GetTermTranslation("UI_Revive_Skip");
		// With both revives used, the timer is zeroed so the next Update goes straight to Skip.
		if (Game_Manager.Ins().ad_revive && Game_Manager.Ins().free_revive)
		{
			skip_timer = 0f;
		}
	}

	private void Update()
	{
		skip_timer -= Time.deltaTime;
		if (skip_timer <= 0f)
		{
			Skip();
		}
		else
			skip_timer_txt.text = ((int)skip_timer).ToString() + " " + LocalizationManager.GetTermTranslation("UI_Revive_Skip");
	}

	public void Free_Revive()
	{
		// The flag is set before reviving, so a later Do_Show hides this option.
		Game_Manager.Ins().free_revive = true;
		Do_Revive();
	}

	public void Ad_Revive()
	{
		if (Ad_Manager.Ins().Has_Ad_Ready())
		{
			Ad_Manager.Ins().Show_Ad(is_closeable: true, Ad_Revive_Callback);
		}
		else
		{
			Game_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
		}
	}

	private void Ad_Revive_Callback(bool is_success)
	{
		if (is_success)
		{
			Dictionary<string, object> kv = new Dictionary<string, object> { { "分布", "无尽模式复活" } };
			TalkingDataGA.OnEvent("广告点", kv);
			Game_Manager.Ins().ad_revive = true;
			Do_Revive();
		}
		else
		{
			Game_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
		}
	}

	private void Do_Revive()
	{
		Game_UI_Root.Ins().Set_Point_Blocker(is_active: false);
		Game_UI_Root.Ins().Close_Menu();
		Game_Manager.Ins().Player_Revive();
	}

	public void Skip()
    {
        Game_UI_Root.Ins().Show_Endless_Result();
        // Only a strictly higher kill_reward replaces the record, and all four record fields are
        // updated together.
        if (Game_Data.Ins().Highest_Score < Game_Manager.Ins().kill_reward)
        {
            Game_Data.Ins().Record_Kill = Game_Manager.Ins().kills_count;
            Game_Data.Ins().Highest_Score = Game_Manager.Ins().kill_reward;
            Game_Data.Ins().Record_Time = Game_Manager.Ins().game_timer;
            Game_Data.Ins().Record_Wave = Game_Manager.Ins().endless_stage_count;
        }
        // The game is saved whether or not a new record was set.
        Save_Load_Manager.Ins().Save_Game();
    }
}
