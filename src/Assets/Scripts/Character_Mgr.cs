/*
 * Runs the character-select menu: Character_Select_Mgr builds one Character_Element per character
 * on first show, and each element reads the manager's select_character to mark itself. Clicking an
 * element writes select_character back to the manager and calls its Refresh, which redraws every
 * element and then the name, ability, talent, life icons and apply label. In
 * Game_Data.Character_Lock, true means usable: lock_obj shows only when it is false, and
 * Unlock_Callback sets it to true. Apply_Click either commits the choice to
 * Game_Data.Fighting_Character or opens the gold-cost popup to unlock it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Character_Element : MonoBehaviour
{
	[SerializeField]
	private GameObject lock_obj;
	[SerializeField]
	private Image character_potrait_img;
	[SerializeField]
	private GameObject select_mark;

	Define.Character character;

	/// <summary>
	/// The portrait sprite is looked up by the enum's integer value, so Character_Portrait must
	/// have an entry at each character's index.
	/// </summary>
	public void Init(Define.Character cha)
	{
		character = cha;
		character_potrait_img.sprite = Texture_Manager.Ins().Character_Potrait[(int)character];
	}

	public void Refresh()
	{
		// Only the element whose character equals the manager's current selection shows the mark,
		// so one element is marked at a time.
		if (Character_Select_Mgr.Ins().select_character == character)
		{
			select_mark.SetActive(true);
		}
		else
		{
			select_mark.SetActive(false);
		}
		lock_obj.SetActive(!Game_Data.Ins().Character_Lock[character]);
	}

	public void Select_Click()
	{
		// Refresh on the manager redraws every element, which moves the mark from the old choice
		// to this one.
		Character_Select_Mgr.Ins().select_character = character;
		Character_Select_Mgr.Ins().Refresh();
	}
}

public class Character_Select_Mgr : Menu_Manager
{
	/// <summary>
	/// Set in Awake and returned by Ins(), so Character_Element calls only work once this menu's
	/// Awake has run.
	/// </summary>
	private static Character_Select_Mgr instance;

	[SerializeField]
	private Text name_txt;
	[SerializeField]
	private GameObject element_prefab;
	[SerializeField]
	private RectTransform view_rect;
	[SerializeField]
	private RectTransform content_trans;
	[SerializeField]
	private GridLayoutGroup grid;

	List<Character_Element> element_list;

	[SerializeField]
	private List<GameObject> life_list;

	[SerializeField]
	private Text apply_txt;

	[SerializeField]
	private Text ability_txt;

	[SerializeField]
	private Text talent_txt;

	[SerializeField]
	private Transform talent_trans;

	/// <summary>
	/// Local position of the talent block as captured in Init; Refresh offsets from this saved
	/// value so that repeated refreshes do not keep shifting it down.
	/// </summary>
	Vector2 talent_pos;

	[HideInInspector]
	public Define.Character select_character;

	private bool has_init;

	public static Character_Select_Mgr Ins()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public override void Do_Show()
	{
		base.Do_Show();

		if (!has_init)
		{
			Init();
		}
		// The selection is reset to the saved fighting character on every show, so a choice that
		// was browsed but not applied is dropped.
		select_character = Game_Data.Ins().Fighting_Character;

		Refresh();
	}

	public void Refresh()
	{
		for (int i = 0; i < element_list.Count; i++)
		{
			element_list[i].Refresh();
		}

		int life = 0;

		// Endless mode shows each talent at a fixed level 10, and other modes use the saved level.
		// For example, Father's value is BASIC_STRENGTH_DAMAGE + 10 * STRENGTH_DAMAGE_PER_LV.
		if (Game_Manager.Is_Endless)
		{
			switch (select_character)
			{
				case Define.Character.Father:
					life = Define.PLAYER_BASIC_HP_FATHER;
					talent_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + 10 + System.Environment.NewLine + Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), (Define.BASIC_STRENGTH_DAMAGE + 10 * Define.STRENGTH_DAMAGE_PER_LV).ToString());
					break;
				case Define.Character.Mother:
					life = Define.PLAYER_BASIC_HP_MOTHER;

					// Father's talent is always shown, but the other characters show placeholder
					// text until Character_Lock is true for them.
					if (Game_Data.Ins().Character_Lock[select_character])
					{
						talent_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + 10 + System.Environment.NewLine + Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), Utils.Convert_float_To_Percent(10 * Define.CHARM_EFFECT_PER_LV));
					}
					else
					{
						talent_txt.text = "???" + System.Environment.NewLine + "?????";
					}
					break;
				case Define.Character.Older_Sister:
					life = Define.PLAYER_BASIC_HP_SISTER;
					if (Game_Data.Ins().Character_Lock[select_character])
					{
						talent_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + 10 + System.Environment.NewLine + Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), Utils.Convert_float_To_Percent(10 * Define.AGILE_EFFECT_PER_LV));
					}
					else
					{
						talent_txt.text = "???" + System.Environment.NewLine + "?????";
					}
					break;
				case Define.Character.Cat:
					life = Define.PLAYER_BASIC_HP_CAT;
					if (Game_Data.Ins().Character_Lock[select_character])
					{
						talent_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + 10 + System.Environment.NewLine + Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), 10.ToString());
					}
					else
					{
						talent_txt.text = "???" + System.Environment.NewLine + "?????";
					}
					break;
			}
		}
		else
		{
			switch (select_character)
			{
				case Define.Character.Father:
					life = Define.PLAYER_BASIC_HP_FATHER;
					talent_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + Game_Data.Ins().Strength_Lv + System.Environment.NewLine + Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), (Define.BASIC_STRENGTH_DAMAGE + Game_Data.Ins().Strength_Lv * Define.STRENGTH_DAMAGE_PER_LV).ToString());
					break;
				case Define.Character.Mother:
					life = Define.PLAYER_BASIC_HP_MOTHER;

					if (Game_Data.Ins().Character_Lock[select_character])
					{
						talent_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + Game_Data.Ins().Charm_Lv + System.Environment.NewLine + Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), Utils.Convert_float_To_Percent(Game_Data.Ins().Charm_Lv * Define.CHARM_EFFECT_PER_LV));
					}
					else
					{
						talent_txt.text = "???" + System.Environment.NewLine + "?????";
					}
					break;
				case Define.Character.Older_Sister:
					life = Define.PLAYER_BASIC_HP_SISTER;
					if (Game_Data.Ins().Character_Lock[select_character])
					{
						talent_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + Game_Data.Ins().Agile_Lv + System.Environment.NewLine + Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), Utils.Convert_float_To_Percent(Game_Data.Ins().Agile_Lv * Define.AGILE_EFFECT_PER_LV));
					}
					else
					{
						talent_txt.text = "???" + System.Environment.NewLine + "?????";
					}
					break;
				case Define.Character.Cat:
					life = Define.PLAYER_BASIC_HP_CAT;
					if (Game_Data.Ins().Character_Lock[select_character])
					{
						talent_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent_" + select_character.ToString()) + " Lv." + Game_Data.Ins().Will_Lv + System.Environment.NewLine + Insert_Value_Utils.Do_Insert_Value_By_Key("Talent_Des_" + select_character.ToString(), Game_Data.Ins().Will_Lv.ToString());
					}
					else
					{
						talent_txt.text = "???" + System.Environment.NewLine + "?????";
					}
					break;
			}
		}

		// Life icons are filled from the front: with life 3, indexes 0 to 2 are active and the
		// rest are hidden. Any character without a matching case keeps life 0.
		for (int i = 0; i < life_list.Count; i++)
		{
			life_list[i].SetActive(i < life);
		}

		name_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Character_" + select_character.ToString());
		// ability_txt must get its new text before its preferredHeight is read, so that the talent
		// block sits just below the current ability text.
		ability_txt.text = I2.Loc.LocalizationManager.GetTermTranslation("Ability_" + select_character.ToString());

		Vector2 pos = talent_pos;
		pos.y -= ability_txt.preferredHeight;
		talent_trans.localPosition = pos;

		if (Game_Data.Ins().Character_Lock[select_character])
		{
			apply_txt.text = "确认";
		}
		else
		{
			apply_txt.text = "解锁";
		}
	}

	public void Init()
	{
		// Set first so that Do_Show never builds the element list twice.
		has_init = true;
		element_list = new List<Character_Element>();

		Define.Character[] cha_list = new Define.Character[]
		{
			Define.Character.Father,
			Define.Character.Mother,
			Define.Character.Older_Sister,
			Define.Character.Cat,
		};

		for (int i = 0; i < cha_list.Length; i++)
		{
			Character_Element cha_ele = GameObject.Instantiate<GameObject>(element_prefab).GetComponent<Character_Element>();
			cha_ele.transform.SetParent(content_trans, false);
			element_list.Add(cha_ele);
			cha_ele.Init(cha_list[i]);
		}

		Vector2 size = content_trans.rect.size;

		// The content is made wide enough for all cells plus 40 of padding, but never narrower
		// than the viewport. For example, with 4 cells of width 200 and spacing 20 it is 4*220 -
		// 20 + 40 = 900.
		size.x = Mathf.Max(view_rect.rect.width, cha_list.Length * (grid.cellSize.x + grid.spacing.x) - grid.spacing.x + 40);

		content_trans.sizeDelta = size;

		talent_pos = talent_trans.localPosition;
	}

	public void Apply_Click()
	{
		if (Game_Data.Ins().Character_Lock[select_character])
		{
			// The choice is saved before any menu closes, so the loaded scene or the previous menu
			// sees the new character.
			Game_Data.Ins().Fighting_Character = select_character;
			if (Game_Manager.Is_Endless)
			{
				Start_UI_Root.Ins().Close_All_Menu();
				// In endless mode, confirming a character closes all menus and starts loading the
				// "game" scene. Otherwise only this menu closes.
				SceneManager.LoadSceneAsync("game");
			}
			else
			{
				Start_UI_Root.Ins().Close_Menu();
			}
		}
		else
		{
			Gold_Cost_Pop_Mgr pop_mgr = Start_UI_Root.Ins().gold_cost_pop_mgr;
			string title = I2.Loc.LocalizationManager.GetTermTranslation("UI_Unlock_Character");
			string des = I2.Loc.LocalizationManager.GetTermTranslation("Ability_" + select_character.ToString());
			// The unlock price is 50000 unless a case below raises it, which covers Mother and any
			// character without its own case. Older_Sister costs 100000 and Cat costs 150000.
			int gold = 50000;
			switch (select_character)
			{
				case Define.Character.Mother:
					break;
				case Define.Character.Older_Sister:
					gold = 100000;
					break;
				case Define.Character.Cat:
					gold = 150000;
					break;
			}
			pop_mgr.Show(2, title, des, gold, true, Unlock_Callback);

		}
	}

	private void Unlock_Callback()
	{
		// Marks the character as usable and redraws, so the apply label and talent text switch to
		// their unlocked forms.
		Game_Data.Ins().Character_Lock[select_character] = true;
		Refresh();
	}

	public void Close()
	{
		Start_UI_Root.Ins().Close_Menu();
	}
}
