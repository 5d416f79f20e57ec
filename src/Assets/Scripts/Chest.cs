/*
 * Drives two reward popups: a daily-or-ad item chest and a gold roulette wheel. Chest_UI decides
 * from Game_Timer whether each one is free today, stamping the claim time for a free open or
 * asking Ad_Manager for an ad. Both paths go through Shop_Mgr.Open_Chest, which leads to
 * Chest_Pop.Do_Show. Chest_Pop plays an animation or spins the wheel, reveals the title and button
 * when that finishes, and adds the items or gold to Game_Data in Get_Coin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Chest_Effect : MonoBehaviour
{
	[SerializeField]
	private Chest_Pop pop_mgr;

	/// <summary>
	/// Relays to the pop so that Chest_Pop.Chest_Effect_End runs from this separate object.
	/// </summary>
	public void Chest_Effect_End()
	{
		pop_mgr.Chest_Effect_End();
	}
}

public class Chest_Pop : Shop_Pop
{
	[SerializeField]
	private Animator Effect_Ani;

	[SerializeField]
	private GameObject gold_roll_obj;
	[SerializeField]
	private GameObject roll_board;
	[SerializeField]
	private Text gold_txt;

	/// <summary>
	/// Twelve prizes, one per 30-degree segment. The wheel's rotation for a given gold_id is worked
	/// out from its index into this array.
	/// </summary>
	private int[] gold_reward_list = {1000,3000,5000,2000,1000,3000,10000,2000
									,1000,3000,15000,2000};

	[SerializeField]
	private List<GameObject> go_list;
	[SerializeField]
	private GameObject title_obj;
	[SerializeField]
	private GameObject gold_obj;
	[SerializeField]
	private List<Item_UI> ele_list;
	[SerializeField]
	private Animator ani;
	[SerializeField]
	private GameObject btn_obj;

	private List<Store_Item> gift;

	private bool is_get_item;

	private int gold_id;

	public override void Do_Show(bool is_item)
	{
		base.Do_Show(is_item);
		is_get_item = is_item;

		for (int i = 0; i < go_list.Count; i++)
		{
			go_list[i].SetActive(false);
		}
		btn_obj.SetActive(false);
		title_obj.SetActive(false);
		gold_obj.SetActive(false);

		if (is_item)
		{
			// gift and ele_list are indexed from 0 to CHEST_TYPE_COUNT-1, so both must hold at
			// least that many entries. The same gift list is read again by Get_Coin and Show_Info.
			gift = Utils.Get_Chest(Sys_Data.Ins().AD_Chest_Weight);

			for (int i = 0; i < Define.CHEST_TYPE_COUNT; i++)
			{
				Rule.Skill_Data sd = Sys_Data.Ins().Skill[gift[i].Item_Index];
				// The amount shown is Package_Count times the skill's Chest_Package. For example,
				// 2 packages of 5 shows 10.
				ele_list[i].Init(sd.Index, gift[i].Package_Count * sd.Chest_Package);
			}
			gold_roll_obj.SetActive(false);
			Effect_Ani.gameObject.SetActive(true);
			Audio_Manager.Ins().play_se("Open_Chest");
			Effect_Ani.Play("Ad_Chest", 0, 0);
		}
		else
		{
			// The int overload excludes the upper bound, so gold_id ranges from 0 to 11 and covers
			// every entry of gold_reward_list.
			gold_id = Random.Range(0, 12);
			gold_roll_obj.SetActive(true);
			Effect_Ani.gameObject.SetActive(false);

			int gold = gold_reward_list[gold_id];
			gold_txt.text = gold.ToString();

			Audio_Manager.Ins().play_se("Roll");

			// The wheel turns 12 to 15 whole turns, then gold_id*30 degrees, then a jitter of -14
			// to 14 that keeps it inside the segment. For example, gold_id 6 with 13 turns and +5
			// gives 4680+180+5 = 4865.
			float angle = 360 * Random.Range(12, 16) + gold_id * 30 + Random.Range(-14, 15);

			// Rotation is reset first so that each spin's end angle is measured from zero.
			roll_board.transform.localEulerAngles = Vector3.zero;
			roll_board.transform.DOLocalRotate(new Vector3(0, 0, angle), 6, RotateMode.FastBeyond360).SetEase(Ease.OutCubic).OnComplete(()=> {

				// Waits 2 seconds after the spin stops before revealing the gold.
				vp_Timer.In(2, Roll_End);

			});


			TDGAVirtualCurrency.OnReward(gold, "金币轮盘");
		}

		// Saves after the rewards are chosen. The items or gold themselves are only added to
		// Game_Data in Get_Coin.
		Save_Load_Manager.Ins().Save_Game();
	}

	public void Coin_Effect_End()
	{
		btn_obj.SetActive(true);
		title_obj.SetActive(true);
	}

	public void Chest_Effect_End()
	{
		Effect_Ani.gameObject.SetActive(false);

		for (int i = 0; i < go_list.Count; i++)
		{
			go_list[i].SetActive(true);
			// Each item pops from 1.3 scale down to 1 with a bounce.
			go_list[i].transform.localScale = new Vector3(1.3f, 1.3f, 1);
			go_list[i].transform.DOScale(1, 0.3f).SetEase(Ease.OutBounce);
		}

		Audio_Manager.Ins().play_se("Item_Drop");
		btn_obj.SetActive(true);
		title_obj.SetActive(true);
	}

	private void Roll_End()
	{
		title_obj.SetActive(true);
		gold_roll_obj.SetActive(false);
		gold_obj.SetActive(true);
		ani.Play("Gold_Coins");
		Audio_Manager.Ins().play_se("Gold_Drop");
	}

	public void Get_Coin()
	{
		if (is_get_item)
		{
			for (int i = 0; i < Define.CHEST_TYPE_COUNT; i++)
			{
				Rule.Skill_Data sd = Sys_Data.Ins().Skill[gift[i].Item_Index];
				// Adds the same amounts that Do_Show displayed, computed from the gift list stored
				// there.
				Game_Data.Ins().Skill_Storage[gift[i].Item_Index] += gift[i].Package_Count * sd.Chest_Package;
			}
		}
		else
		{
			// gold_id still holds the index chosen in Do_Show, so the amount added matches the
			// segment the wheel stopped on.
			int gold = gold_reward_list[gold_id];
			Game_Data.Ins().Gold += gold;
		}
		Save_Load_Manager.Ins().Save_Game();
	}

	public void Show_Info(int id)
	{
		Rule.Skill_Data sd = Sys_Data.Ins().Skill[gift[id].Item_Index];
		Shop_Mgr.Ins().Open_Package(gift[id].Item_Index, 2, gift[id].Package_Count * sd.Chest_Package);
	}
}

public class Chest_UI : MonoBehaviour
{
	[SerializeField]
	private GameObject gift_item_btn;
	[SerializeField]
	private GameObject ad_item_btn;
	[SerializeField]
	private GameObject gift_gold_btn;
	[SerializeField]
	private GameObject ad_gold_btn;

	public void Do_Show()
	{
		this.gameObject.SetActive(true);
		Refresh();
	}

	public void Do_Hide()
	{
		this.gameObject.SetActive(false);
	}

	private void Refresh()
	{
		bool item_reward = false;
		bool gold_reward = false;

		// Without an updated server time, neither reward is free and both ad buttons show. From
		// 12:00 only the item chest can be free, and before 12:00 only the gold wheel. Each is
		// free once per calendar date of its last claim time.
		if (Game_Timer.Has_Update_Time)
		{
			if (Game_Timer.GameTimer.Hour >= 12)
			{
				if (Game_Data.Ins().Item_Chest_Get_Time.Date != Game_Timer.GameTimer.Date)
				{
					item_reward = true;
				}
			}
			else
			{
				if (Game_Data.Ins().Gold_Chest_Get_Time.Date != Game_Timer.GameTimer.Date)
				{
					gold_reward = true;
				}
			}
		}

		if (item_reward)
		{
			gift_item_btn.SetActive(true);
			ad_item_btn.SetActive(false);
		}
		else
		{
			gift_item_btn.SetActive(false);
			ad_item_btn.SetActive(true);
		}


		if (gold_reward)
		{
			gift_gold_btn.SetActive(true);
			ad_gold_btn.SetActive(false);
		}
		else
		{
			gift_gold_btn.SetActive(false);
			ad_gold_btn.SetActive(true);
		}
	}

	public void Close_Pop()
	{
		Refresh();
		Shop_Mgr.Ins().Close_Pop();
	}


	public void Get_Reward()
	{
		Audio_Manager.Ins().play_se("Get_Gold");
		Close_Pop();
	}

	public void Open_Item_Chest()
	{
		// Repeats Refresh's free-item test at click time. The claim time is stamped before
		// opening, so the next Refresh shows the ad button.
		if (Game_Timer.Has_Update_Time && Game_Data.Ins().Item_Chest_Get_Time.Date != Game_Timer.GameTimer.Date && Game_Timer.GameTimer.Hour >= 12)
		{
			Game_Data.Ins().Item_Chest_Get_Time = Game_Timer.GameTimer;
			Item_Callback(true);

			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("次数", 1);
			TalkingDataGA.OnEvent("免费盲盒", dic);
		}
		else
		{
			if (Ad_Manager.Ins().Has_Ad_Ready())
			{
				// Item_Callback receives the ad result and opens the chest only if it succeeded.
				Ad_Manager.Ins().Show_Ad(false, Item_Callback);

				Dictionary<string, object> dic2 = new Dictionary<string, object>();
				dic2.Add("分布", "广告盲盒");
				TalkingDataGA.OnEvent("广告点", dic2);
			}
			else
			{
				Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
			}
		}
	}

	private void Item_Callback(bool is_success)
	{
		if (is_success)
		{
			Shop_Mgr.Ins().Open_Chest(true);
		}
		else
		{
			Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
		}
	}

	public void Open_Gold_Chest()
	{
		// Mirror of Open_Item_Chest for the hours before 12:00, using Gold_Chest_Get_Time.
		if (Game_Timer.Has_Update_Time && Game_Data.Ins().Gold_Chest_Get_Time.Date != Game_Timer.GameTimer.Date && Game_Timer.GameTimer.Hour < 12)
		{
			Game_Data.Ins().Gold_Chest_Get_Time = Game_Timer.GameTimer;
			Gold_Callback(true);

			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("次数", 1);
			TalkingDataGA.OnEvent("免费转盘", dic);
		}
		else
		{
			if (Ad_Manager.Ins().Has_Ad_Ready())
			{
				Ad_Manager.Ins().Show_Ad(false, Gold_Callback);

				Dictionary<string, object> dic2 = new Dictionary<string, object>();
				dic2.Add("分布", "广告转盘");
				TalkingDataGA.OnEvent("广告点", dic2);
			}
			else
			{
				Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
			}
		}
	}

	private void Gold_Callback(bool is_success)
	{
		if (is_success)
		{
			Shop_Mgr.Ins().Open_Chest(false);
		}
		else
		{
			Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
		}
	}
}
