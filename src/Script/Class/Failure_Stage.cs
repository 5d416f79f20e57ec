/*
 * Shows the result panel after a failed run and pays out its gold. Do_Show turns the kill reward
 * into gold and credits it at once. It then sets up the record badge and the ad-doubling option
 * and reports the failure to analytics. A watched ad pays the same gold again and tweens ad_gold
 * to twice that amount, which Update writes into its text each frame; Do_Close saves and returns
 * to the start scene.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Failure_Stage : Menu_Manager
{
	[SerializeField]
	private Text basic_txt;

	[SerializeField]
	private Text kill_count_txt;

	[SerializeField]
	private Text kill_score_txt;

	[SerializeField]
	private GameObject record_obj;

	[SerializeField]
	private Text result_gold_txt;

	[SerializeField]
	private Text double_gold_txt;

	[SerializeField]
	private GameObject gold_delete;

	[SerializeField]
	private Text character_bouns_txt;

	[SerializeField]
	private GameObject reward_up_obj;

	[SerializeField]
	private Transform close_trans;

	private int gold;

	private int ad_gold;

	private int ad_skill;

	private void Update()
	{
		double_gold_txt.text = ad_gold.ToString();
	}

	public override void Do_Show()
	{
		basic_txt.text = Mathf.CeilToInt(Game_Manager.Ins().kill_reward / (float)Define.KILL_REWARD_FACTOR).ToString();
		// For example, kill_reward 25, a factor of 10 and Charm_Factor 1.5 give basic ceil(2.5) =
		// 3 and gold ceil(3.75) = 4.
		gold = Mathf.CeilToInt(Game_Manager.Ins().kill_reward / (float)Define.KILL_REWARD_FACTOR * Game_Manager.Charm_Factor);
		// With no gold to pay, the panel closes at once, skipping the credit and the analytics.
		if (gold <= 0)
		{
			Do_Close();
			return;
		}
		gold_delete.SetActive(false);
		double_gold_txt.gameObject.SetActive(false);
		kill_count_txt.text = Game_Manager.Ins().kills_count.ToString();
		kill_score_txt.text = Game_Manager.Ins().kill_reward.ToString();
		if (Game_Data.Ins().Highest_Score < Game_Manager.Ins().kill_reward && Game_Manager.Is_Endless)
		{
			record_obj.SetActive(true);
		}
		else
		{
			record_obj.SetActive(false);
			gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(500f, 650f);
		}
		if (Game_Manager.Is_Endless && Ad_Manager.Ins().Has_Ad_Ready())
		{
			reward_up_obj.SetActive(true);
		}
		else
		{
			reward_up_obj.SetActive(false);
			// Without the ad option, the close button moves instantly (zero duration) to local x
			// 0.
			close_trans.DOLocalMoveX(0f, 0f);
		}
		character_bouns_txt.text = " x " + Game_Manager.Charm_Factor.ToString("P0");
		Game_Data.Ins().Gold += gold;
		result_gold_txt.text = gold.ToString();
		base.Do_Show();
		if (Game_Manager.Is_Endless)
		{
			TDGAMission.OnFailed("无尽模式", "波数" + Game_Manager.Ins().endless_stage_count);
			return;
		}
		// Counts the enabled challenge modifiers, from 0 to 4, for the analytics label.
		int difficult = 0;
		if (Game_Manager.Is_Double_Amount)
		{
			difficult++;
		}
		if (Game_Manager.Is_Double_Hp)
		{
			difficult++;
		}
		if (Game_Manager.Is_Blind)
		{
			difficult++;
		}
		if (Game_Manager.Is_One_Blood)
		{
			difficult++;
		}
		// Blood left means the run ended while the player was still alive, so it is reported as
		// giving up rather than as a failure.
		if (Game_Manager.Ins().blood > 0)
		{
			TDGAMission.OnFailed(Game_Manager.Stage_Index + " 难度" + difficult, "玩家放弃");
		}
		else
		{
			TDGAMission.OnFailed(Game_Manager.Stage_Index + " 难度" + difficult, "失败");
		}
	}

    public override void Do_Close()
    {
        base.Do_Close();
        DOTween.KillAll();
        Save_Load_Manager.Ins().Save_Game();

        // Passes 3 after endless mode and 1 otherwise as the auto-enter id for the start scene.
        Game_Manager.Auto_Enter_ID = Game_Manager.Is_Endless ? 3 : 1;
        Game_UI_Root.Ins().Return_To_Start();
    }

    public void Close()
	{
		Game_UI_Root.Ins().Close_Menu();
		Audio_Manager.Ins().play_se("Purchase");
	}

	public void Gold_Up()
	{
		Ad_Manager.Ins().Show_Ad(is_closeable: true, Gold_Up_Callback);
	}

	private void Gold_Up_Callback(bool is_success)
	{
		if (!is_success)
		{
			Game_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
			return;
		}
		reward_up_obj.SetActive(false);
		close_trans.DOLocalMoveX(0f, 0f);
		// Gold was already credited in Do_Show, so this second credit makes the total twice gold.
		Game_Data.Ins().Gold += gold;
		TDGAVirtualCurrency.OnReward(gold, "通关奖励");
		DOTween.To(() => ad_gold, delegate (int x)
		{
			ad_gold = x;
		}, gold * 2, 2f);
		double_gold_txt.gameObject.SetActive(true);
		gold_delete.SetActive(true);
		// Integer division rounds the reported amount down to thousands; for example, 2345 becomes
		// 2000.
		Dictionary<string, object> kv = new Dictionary<string, object> { { "金额", (gold / 1000 * 1000).ToString() } };
		TalkingDataGA.OnEvent("通关广告翻倍", kv);
		Dictionary<string, object> kv2 = new Dictionary<string, object> { { "分布", "无尽翻倍" } };
		TalkingDataGA.OnEvent("广告点", kv2);
	}
}
