/*
 * Shows the purchase popup for one store entry. It reads the entry and its skill data, lets a
 * slider choose how many packages to buy, and charges gold either in full or at a 60% price after
 * an ad. Each purchase moves skill units into Skill_Storage, reduces the entry's remaining
 * Package_Count, closes the popup, saves, and reports the spend.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Buy_Item_Pop : Shop_Pop
{
	[SerializeField]
	private Text name_txt;
	[SerializeField]
	private Image rank_img;
	[SerializeField]
	private Image icon_img;
	[SerializeField]
	private Image type_img;
	[SerializeField]
	private Text package_txt;
	[SerializeField]
	private Text lv_txt;
	[SerializeField]
	private Text count_txt;
	[SerializeField]
	private Text function_txt;
	[SerializeField]
	private Text count_title_txt;
	[SerializeField]
	private Text count_value_txt;
	[SerializeField]
	private Text price_txt;
	[SerializeField]
	private Text cut_off_price_txt;

	private int index;
	private Store_Item item;
	private Rule.Skill_Data sd;
	[SerializeField]
	private Slider slider;

	private int buy_amount;

	private bool is_init;


	[SerializeField]
	private Transform store_trans;

	/// <summary>
	/// Local position captured once in Init, so that each show offsets from the original spot
	/// instead of an already-shifted one.
	/// </summary>
	Vector2 store_pos;

	void Init()
	{
		is_init = true;
		store_pos = store_trans.localPosition;
	}

	public override void Do_Show(int id)
	{
		base.Do_Show(id);

		if (!is_init)
		{
			Init();
		}
		index = id;
		item = Game_Data.Ins().Store_List[id];
		sd = Sys_Data.Ins().Skill[item.Item_Index];
		buy_amount = 1;

		// The slider is capped at the packages still left in this entry, and each show starts at
		// 1.
		slider.maxValue = item.Package_Count;
		slider.value = 1;

		name_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(sd.Name_Key);
		rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
		icon_img.sprite = Texture_Manager.Ins().Skill_Icon[sd.UI_Key];
		type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)sd.Item_Type];

		package_txt.text = "×" + sd.Package_Amount.ToString();

		int lv = Game_Data.Ins().Skill_Lv[sd.Index];
		// Levels of 9 or more show "Lv.Max". Otherwise the next level is shown, so level 0 shows
		// "Lv.1".
		if (lv>= 9)
		{
			lv_txt.text = "Lv.Max";
		}
		else
		{
			lv_txt.text = "Lv." + (lv + 1).ToString();
		}


		count_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_In_Storage") + Game_Data.Ins().Skill_Storage[sd.Index].ToString();
		function_txt.text = I2.Loc.LocalizationManager.GetTermTranslation(sd.Func_Des_Key);

		count_title_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Shop_Buy_Count_1") + System.Environment.NewLine + I2.Loc.LocalizationManager.GetTermTranslation("UI_Shop_Buy_Count_2");
		count_value_txt.text = buy_amount + "/" + item.Package_Count + System.Environment.NewLine + (buy_amount * sd.Package_Amount).ToString();

		// The full price is Package_Price times the amount, and it turns to the second button
		// color when gold is short. The ad price is floored to 60%: for example, 2500 becomes
		// 1500.
		int price = sd.Package_Price * buy_amount;
		price_txt.text = price.ToString();
		if (Game_Data.Ins().Gold >= price)
		{
			price_txt.color = Define.BUTTON_COLOR[0];
		}
		else
		{
			price_txt.color = Define.BUTTON_COLOR[1];
		}

		cut_off_price_txt.text = Mathf.FloorToInt(price * 0.6f).ToString();

		Vector2 pos = store_pos;
		pos.y -= function_txt.preferredHeight;
		store_trans.localPosition = pos;
	}

	public override void Do_Hide()
	{
		base.Do_Hide();
	}

	public void Remove()
	{
		slider.value--;
	}

	public void Add()
	{
		slider.value++;
	}

	public void On_Value_Change()
	{
		Audio_Manager.Ins().play_se("Gold_Change");
		// The slider value is rounded so that buy_amount stays a whole number of packages.
		buy_amount = Mathf.RoundToInt(slider.value);
		count_title_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Shop_Buy_Count_1") + System.Environment.NewLine + I2.Loc.LocalizationManager.GetTermTranslation("UI_Shop_Buy_Count_2");
		count_value_txt.text = buy_amount + "/" + item.Package_Count + System.Environment.NewLine + (buy_amount * sd.Package_Amount).ToString();
		int price = sd.Package_Price * buy_amount;
		price_txt.text = price.ToString();
		if (Game_Data.Ins().Gold >= price)
		{
			price_txt.color = Define.BUTTON_COLOR[0];
		}
		else
		{
			price_txt.color = Define.BUTTON_COLOR[1];
		}

		cut_off_price_txt.text = Mathf.FloorToInt(price * 0.6f).ToString();
	}

	public void Do_Pay()
	{
		// Gold is checked again at pay time, because the slider may have changed since the color
		// was set.
		if (Game_Data.Ins().Gold >= sd.Package_Price * buy_amount)
		{
			Audio_Manager.Ins().play_se("Purchase");
			Game_Data.Ins().Gold -= sd.Package_Price * buy_amount;
			Game_Data.Ins().Skill_Storage[sd.Index] += buy_amount * sd.Package_Amount;
			Game_Data.Ins().Store_List[index].Package_Count -= buy_amount;
			Shop_Mgr.Ins().Close_Pop();
			Save_Load_Manager.Ins().Save_Game();

			Dictionary<string,object> dic = new Dictionary<string, object>();
			// Integer division truncates the reported amount to whole thousands: 2500 is reported
			// as 2000.
			dic.Add("金额", (sd.Package_Price * buy_amount / 1000 * 1000).ToString());
			TalkingDataGA.OnEvent("全额夜市购买", dic);

			Dictionary<string, object> dic2 = new Dictionary<string, object>();
			dic2.Add("分布", "夜市购买");
			TalkingDataGA.OnEvent("金币全额", dic2);

			TDGAItem.OnPurchase("夜市消费",1, sd.Package_Price * buy_amount);
		}
		else
		{
			Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Enough_Money"));
		}
	}

	public void Do_Ad_Pay()
	{
		// Gold is checked against the discounted price before the ad. The charge itself happens in
		// Ad_Callback.
		int price = Mathf.FloorToInt(sd.Package_Price * buy_amount * 0.6f);
		if (Game_Data.Ins().Gold >= price)
		{
			if (Ad_Manager.Ins().Has_Ad_Ready())
			{
				Ad_Manager.Ins().Show_Ad(true, Ad_Callback);
			}
			else
			{
				Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Ad"));
			}
		}
		else
		{
			Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Not_Enough_Money"));
		}
	}

	private void Ad_Callback(bool is_success)
	{
		if (is_success)
		{
			// The price is recomputed from the current buy_amount when the ad finishes, using the
			// same 60% floor as Do_Ad_Pay.
			int price = Mathf.FloorToInt(sd.Package_Price * buy_amount * 0.6f);
			Game_Data.Ins().Gold -= price;
			Audio_Manager.Ins().play_se("Purchase");
			Game_Data.Ins().Skill_Storage[sd.Index] += buy_amount * sd.Package_Amount;
			Game_Data.Ins().Store_List[index].Package_Count -= buy_amount;
			Shop_Mgr.Ins().Close_Pop();
			Save_Load_Manager.Ins().Save_Game();


			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("金额", (price / 1000 * 1000).ToString());
			TalkingDataGA.OnEvent("广告打折夜市购买", dic);


			Dictionary<string, object> dic2 = new Dictionary<string, object>();
			dic2.Add("分布", "夜市购买打折");
			TalkingDataGA.OnEvent("广告点", dic2);

			TDGAItem.OnPurchase("夜市消费", 1, price);
		}
		else
		{
			Start_UI_Root.Ins().Show_Float_Tip(I2.Loc.LocalizationManager.GetTermTranslation("UI_Warming_Ad_Not_Complete"));
		}
	}
}
