/*
 * Drives the battle-screen HUD. A singleton is stored in Awake and reached through Ins(), and
 * every frame it polls Game_Manager to refresh the kill and score text, the shield bar, the blood
 * bar and the boss HP bar. It passes portrait reactions on to Potrait_Mgr, plays the screen,
 * vacuum and gas-bomb animations, and pools floating miss and damage texts that go back to their
 * stacks when their tween completes. Result and ad menus from window_menus open through a stack so
 * only the top one is visible, and point_blocker stays active while any menu, pause overlay or
 * reinforce panel is up. End-of-fight flows play a localized animation, then open a menu two
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Game_UI_Root : UI_Root
{
    public Tutorial_Mgr tutorial_mgr = null;

    [SerializeField]
    GameObject boss_hp_bar_obj;

    [SerializeField]
    Image boss_potrait_img;

    [SerializeField]
    Image boss_hp_img;

    [SerializeField]
    Image ad_buff_img;

    [SerializeField]
    private GameObject buff_prefab;
    [SerializeField]
    private RectTransform buff_container;

    [SerializeField]
    GameObject shield_obj;

    [SerializeField]
    Image shield_icon;

    [SerializeField]
    Transform shield_bar_trans;
    
    [SerializeField]
    Image shield_bar;

    [SerializeField]
    Image shield_bar_sp;

    [SerializeField]
    Text shield;

    [SerializeField]
    Image blood_bar;

    [SerializeField]
    Text blood;

    [SerializeField]
    Text kill_count;

    public List<Skill_Btn> btn_list;

    [SerializeField]
    private Camera cam;

    [SerializeField]
    private RectTransform rect_trans;

    [SerializeField]
    private Animator vacuum_ani;
    public GameObject vacuum_effect_obj;

    [SerializeField]
    private Animator gas_bomb_ani;

    [SerializeField]
    private Animator screen_ani;

    [SerializeField]
    GameObject point_blocker;

    /// <summary>
    /// Open menus, with the visible one on top; menus underneath have been closed and are reopened
    /// by Close_Menu when the top is popped.
    /// </summary>
    private Stack<Menu_Manager> active_menus;
    [SerializeField]
    private List<Menu_Manager> window_menus;
    [SerializeField]
    private Reinforce_Mgr reinforce_mgr;
    [SerializeField]
    private GameObject pause_obj;
    [SerializeField]
    private GameObject pause_btn;

    public Potrait_Mgr potrait_mgr;

    [SerializeField]
    Animator fight_end_effect_ani;

    [SerializeField]
    Transform float_damage_container;
    /// <summary>
    /// Inactive floating texts, one stack per look. Each Show_ method pops a text for reuse or
    /// instantiates a prefab when its stack is empty, and pushes the text back once its movement
    /// tween completes.
    /// </summary>
    private Stack<Text> normal_damage_pool;
    private Stack<Text> poison_damage_pool;
    private Stack<Text> miss_pool;
    private Stack<Text> heal_pool;

    [SerializeField]
    private Package_Pop package_pop_mgr;

    /// <summary>
    /// Score as displayed, which climbs toward Game_Manager.kill_reward over several frames rather
    /// than jumping.
    /// </summary>
    private int show_score = 0;

    public static Game_UI_Root Ins()
    {
        return instance;
    }

    static Game_UI_Root instance;

    /// <summary>
    /// Stores the singleton first so Ins() returns this object. Every window menu starts hidden,
    /// and with the stack empty no menu counts as open.
    /// </summary>
    void Awake()
    {
        instance = this;
        Reset_Cavans_Size();
        normal_damage_pool = new Stack<Text>();
        poison_damage_pool = new Stack<Text>();
        miss_pool = new Stack<Text>();
        active_menus = new Stack<Menu_Manager>();
        point_blocker.SetActive(false);
        foreach (Menu_Manager mm in window_menus)
        {
            mm.gameObject.SetActive(false);
        }
        potrait_mgr.Init();
        shield_obj.SetActive(false);
        ad_buff_img.gameObject.SetActive(false);
    }

    void Start()
    {
        if (Game_Manager.Is_Blind)
        {
            Audio_Manager.Ins().play_bgm("BGM_Battle_Night");
        } else {
            Audio_Manager.Ins().play_bgm("BGM_Battle");
        }
        tutorial_mgr.gameObject.SetActive(Game_Manager.Is_Tutorial);
        pause_btn.SetActive(!Game_Manager.Is_Tutorial);
        kill_count.gameObject.SetActive(!Game_Manager.Is_Tutorial);
        show_score = 0;
        vacuum_effect_obj.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // The step is max(1, gap / 90) with integer division. For example, kill_reward 900 and
        // show_score 0 give a step of 10, then 9 (810 / 90), so the count eases in and finishes
        // one point per frame. The step is never larger than the gap, so the display never
        // overshoots.
        if (show_score < Game_Manager.Ins().kill_reward)
        {
            int diff = Mathf.Max(1, (Game_Manager.Ins().kill_reward - show_score) / 90);
            show_score += diff;
        }
        // Rebuilt every frame with one value per line: the kill label, the kill count, the score
        // label and the eased score. Endless mode prepends the wave label and wave number.
        kill_count.text = LocalizationManager.GetTermTranslation("UI_Kill_Count") + System.Environment.NewLine + Game_Manager.Ins().kills_count.ToString() + System.Environment.NewLine + LocalizationManager.GetTermTranslation("UI_Kill_Score") + System.Environment.NewLine + show_score.ToString(); 
        if (Game_Manager.Is_Endless)
        {
            kill_count.text = LocalizationManager.GetTermTranslation("UI_Endless_Wave") + System.Environment.NewLine + Game_Manager.Ins().endless_stage_count.ToString() + System.Environment.NewLine + kill_count.text; 
        }

        // The shield bar is only updated while a shield skill is set.
        if (Game_Manager.Ins().shield_skill != null)
        {
            if (Game_Manager.Ins().is_shield_building)
            {
                // While building, the fill is 1 minus timer / prepare time. A timer of 1.5 with a
                // prepare time of 3 gives 0.5, which is shown as a percent with one decimal.
                float ratio = 1.0f - Game_Manager.Ins().shield_building_timer / Game_Manager.Ins().shield_power.Shield_Prepair_Time;
                shield_bar.fillAmount = ratio;
                shield.text = LocalizationManager.GetTermTranslation("UI_Shield_Building") + ratio.ToString("P1"); 
            } else {
                shield_bar.fillAmount = (float)Game_Manager.Ins().shield / (float)Game_Manager.Ins().shield_power.Shield;
                shield.text = Game_Manager.Ins().shield.ToString() + "/" + Game_Manager.Ins().shield_power.Shield.ToString();
            }
        }

        if (Game_Manager.Is_One_Blood)
        {
            // One-blood mode divides by 1, so the fill equals blood itself: full at 1, empty at 0.
            blood_bar.fillAmount = Game_Manager.Ins().blood / 1.0f;
        } else {
            blood_bar.fillAmount = (float)Game_Manager.Ins().blood / (float)Game_Manager.Ins().blood_limit;
        }
        blood.text = Game_Manager.Ins().blood.ToString();


        // The boss bar is shown only while the total max HP is positive, which also keeps the
        // division from using a zero max.
        if (Game_Manager.Ins().total_boss_max_hp > 0)
        {
            boss_hp_bar_obj.SetActive(true);
            boss_hp_img.fillAmount = Game_Manager.Ins().total_boss_hp / Game_Manager.Ins().total_boss_max_hp;
        } else {
            boss_hp_bar_obj.SetActive(false);
        }
    }

    /// <summary>
    /// Falls back to the "NoUse" icon when the monster's Icon_Key has no entry.
    /// </summary>
    public void Set_Boss_Icon(Rule.Monster_Data md)
    {
        if (Texture_Manager.Ins().Mosquito_Icon.ContainsKey(md.Icon_Key))
        {
            boss_potrait_img.sprite = Texture_Manager.Ins().Mosquito_Icon[md.Icon_Key];
        } else {
            boss_potrait_img.sprite = Texture_Manager.Ins().Mosquito_Icon["NoUse"];
        }
    }

    public void Init_Skill_Btn()
    {
        // The loop starts at 1, so btn_list[0] is not initialized here.
        for(int i = 1;i < Define.EQUIP_COUNT;i++)
        {
            btn_list[i].Init();
        }
    }

    /// <summary>
    /// The first touch takes priority over the mouse position. The screen point is converted into
    /// rect_trans local coordinates through cam.
    /// </summary>
    public Vector2 Get_Click_Pos()
    {
        Vector2 pos = Input.mousePosition;
        if (Input.touchCount > 0)
        {
            pos = Input.touches[0].position;
        }
        Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rect_trans, pos, cam, out localPoint);
        return localPoint;
    }

    public void Do_Red_Screen()
    {
        // Normalized time 0 restarts the state even if it is already playing.
        screen_ani.Play("Red_Screen", 0, 0);
        potrait_mgr.Be_Bite();
    }

    public void Do_Gold_Screen()
    {
        screen_ani.Play("Gold_Screen", 0, 0);
    }

    public Buff_Element Get_Buff_Element()
    {
        // Each call instantiates a new element under buff_container; passing false keeps the
        // prefab's local layout rather than its world position.
        GameObject go = GameObject.Instantiate(buff_prefab);
        go.transform.SetParent(buff_container, false);
        return go.GetComponent<Buff_Element>();
    }

    /// <summary>
    /// Blocks input and plays the animator state whose name comes from the localized "Ani_Victory"
    /// term. After 2 seconds it hides the effect, opens window_menus[1] and cancels every pending
    /// vp_Timer.
    /// </summary>
    public void Show_Victory_Stage()
    {
        point_blocker.SetActive(true);
        fight_end_effect_ani.gameObject.SetActive(true);
        string state_key = LocalizationManager.GetTermTranslation("Ani_Victory");
        fight_end_effect_ani.Play(state_key, 0, 0f);
        Audio_Manager.Ins().play_se("Victory_SE");
        vp_Timer.In(2.0f, () => {
            fight_end_effect_ani.gameObject.SetActive(false);
            Show_Menu(1);
            vp_Timer.CancelAll();
        });
    }

    void Do_Idle()
    {
    }

    /// <summary>
    /// Same flow as victory, but the sound depends on the mode and the fighting character; a
    /// character not listed in the switch plays no sound.
    /// </summary>
    public void Show_Failure_Stage()
    {
        point_blocker.SetActive(true);
        fight_end_effect_ani.gameObject.SetActive(true);
        string state_key = LocalizationManager.GetTermTranslation("Ani_Failure");
        fight_end_effect_ani.Play(state_key, 0, 0f);
        if (Game_Manager.Is_One_Blood)
        {
            Audio_Manager.Ins().play_se("Failure_SE_Baby");
        } else {
            switch(Game_Data.Ins().Fighting_Character)
            {
                case Define.Character.Father:
                    Audio_Manager.Ins().play_se("Failure_SE_Father");
                    break;
                case Define.Character.Mother:
                    Audio_Manager.Ins().play_se("Failure_SE_Mother");
                    break;
                case Define.Character.Older_Sister:
                    Audio_Manager.Ins().play_se("Failure_SE_Sister");
                    break;
                case Define.Character.Cat:
                    Audio_Manager.Ins().play_se("Failure_SE_Cat");
                    break;
            }
        }
        vp_Timer.In(2.0f, () => {
            // Cancels all timers, then opens menu 3 in endless mode or menu 2 otherwise.
            vp_Timer.CancelAll();
            fight_end_effect_ani.gameObject.SetActive(false);
            if (Game_Manager.Is_Endless)
            {
                Show_Menu(3);
            } else {
                Show_Menu(2);
            }
        });
    }


    public void Show_Ad_On_Start()
    {
        Show_Menu(0);
    }

    /// <summary>
    /// Does nothing, including to the blocker, when the menu refuses to show. Otherwise the current
    /// top is closed before the new menu is shown and pushed, so the stack top is always the
    /// visible menu.
    /// </summary>
    private void Show_Menu(int index)
    {
        Menu_Manager mm = window_menus[index];
        if (!mm.Can_Show())
        {
            return;
        }
        point_blocker.SetActive(true);
        if (active_menus.Count > 0)
        {
            active_menus.Peek().Do_Close();
        }
        mm.Do_Show();
        active_menus.Push(mm);
    }

    /// <summary>
    /// Pops and closes the top menu and reopens the one beneath it. When no menu remains, including
    /// when the stack was already empty, the input blocker is released.
    /// </summary>
    public void Close_Menu()
    {
        if (active_menus.Count > 0)
        {
            active_menus.Pop().Do_Close();
        }
        if (active_menus.Count > 0)
        {
            active_menus.Peek().Do_Show();
        } else {
            point_blocker.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces the current top menu with window_menus[2].
    /// </summary>
    public void Show_Endless_Result()
    {
        Close_Menu();
        Show_Menu(2);
    }
    
    public void Endless_Reinforce()
    {
        point_blocker.SetActive(true);
        reinforce_mgr.gameObject.SetActive(true);
        reinforce_mgr.Do_Show();
    }

    /// <summary>
    /// Hides the reinforce panel and resumes the game. In the tutorial, finishing this panel at the
    /// Get_Item step advances the tutorial.
    /// </summary>
    public void Endless_Reinforce_End()
    {
        point_blocker.SetActive(false);
        reinforce_mgr.gameObject.SetActive(false);
        Game_Manager.Ins().Pause_Resume();
        if (Game_Manager.Is_Tutorial)
        {
            if (Tutorial_Mgr.tutorial_step == Define.Tutorial_Step.Get_Item)
            {
                Game_Manager.Ins().Tutorial_Go_Next();
            }
        }
    }

    public void Set_Point_Blocker(bool is_active)
    {
        point_blocker.SetActive(is_active);
    }

    /// <summary>
    /// Ignored once the game has ended or during the tutorial; Resume undoes the blocker, the
    /// overlay and the pause.
    /// </summary>
    public void System_Menu()
    {
        if(!Game_Manager.Ins().is_game_end && !Game_Manager.Is_Tutorial)
        {
            Game_Manager.Ins().Pause();
            point_blocker.SetActive(true);
            pause_obj.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the shield HUD with the skill icon and bar at half alpha while the shield builds;
    /// Shield_Build_End restores full alpha. It first resets the portrait through
    /// Potrait_Mgr.Shield_Break.
    /// </summary>
    public void Reset_Shield(Rule.Skill_Data sd)
    {
        potrait_mgr.Shield_Break();
        shield_obj.SetActive(true);
        shield_icon.sprite = Texture_Manager.Ins().Skill_Icon[sd.UI_Key];
        shield_icon.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        shield_bar_sp.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
    }

    public void Shield_Break()
    {
        shield_obj.SetActive(false);
        potrait_mgr.Shield_Break();
    }

    public void Sleepy_End()
    {
        potrait_mgr.Sleepy_End();
    }

    public void Sleepy_Start()
    {
        potrait_mgr.Sleepy_Start();
    }

    public void Shield_Build_End(Rule.Skill_Data shield_skill)
    {
        shield_icon.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        shield_bar_sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        // Brief scale shake: 0.1 s, strength 1, vibrato 1, randomness 90.
        shield_bar_trans.DOShakeScale(0.1f, 1.0f, 1, 90);
        potrait_mgr.Shield_Start(shield_skill);
        Audio_Manager.Ins().play_se("Shield_Equip");
    }

    /// <summary>
    /// Activating plays "Stop" and shows the effect; deactivating plays "Hide" and hides it.
    /// </summary>
    public void Set_Vacuum(bool is_active)
    {
        if (is_active)
        {
            vacuum_ani.Play("Stop", 0, 0);
            vacuum_effect_obj.SetActive(true);
        } else {
            vacuum_ani.Play("Hide", 0, 0);
            vacuum_effect_obj.SetActive(false);
        }
    }

    public void Vacuum_Swallow()
    {
        vacuum_ani.Play("Swallow", 0, 0);
    }

    public void Active_Gas_Bomb()
    {
        gas_bomb_ani.Play("Gas_Bomb", 0, 0);
    }

    public void Set_Ad_Buff(Sprite sp)
    {
        ad_buff_img.gameObject.SetActive(true);
        ad_buff_img.sprite = sp;
    }


    public void Resume()
    {
        point_blocker.SetActive(false);
        pause_obj.SetActive(false);
        Game_Manager.Ins().Pause_Resume();
    }

    public void Exit()
    {
        pause_obj.SetActive(false);
        Show_Failure_Stage();
    }

    /// <summary>
    /// Only the gas-bomb animator is frozen; Resume_Pause sets its speed back to 1.
    /// </summary>
    public void Do_Pause()
    {
        gas_bomb_ani.speed = 0;
    }

    public void Resume_Pause()
    {
        gas_bomb_ani.speed = 1.0f;
    }

    public void Show_Miss_Text(Vector2 pos, float scale)
    {
        Text txt;
        if (miss_pool.Count > 0)
        {
            txt = miss_pool.Pop();
            txt.gameObject.SetActive(true);
        } else {
            GameObject go = Prefab_Manager.Ins().get_inited_obj("Prefabs/Float_Miss");
            txt = go.GetComponent<Text>();
            go.transform.SetParent(float_damage_container);
        }
        // Reassigning the color on reuse replaces the zero alpha left by the previous fade.
        txt.color = Define.FLOAT_DAMAGE[2];
        txt.transform.position = pos;
        // Size factor (scale + 25) / 75: a scale of 50 gives 1.0 and a scale of 0 gives about
        // 0.33. The text starts at half that size and punches by 1.5 times it over 0.5 s while
        // fading out.
        float ratio = (scale + 25) / 75.0f;
        Vector3 default_vec = new Vector3(ratio, ratio, 1.0f);
        txt.transform.localScale = default_vec / 2;
        txt.text = "Miss";
        default_vec *= 1.5f;
        txt.transform.DOPunchScale(default_vec, 0.5f, 1, 1.0f).SetEase(Ease.Linear).OnComplete(() => {
            txt.gameObject.SetActive(false);
            miss_pool.Push(txt);
        });
        txt.DOFade(0, 0.5f);
    }

    public void Show_Normal_Damage_Text(Vector2 pos, int value, float scale)
    {
        Text txt;
        if (normal_damage_pool.Count > 0)
        {
            txt = normal_damage_pool.Pop();
            txt.gameObject.SetActive(true);
        } else {
            GameObject go = Prefab_Manager.Ins().get_inited_obj("Prefabs/Float_Damage_Normal");
            txt = go.GetComponent<Text>();
            go.transform.SetParent(float_damage_container);
        }
        txt.color = Define.FLOAT_DAMAGE[0];
        txt.transform.position = pos;
        // Same size factor as the miss text. The number rises by ratio * 200, so 200 units at a
        // scale of 50, over 0.5 s while it fades.
        float ratio = (scale + 25) / 75.0f;
        txt.transform.localScale = new Vector3(ratio, ratio, 1.0f);
        txt.text = value.ToString();

        txt.transform.DOMoveY(pos.y + ratio* 200, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
            txt.gameObject.SetActive(false);
            normal_damage_pool.Push(txt);
        });
        txt.DOFade(0, 0.5f);
    }

    public void Show_Posion_Damage_Text(Vector2 pos, int value, float scale)
    {
        Text txt;
        if (poison_damage_pool.Count > 0)
        {
            txt = poison_damage_pool.Pop();
            txt.gameObject.SetActive(true);
        } else {
            GameObject go = Prefab_Manager.Ins().get_inited_obj("Prefabs/Float_Damage_Poison");
            txt = go.GetComponent<Text>();
            go.transform.SetParent(float_damage_container);
        }
        txt.color = Define.FLOAT_DAMAGE[1];
        txt.transform.position = pos;
        float ratio = (scale + 25) / 75.0f;
        txt.transform.localScale = new Vector3(ratio, ratio, 1.0f);
        txt.text = value.ToString();

        // Jumps sideways by ratio * 200 in the direction given by Utils.Get_Random_Sign and up by
        // ratio * 100, in one arc of height ratio * 50 lasting 0.5 s.
        Vector3 target_pos = pos;
        target_pos.x += Utils.Get_Random_Sign() * ratio * 200;
        target_pos.y += ratio * 100;

        txt.transform.DOJump(target_pos, ratio * 50, 1, 0.5f).OnComplete(() => {
            txt.gameObject.SetActive(false);
            poison_damage_pool.Push(txt);
        });
        txt.DOFade(0, 0.5f);
    }

    public void Show_Item_Info(string skill_key)
    {
        package_pop_mgr.Do_Show(skill_key, 4, 0, null);
    }

    public void Close_Item_Info()
    {
        package_pop_mgr.Do_Hide();
    }

    /// <summary>
    /// Loads the "start" scene asynchronously, leaving this scene in place until the load
    /// completes.
    /// </summary>
    public void Return_To_Start()
    {
        SceneManager.LoadSceneAsync("start");
    }
}
