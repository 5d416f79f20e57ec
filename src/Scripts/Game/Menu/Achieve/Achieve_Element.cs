/*
 * Drives one row of the achievements list. Init stores the achievement kind and its key, and
 * Refresh picks the matching Refresh_ method. That method reads claim levels and progress from
 * Game_Data, thresholds from Define.ACHIEVE_COUNT and gold amounts from Define.ACHIEVE_REWARD,
 * then fills the row's texts, images, progress bar and buttons. Get_Reward pays the gold for the
 * current level and advances the stored claim level, then refreshes the row, recounts the tip
 * counters, re-sorts the list and saves. Has_Reward is recomputed on every Refresh and is the
 * row's only public state.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class Achieve_Element : MonoBehaviour
{
    [SerializeField] private Image rank_img;
    [SerializeField] private Image icon_img;
    [SerializeField] private Text stage_txt;

    [SerializeField] private Text name_txt;
    [SerializeField] private Text des_txt;

    [SerializeField] private Text process_txt;
    [SerializeField] private Image process_img;

    [SerializeField] private GameObject reward_obj;
    [SerializeField] private GameObject no_reward_obj;

    [SerializeField] private GameObject true_btn;
    [SerializeField] private GameObject fake_btn;

    [SerializeField] private Text gold_txt;

    /// <summary>
    /// Chosen in Init and used by both Refresh and Get_Reward to pick the same branch, so claiming
    /// pays from the same table entry that Refresh displayed.
    /// </summary>
    private Define.Achieve_Type type;
    /// <summary>
    /// Key into the Game_Data and Sys_Data dictionaries for this row; for Stage rows it is also
    /// shown as the stage number text.
    /// </summary>
    private string index;

    /// <summary>
    /// True only after a Refresh found the current level reached but not yet claimed. It is reset
    /// to false at the start of every Refresh, so Special rows and finished rows report false.
    /// </summary>
    [HideInInspector] public bool Has_Reward;

    /// <summary>
    /// Must be called before Refresh or Get_Reward, since both read type and index; it draws the
    /// row immediately.
    /// </summary>
    public void Init(Define.Achieve_Type t, string id)
    {
        type = t;
        index = id;
        Refresh();
    }

    public void Refresh()
    {
        Has_Reward = false;
        switch (type)
        {
            case Define.Achieve_Type.Stage:
                Refresh_Stage();
                break;
            case Define.Achieve_Type.Kill_Type:
                Refresh_Kill();
                break;
            case Define.Achieve_Type.Produce:
                Refresh_Produce();
                break;

            case Define.Achieve_Type.Upgrade_Skill:
                Refresh_Upgrade();
                break;
            case Define.Achieve_Type.Special:
                break;
        }
    }

    private void Refresh_Stage()
    {
        // Both stored values get the same +1 offset, so _get < _target holds exactly when fewer
        // levels are claimed than reached. The offset _get also indexes ACHIEVE_REWARD, so entry 0
        // of the reward table is never shown here; Get_Reward increments before paying to match.
        int _get = Game_Data.Ins().Achieve_Stage_Get[index] + 1;
        int _target = Game_Data.Ins().Achieve_Stage[index] + 1;
        // _max_count is the last reward index. With five rewards it is 4, and a stored claim count
        // of 4 gives _get 5, which marks the achievement finished.
        int _max_count = Define.ACHIEVE_REWARD.Length - 1;

        // The label runs two above the stored claim count, so claimed 0 shows Lv.2. Once finished
        // it shows _get itself, e.g. Lv.5 for _get 5.
        string _lv_des = " Lv." + (_get + 1).ToString();
        if(_get > _max_count)
        {
            _lv_des = " Lv." + (_get).ToString();
        }

        if (_get > _max_count)
        {
            //! Finish
            no_reward_obj.SetActive(true);
            reward_obj.SetActive(false);
            process_img.fillAmount = 1.0f;
        }
        else
        {
            no_reward_obj.SetActive(false);
            reward_obj.SetActive(true);
            gold_txt.text = Define.ACHIEVE_REWARD[_get].ToString();

            // Stage rows have no partial fill: the bar is either full with the claim button, or
            // empty with the inactive button.
            if (_get < _target)
            {
                process_img.fillAmount = 1.0f;
                true_btn.SetActive(true);
                fake_btn.SetActive(false);
                Has_Reward = true;
            }
            else
            {
                process_img.fillAmount = 0.0f;
                true_btn.SetActive(false);
                fake_btn.SetActive(true);
            }
        }

        {
            // Stage rows show no count text and no icon; the rank cup depends on how many levels
            // are claimed.
            process_txt.text = "";
            icon_img.gameObject.SetActive(false);

            // Cup tiers by _get: 4 or more uses cup 2, 2 to 3 uses cup 1, and 0 to 1 uses cup 0.
            if (_get >= 4)
            {
                rank_img.sprite = Texture_Manager.Ins().Achieve_Cups[2];
            }
            else if (_get >= 2)
            {
                rank_img.sprite = Texture_Manager.Ins().Achieve_Cups[1];
            }
            else
            {
                rank_img.sprite = Texture_Manager.Ins().Achieve_Cups[0];
            }

            // _get is 0 only when the stored claim count is -1, and that case uses the plain
            // description. Otherwise the level inserted into the text is capped at 4, so a
            // finished row with _get 5 still reads as level 4.
            if (_get > 0)
            {
                if (_get > 4)
                {
                    des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Stage_Des", "4", index);
                }
                else
                {
                    des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Stage_Des", _get.ToString(), index);
                }
            }
            else
            {
                des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Stage_Normal_Des", index);
            }

            name_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Stage_Title", index) + _lv_des;

            stage_txt.gameObject.SetActive(true);
            stage_txt.text = index;
        }
    }

    /// <summary>
    /// Unlike stage rows, _get here is the raw claimed level. It directly selects the ACHIEVE_COUNT
    /// column and the ACHIEVE_REWARD entry, matching Get_Reward, which pays before incrementing.
    /// </summary>
    private void Refresh_Kill()
    {
        Rule.Monster_Data _monster_cfg = Sys_Data.Ins().Monster[index];
        int _get = Game_Data.Ins().Achieve_Kill_Get[_monster_cfg.Index];
        int _target = Game_Data.Ins().Achieve_Kill_Type[_monster_cfg.Index];

        
        int _target_count = 0;
        // _max_count is the last column of ACHIEVE_COUNT; the achievement is finished once every
        // column has been claimed, i.e. when _get exceeds it.
        int _max_count = Define.ACHIEVE_COUNT.GetLength(1) - 1;

        // Caps the shown kill count at the final threshold of the monster's row, so a finished row
        // reads e.g. 500/500 rather than a larger count.
        if (_target > Define.ACHIEVE_COUNT[_monster_cfg.Achieve_Type, _max_count])
        {
            _target = Define.ACHIEVE_COUNT[_monster_cfg.Achieve_Type, _max_count];
        }

        string _lv_des = " Lv." + (_get + 1).ToString();
        if (_get > _max_count)
        {
            _lv_des = " Lv." + (_get).ToString();
        }

        if (_get > _max_count)
        {
            //! Finish
            no_reward_obj.SetActive(true);
            reward_obj.SetActive(false);
            _target_count = Define.ACHIEVE_COUNT[_monster_cfg.Achieve_Type, _max_count];
            process_img.fillAmount = 1.0f;
            process_txt.text = _target.ToString() + "/" + _target.ToString();
        }
        else
        {
            _target_count = Define.ACHIEVE_COUNT[_monster_cfg.Achieve_Type, _get];
            no_reward_obj.SetActive(false);
            reward_obj.SetActive(true);
            gold_txt.text = Define.ACHIEVE_REWARD[_get].ToString();

            if (_target >= _target_count)
            {
                process_img.fillAmount = 1.0f;
                true_btn.SetActive(true);
                fake_btn.SetActive(false);
                Has_Reward = true;
            }
            else
            {
                // Partial fill is kills over threshold: 20 kills against a threshold of 50 gives
                // 0.4 and the text 20/50.
                process_img.fillAmount = _target * 1.0f / _target_count;
                true_btn.SetActive(false);
                fake_btn.SetActive(true);
            }
            process_txt.text = _target.ToString() + "/" + _target_count.ToString();
        }

        {
            icon_img.gameObject.SetActive(false);
            stage_txt.gameObject.SetActive(false);

            // Until at least one kill is recorded, the monster stays behind placeholder text and
            // the reward block is hidden, though the bar and buttons keep the state set above.
            if (Game_Data.Ins().Achieve_Kill_Type[_monster_cfg.Index] > 0)
            {
                rank_img.sprite = Texture_Manager.Ins().Mosquito_Icon[_monster_cfg.Icon_Key];
                name_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Kill_Type_Title",
                    I2.Loc.LocalizationManager.GetTermTranslation(_monster_cfg.Name_Key)) + _lv_des;

                des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Kill_Type_Des",
                    _target_count.ToString(),
                    I2.Loc.LocalizationManager.GetTermTranslation(_monster_cfg.Name_Key));

            }
            else
            {
                rank_img.sprite = Texture_Manager.Ins().Mosquito_Icon["UnKnow"];
                name_txt.text = "???";
                des_txt.text = "?????";
                process_txt.text = "";
                reward_obj.SetActive(false);
            }

            
        }
    }

    /// <summary>
    /// Same scheme as Refresh_Kill, using the skill's produce count and its own ACHIEVE_COUNT row;
    /// the reveal check is Skill_Lock instead of a nonzero count.
    /// </summary>
    private void Refresh_Produce()
    {
        Rule.Skill_Data _skill_cfg = Sys_Data.Ins().Skill[index];
        int _get = Game_Data.Ins().Achieve_Produce_Get[_skill_cfg.Index];
        int _target = Game_Data.Ins().Achieve_Produce_Skill[_skill_cfg.Index];

        int _target_count = 0;
        int _max_count = Define.ACHIEVE_COUNT.GetLength(1) - 1;
        if (_target > Define.ACHIEVE_COUNT[_skill_cfg.Achieve_Type, _max_count])
        {
            _target = Define.ACHIEVE_COUNT[_skill_cfg.Achieve_Type, _max_count];
        }

        string _lv_des = " Lv." + (_get + 1).ToString();
        if (_get > _max_count)
        {
            _lv_des = " Lv." + (_get).ToString();
        }

        if (_get > _max_count)
        {
            //! Finish
            no_reward_obj.SetActive(true);
            reward_obj.SetActive(false);
            _target_count = Define.ACHIEVE_COUNT[_skill_cfg.Achieve_Type, _max_count];
            process_img.fillAmount = 1.0f;
            process_txt.text = _target.ToString() + "/" + _target.ToString();
        }
        else
        {
            _target_count = Define.ACHIEVE_COUNT[_skill_cfg.Achieve_Type, _get];
            no_reward_obj.SetActive(false);
            reward_obj.SetActive(true);
            gold_txt.text = Define.ACHIEVE_REWARD[_get].ToString();

            if (_target >= _target_count)
            {
                process_img.fillAmount = 1.0f;
                true_btn.SetActive(true);
                fake_btn.SetActive(false);
                Has_Reward = true;
            }
            else
            {
                process_img.fillAmount = _target * 1.0f / _target_count;
                true_btn.SetActive(false);
                fake_btn.SetActive(true);
            }
            process_txt.text = _target.ToString() + "/" + _target_count.ToString();
        }

        {
            icon_img.gameObject.SetActive(true);
            stage_txt.gameObject.SetActive(false);

            // When Skill_Lock is true the skill's icon and localized name are shown. Otherwise
            // placeholders replace the name, description and count text, and the reward block is
            // hidden.
            if (Game_Data.Ins().Skill_Lock[_skill_cfg.Index])
            {
                rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
                icon_img.sprite = Texture_Manager.Ins().Skill_Icon[_skill_cfg.UI_Key];
                name_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Produce_Title",
                    I2.Loc.LocalizationManager.GetTermTranslation(_skill_cfg.Name_Key)) + _lv_des;

                des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Produce_Des",
                    _target_count.ToString(),
                    I2.Loc.LocalizationManager.GetTermTranslation(_skill_cfg.Name_Key));
            }
            else
            {
                rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
                icon_img.sprite = Texture_Manager.Ins().Skill_Icon["UnKnow"];
                name_txt.text = "???";
                des_txt.text = "?????";
                process_txt.text = "";
                reward_obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Progress is computed only when Skill_Lock is true for index; otherwise the row shows
    /// placeholders with an empty bar and no level data is read.
    /// </summary>
    private void Refresh_Upgrade()
    {
        icon_img.gameObject.SetActive(true);
        stage_txt.gameObject.SetActive(false);

        if (Game_Data.Ins().Skill_Lock[index])
        {
            Rule.Skill_Data _skill_cfg = Sys_Data.Ins().Skill[index];
            int _get = Game_Data.Ins().Achieve_Skill_Upgrade_Get[_skill_cfg.Index];
            // Level and thresholds are both shifted by one (row 5 of ACHIEVE_COUNT plus 1), so
            // readiness matches Skill_Lv >= threshold, which is what Achieve_Tip_Mgr tests. The
            // text shows one more: level 2 against threshold 3 reads 3/4 with fill 0.75.
            int _target = Game_Data.Ins().Skill_Lv[_skill_cfg.Index] + 1;

            int _target_count = 0;
            int _max_count = Define.ACHIEVE_COUNT.GetLength(1) - 1;
            // Caps the shown level at the last threshold plus one, mirroring the cap in the kill
            // and produce rows.
            if (_target > Define.ACHIEVE_COUNT[5, _max_count] + 1)
            {
                _target = Define.ACHIEVE_COUNT[5, _max_count] + 1;
            }

            string _lv_des = " Lv." + (_get + 1).ToString();
            if (_get > _max_count)
            {
                _lv_des = " Lv." + (_get).ToString();
            }

            if (_get > _max_count)
            {
                //! Finish
                no_reward_obj.SetActive(true);
                reward_obj.SetActive(false);
                _target_count = Define.ACHIEVE_COUNT[5, _max_count] + 1;
                process_img.fillAmount = 1.0f;
                process_txt.text = _target.ToString() + "/" + _target.ToString();
            }
            else
            {
                _target_count = Define.ACHIEVE_COUNT[5, _get] + 1;
                no_reward_obj.SetActive(false);
                reward_obj.SetActive(true);
                gold_txt.text = Define.ACHIEVE_REWARD[_get].ToString();

                if (_target >= _target_count)
                {
                    process_img.fillAmount = 1.0f;
                    true_btn.SetActive(true);
                    fake_btn.SetActive(false);
                    Has_Reward = true;
                }
                else
                {
                    process_img.fillAmount = _target * 1.0f / _target_count;
                    true_btn.SetActive(false);
                    fake_btn.SetActive(true);
                }
                process_txt.text = _target.ToString() + "/" + _target_count.ToString();
            }

            {
                rank_img.sprite = Texture_Manager.Ins().Skill_Rank[6];
                icon_img.sprite = Texture_Manager.Ins().Skill_Icon[_skill_cfg.UI_Key];
                name_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Upgrade_Title",
                    I2.Loc.LocalizationManager.GetTermTranslation(_skill_cfg.Name_Key)) + _lv_des;

                // Once the shifted threshold reaches 10, the description shows Max instead of the
                // number.
                if(_target_count >= 10)
                {
                    des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Upgrade_Des",
                        "Max",
                        I2.Loc.LocalizationManager.GetTermTranslation(_skill_cfg.Name_Key));
                }
                else
                {
                    des_txt.text = Insert_Value_Utils.Do_Insert_Value_By_Key("UI_Achieve_Upgrade_Des",
                        _target_count.ToString(),
                        I2.Loc.LocalizationManager.GetTermTranslation(_skill_cfg.Name_Key));
                }

                
            }
        }
        else
        {
            rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
            icon_img.sprite = Texture_Manager.Ins().Skill_Icon["UnKnow"];
            name_txt.text = "???";
            des_txt.text = "?????";
            process_txt.text = "";
            process_img.fillAmount = 0.0f;
            reward_obj.SetActive(false);
        }
    }

    /// <summary>
    /// Does not check Has_Reward or progress itself; each call pays ACHIEVE_REWARD for the level
    /// the row shows and advances one claim level. Stage increments before reading because its
    /// displayed reward index is the claim count plus one; the other kinds read first, then
    /// increment. Special does nothing in the switch, leaving _reward_lv at 0.
    /// </summary>
    public void Get_Reward()
    {
        int _reward_lv = 0;

        switch (type)
        {
            case Define.Achieve_Type.Stage:
                Game_Data.Ins().Achieve_Stage_Get[index]++;
                _reward_lv = Game_Data.Ins().Achieve_Stage_Get[index];
                Game_Data.Ins().Gold += Define.ACHIEVE_REWARD[_reward_lv];
                Audio_Manager.Ins().play_se("Get_Gold");
                // Each paying branch sends one analytics event tagged with the achievement kind
                // and the level paid.
                Dictionary<string, object> _param = new Dictionary<string, object>();
                _param.Add("分布", "关卡成就 Lv" + _reward_lv);
                TalkingDataGA.OnEvent("成就奖励", _param);
                break;
            case Define.Achieve_Type.Kill_Type:
                Rule.Monster_Data _monster_cfg = Sys_Data.Ins().Monster[index];
                _reward_lv = Game_Data.Ins().Achieve_Kill_Get[_monster_cfg.Index];
                Game_Data.Ins().Gold += Define.ACHIEVE_REWARD[_reward_lv];
                Game_Data.Ins().Achieve_Kill_Get[_monster_cfg.Index]++;
                Audio_Manager.Ins().play_se("Get_Gold");
                Dictionary<string, object> _param2 = new Dictionary<string, object>();
                _param2.Add("分布", "灭蚊成就 Lv" + _reward_lv);
                TalkingDataGA.OnEvent("成就奖励", _param2);
                break;
            case Define.Achieve_Type.Produce:
                Rule.Skill_Data _skill_cfg = Sys_Data.Ins().Skill[index];
                _reward_lv = Game_Data.Ins().Achieve_Produce_Get[_skill_cfg.Index];
                Game_Data.Ins().Gold += Define.ACHIEVE_REWARD[_reward_lv];
                Game_Data.Ins().Achieve_Produce_Get[_skill_cfg.Index]++;
                Audio_Manager.Ins().play_se("Get_Gold");
                Dictionary<string, object> _param3 = new Dictionary<string, object>();
                _param3.Add("分布", "生产成就 Lv" + _reward_lv);
                TalkingDataGA.OnEvent("成就奖励", _param3);
                break;
            case Define.Achieve_Type.Upgrade_Skill:
                Rule.Skill_Data _skill_cfg2 = Sys_Data.Ins().Skill[index];
                _reward_lv = Game_Data.Ins().Achieve_Skill_Upgrade_Get[_skill_cfg2.Index];
                Game_Data.Ins().Gold += Define.ACHIEVE_REWARD[_reward_lv];
                Game_Data.Ins().Achieve_Skill_Upgrade_Get[_skill_cfg2.Index]++;
                Audio_Manager.Ins().play_se("Get_Gold");
                Dictionary<string, object> _param4 = new Dictionary<string, object>();
                _param4.Add("分布", "升级成就 Lv" + _reward_lv);
                TalkingDataGA.OnEvent("成就奖励", _param4);
                break;
            case Define.Achieve_Type.Special:
                break;
        }

        // Uses the same _reward_lv as the switch, so in each paying branch the reported amount
        // equals the gold added.
        TDGAVirtualCurrency.OnReward(Define.ACHIEVE_REWARD[_reward_lv], "成就奖励");
        // Refresh runs first, so this row's Has_Reward and display reflect the new level before
        // tip counts are recomputed and the list is re-sorted. Saving comes last so the stored
        // state includes both the increment and the gold.
        Refresh();
        Achieve_Tip_Mgr.Ins().ReCheck_All();
        Achievement_Mgr.Ins().Re_Sort();
        Save_Load_Manager.Ins().Save_Game();
    }
}
