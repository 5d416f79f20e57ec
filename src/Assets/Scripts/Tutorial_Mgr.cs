/*
 * Drives a scripted tutorial as a linear state machine over the static tutorial_step, whose enum
 * order is the order of the steps. Do_Step hides every tutorial panel and the blocker, then sets
 * up the current step. Setup can mean showing a panel from tutorial_list, pausing or resuming
 * Game_Manager, seeding skill slots, or scheduling a delayed Go_Next with vp_Timer. Update_Step
 * reads game counters for the steps that wait on play and calls Go_Next once a threshold is met.
 * Item grants run a tween chain in Get_Item that ends in Get_Item_End, which installs the skill
 * and advances the step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class Tutorial_Mgr : MonoBehaviour
{
    /// <summary>
    /// Static, so the current step is shared by every instance. Go_Next increments it, so the step
    /// order depends on the enum declaration order.
    /// </summary>
    public static Define.Tutorial_Step tutorial_step;

    [SerializeField] private GameObject blocker_obj;
    [SerializeField] private GameObject poet_obj;
    /// <summary>
    /// Do_Step indexes this list directly up to 13, so it needs at least 14 assigned entries;
    /// Close_All deactivates each one.
    /// </summary>
    [SerializeField] private List<GameObject> tutorial_list;
    [SerializeField] private GameObject item_obj;

    #region get_item
    [SerializeField] private Image item_icon_img;
    #endregion

    [SerializeField] private GameObject factory_obj;

    /// <summary>
    /// Close_All runs first so that only the current step's objects stay visible. Steps with no
    /// case here, such as Normal_Hit, end with everything hidden and rely on Update_Step to
    /// advance.
    /// </summary>
    public void Do_Step ()
    {
        Close_All ();
        switch (tutorial_step)
        {
        case Define.Tutorial_Step.Mosquito_Create:
            {
                blocker_obj.SetActive (true);
                tutorial_list [0].SetActive (true);
                break;
            }
        case Define.Tutorial_Step.Mosquito_Bite:
            {
                // The blocker, pause and panel appear 0.2 s after the step starts rather than at
                // once.
                vp_Timer.In (0.2f, () =>
                    {
                        blocker_obj.SetActive (true);
                        Game_Manager.Ins().Pause ();
                        tutorial_list [1].SetActive (true);
                    }); 
                break;
            }
        case Define.Tutorial_Step.Lose_Blood:
            {
                Game_Manager.Ins().Pause_Resume ();
                blocker_obj.SetActive (true);
                tutorial_list [2].SetActive (true);
                break;
            }
        case Define.Tutorial_Step.Tap_Kill:
            {
                vp_Timer.In (0.5f, () =>
                    {
                        poet_obj.SetActive (false);
                        tutorial_list [3].SetActive (true);
                    }); 
                break;
            }
        case Define.Tutorial_Step.Monster_Group:
            {
                // This only spawns a group; Update_Step moves on once 10 kills are made or blood
                // drops to 6 or below.
                Game_Manager.Ins().Add_Mosquito_Group ();
                break;
            }
        case Define.Tutorial_Step.Show_Item:
            {
                Game_Manager.Ins().Pause ();
                Game_UI_Root.Ins().Set_Point_Blocker (true);
                tutorial_list [4].SetActive (true);
                break;
            }
        case Define.Tutorial_Step.Get_Item:
            {
                tutorial_list [5].SetActive (true);
                // The id is both the skill_list slot that receives the item and the
                // Game_UI_Root.btn_list index the icon flies to.
                Get_Item ("Scent_Bag", 1);
                break;
            }
        case Define.Tutorial_Step.Force_Use:
            {
                tutorial_list [6].SetActive (true);
                break;
            }
        case Define.Tutorial_Step.Item_Buff:
            {
                Game_Manager.Ins().Pause_Resume ();
                tutorial_list [12].SetActive (true);
                // Timed step: the buff panel stays up while play runs for 3 s, then the tutorial
                // advances on its own.
                vp_Timer.In (3f, () =>
                    {
                        Go_Next ();
                    }); 
                break;
            }
        case Define.Tutorial_Step.Item_CD:
            {
                tutorial_list [12].SetActive (true);
                tutorial_list [9].SetActive (true);
                Game_Manager.Ins().Pause ();
                break;
            }
        case Define.Tutorial_Step.Get_Item_1:
            {
                // Empties slot 1 before the handkerchief arrives in slot 2. Pause_Resume followed
                // by Pause leaves the game paused with point input blocked until Get_Item_End
                // lifts the blocker.
                Game_Manager.Ins().skill_list [1].Clean_Num ();
                Game_Manager.Ins().Pause_Resume ();
                tutorial_list [5].SetActive (true);
                Get_Item ("Handkerchief", 2);
                Game_UI_Root.Ins().Set_Point_Blocker (true);
                Game_Manager.Ins().Pause ();
                break;
            }
        case Define.Tutorial_Step.Force_Use_1:
            {
                tutorial_list [7].SetActive (true);
                break;
            }
        case Define.Tutorial_Step.Protect_Item:
            {
                Game_Manager.Ins().Pause_Resume ();
                // Play resumes for 3 s, then the callback shows panel 10 and pauses again.
                vp_Timer.In (3.0f, () =>
                    {
                        tutorial_list [10].SetActive (true);
                        Game_Manager.Ins().Pause ();
                    }); 
                break;
            }
        case Define.Tutorial_Step.Get_Item_2:
            {
                Game_Manager.Ins().skill_list [2].Clean_Num ();
                Game_Manager.Ins().Pause_Resume ();
                tutorial_list [5].SetActive (true);
                Get_Item ("Vacuum_Cleaner", 3);
                Game_UI_Root.Ins().Set_Point_Blocker (true);
                Game_Manager.Ins().Pause ();
                break;
            }
        case Define.Tutorial_Step.Force_Use_2:
            {
                tutorial_list [8].SetActive (true);
                break;
            }
        case Define.Tutorial_Step.Target_Show:
            {
                // Empties slot 3 and lets play run for 6 s before advancing.
                Game_Manager.Ins().skill_list [3].Clean_Num ();
                Game_Manager.Ins().Pause_Resume ();
                vp_Timer.In (6f, () =>
                    {
                        Go_Next ();
                    }); 
                break;
            }
        case Define.Tutorial_Step.Item_Package:
            {
                // Sets the counts of slots 1 to 3 to 999 before the firework is granted into slot
                // 4.
                Game_Manager.Ins().skill_list [1].Set_Num (999);
                Game_Manager.Ins().skill_list [2].Set_Num (999);
                Game_Manager.Ins().skill_list [3].Set_Num (999);
                Game_Manager.Ins().Pause_Resume ();
                tutorial_list [5].SetActive (true);
                Get_Item ("Firework", 4);
                Game_UI_Root.Ins().Set_Point_Blocker (true);
                Game_Manager.Ins().Pause ();
                break;
            }
        case Define.Tutorial_Step.Free_Kill:
            {
                Game_Manager.Ins().Pause_Resume ();
                // Slot 4 gets the same 999 count once free play resumes.
                Game_Manager.Ins().skill_list [4].Set_Num (999);
                break;
            }
        case Define.Tutorial_Step.Boss_Show:
            {
                tutorial_list [13].SetActive (true);
                // Panel 13 shows for 2 s. The callback then pauses and advances to Free_Kill_1,
                // whose case hides panel 13 and resumes play.
                vp_Timer.In (2f, () =>
                    {
                        Game_Manager.Ins().Pause ();
                        Go_Next ();
                    });
                break;
            }
        case Define.Tutorial_Step.Free_Kill_1:
            {
                tutorial_list [13].SetActive (false);
                Game_Manager.Ins().Pause_Resume ();
                break;
            }
        case Define.Tutorial_Step.Victory:
            {
                // The game stays paused with point input blocked while panel 11 is up.
                Game_Manager.Ins().Pause ();
                Game_UI_Root.Ins().Set_Point_Blocker (true);
                tutorial_list [13].SetActive (false);
                tutorial_list [11].SetActive (true);
                break;
            }
        case Define.Tutorial_Step.Tutorial_End:
            {
                Tutorial_End ();
                break;
            }
        }
    }

    /// <summary>
    /// Only four steps are checked here. The other steps advance through timers, the item
    /// animation, or calls to the public Go_Next.
    /// </summary>
    public void Update_Step ()
    {
        switch( tutorial_step )
        {
        case Define.Tutorial_Step.Normal_Hit:
            {
                // For example, the fifth kill moves Normal_Hit on to the next step.
                if (Game_Manager.Ins().kills_count >= 5)
                {
                    Go_Next ();
                }
                break;
            }
        case Define.Tutorial_Step.Monster_Group:
            {
                if (Game_Manager.Ins().kills_count >= 10 || Game_Manager.Ins().blood <= 6)
                {
                    Go_Next ();
                }
                break;
            }
        case Define.Tutorial_Step.Free_Kill:
            {
                if (Game_Manager.Ins().kills_count >= 60)
                {
                    // At 60 kills the boss is spawned before the step moves to Boss_Show. Because
                    // the step changes, this branch and Add_Boss run once.
                    Game_Manager.Ins().Add_Boss ();
                    Go_Next ();
                }
                break;
            }
        case Define.Tutorial_Step.Free_Kill_1:
            {
                // Free play ends when the summed boss hp reaches 0 or below, which leads to
                // Victory.
                if (Game_Manager.Ins().total_boss_hp <= 0)
                {
                    Go_Next ();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Expects every list entry and blocker_obj to be assigned.
    /// </summary>
    private void Close_All ()
    {
        foreach( GameObject obj in tutorial_list )
        {
            obj.SetActive (false);
        }
        blocker_obj.SetActive (false);
    }

    private void Tutorial_End ()
    {
        // 解锁第一关的正常难度
        Game_Data.Ins().Stage_Lock ["1"].Unlock_Normal = true;
        // The save comes after the unlock so the unlocked stage is stored. Auto_Enter_ID is set to
        // 2 only when Factory_Lv is 0 or less; otherwise it is left unchanged before "start" loads
        // asynchronously.
        Save_Load_Manager.Ins().Save_Game ();

        // 此时没有制造厂则直接回到 蚊子山
        if( Game_Data.Ins().Factory_Lv <= 0 )
        {
            Game_Manager.Auto_Enter_ID = 2;
        }
        SceneManager.LoadSceneAsync ("start");
    }


    /// <summary>
    /// Both the skill row for item_key and its icon under UI_Key must exist. The icon starts at
    /// world origin and scales to 1.3 over 0.3 s while flying to the slot button over 0.5 s. It
    /// then plays a sound, bounces back to scale 1, hides, and hands off to Get_Item_End.
    /// </summary>
    private void Get_Item (string item_key, int id)
    {
        // 设置获得道具的图标
        Rule.Skill_Data data = Sys_Data.Ins().Skill [item_key];
        item_icon_img.sprite = Texture_Manager.Ins().Skill_Icon [data.UI_Key];
        item_obj.SetActive (true);

        // 初始化位置在中间
        item_obj.transform.position = Vector3.zero;

        // 具体动画
        item_obj.transform.DOScale (new Vector3 (1.3f, 1.3f, 1f), 0.3f);     
        item_obj.transform.DOMove (Game_UI_Root.Ins().btn_list [id].transform.position, 0.5f).OnComplete 
            (delegate ()
                {
                    Audio_Manager.Ins().play_se ("Purchase");
                    item_obj.transform.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutBounce).OnComplete 
                        (delegate ()
                            {
                                item_obj.SetActive (false);
                                Get_Item_End (item_key, id);
                            });
                });
    }

    /// <summary>
    /// 获得道具结束
    /// </summary>
    private void Get_Item_End (string item_key, int id)
    {
        Game_UI_Root.Ins().Set_Point_Blocker (false);

        // 设置 script + 补充按钮的图标 
        Rule.Skill_Data data = Sys_Data.Ins().Skill [item_key];
        // Resolves Class_Name to a type and adds it as a component on the Game_Manager object; the
        // cast expects that type to derive from Skill. On_Begin receives the data row before the
        // instance is placed in skill_list.
        var instance = Game_Manager.Ins().gameObject.AddComponent (System.Type.GetType (data.Class_Name)) as Skill;
        instance.On_Begin (data);
        Game_Manager.Ins().skill_list [id] = instance;
        // The buttons are rebuilt after the slot changes so they pick up the new skill; the
        // tutorial then advances.
        Game_UI_Root.Ins().Init_Skill_Btn ();
        Go_Next ();
    }


    // 进入教程的下一步
    public void Go_Next ()
    {
        // Advances to the next enum value and immediately runs that step's setup.
        tutorial_step ++;
        Do_Step ();
    }
}
