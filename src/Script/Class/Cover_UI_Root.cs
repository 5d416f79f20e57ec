/*
 * Runs the title screen: Start plays the menu music, starts the mosquito and shuffles the tips,
 * and Update animates the mosquito and rotates to the next tip every three seconds. Once the
 * ranking data reports is_tp_got, a tap in enter_game swats the mosquito with two effects. The end
 * of the blood effect then loads the start scene.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Cover_UI_Root : UI_Root
{
	public static bool Is_Login;

	[SerializeField]
	private GameObject privacy_obj;

	[SerializeField]
	private Cover_Mosquito mosquito;

	[SerializeField]
	private Cover_Effect pia_effect;

	[SerializeField]
	private Cover_Effect blood_effect;

	[SerializeField]
	private Text tips_txt;

	[SerializeField]
	private GameObject tap_obj;

	[SerializeField]
	private Animator ani;

	/// <summary>
	/// Set in Awake, so Ins returns null before this object has awoken.
	/// </summary>
	private static Cover_UI_Root instance;

	private bool has_mosquito;

	private bool has_start;

	private bool has_pia;

	private List<string> tips_list;

	private int show_id;

	private float tips_timer;

	public static Cover_UI_Root Ins()
	{
		return instance;
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		Reset_Cavans_Size();
		has_mosquito = true;
		mosquito.Do_Add();
		has_start = true;
		Audio_Manager.Ins().play_bgm("BGM_Menu");
		Reset_Tips();
	}

	private void Update()
	{
		if (has_mosquito)
		{
			mosquito.Do_Update();
		}
		tips_timer -= Time.deltaTime;
		if (tips_timer <= 0f)
		{
			show_id++;
			if (show_id >= tips_list.Count)
			{
				show_id = 0;
			}
			tips_txt.text = LocalizationManager.GetTermTranslation(tips_list[show_id]);
			tips_timer = 3f;
		}
	}

	private void Reset_Tips()
	{
		tips_list = new List<string>();
		List<int> tip_numbers = new List<int>();
		for (int i = 0; i < Define.TIPS_COUNT; i++)
		{
			tip_numbers.Add(i + 1);
		}
		// Draws numbers without replacement, so tips_list holds Tips_1 to Tips_N in random order
		// with each tip exactly once; e.g. with TIPS_COUNT 3 one result is Tips_2, Tips_3, Tips_1.
		// TIPS_COUNT must be at least 1, or reading tips_list[0] below fails.
		while (tip_numbers.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, tip_numbers.Count);
			tips_list.Add("Tips_" + tip_numbers[index]);
			tip_numbers.RemoveAt(index);
		}
		show_id = 0;
		tips_txt.text = LocalizationManager.GetTermTranslation(tips_list[show_id]);
		tips_timer = 3f;
	}

	public void Privacy_Agree()
	{
	}

	public void enter_game()
	{
		if (!RankingListLongLiveData.a_uniq.is_tp_got)
		{
			Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Internet_Error"));
		}
		else if (has_start && !has_pia)
		{
			has_pia = true;
			ani.enabled = false;
			tap_obj.SetActive(false);
			pia_effect.gameObject.SetActive(true);
			pia_effect.transform.position = mosquito.transform.position - new Vector3(0f, 0f, 1f);
			pia_effect.transform.eulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0, 360));
			pia_effect.transform.localScale = mosquito.transform.localScale;
			pia_effect.Do_Effect("slipper_attack", null, Pia_End);
			blood_effect.gameObject.SetActive(true);
			blood_effect.transform.position = mosquito.transform.position;
			blood_effect.transform.eulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0, 360));
			blood_effect.transform.localScale = mosquito.transform.localScale;
			// Do_Enter runs when the blood effect finishes, so the scene load waits for the kill
			// animation.
			blood_effect.Do_Effect("normal_dead", null, Do_Enter);
			Audio_Manager.Ins().play_se("Mosquito_Die");
			mosquito.gameObject.SetActive(false);
			has_mosquito = false;
		}
	}

	private void Pia_End()
	{
		pia_effect.gameObject.SetActive(false);
	}

	private void Do_Enter()
	{
		Start_UI_Root.Is_Login = true;
		Game_Manager.Auto_Enter_ID = 0;
		SceneManager.LoadSceneAsync("start");
	}

	/// <summary>
	/// Wipes the saved data first, then builds fresh game data.
	/// </summary>
	public void Clean_Data()
	{
		Save_Load_Manager.Ins().Clean_All();
		Game_Data.Ins().New_Data();
	}
}
