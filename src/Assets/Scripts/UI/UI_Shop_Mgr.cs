/*
 * Shop menu that switches between store and chest panels, drives the chest red dots from game
 * time, and stacks popups over a shared cover. Awake publishes the instance through Ins, and Start
 * initialises the tab switcher. Update checks on every frame whether a free chest is available.
 * Popups are pushed onto active_pop, and Close_Pop hides the top one and re-shows the one beneath
 * it. The cover is hidden once the stack is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shop_Mgr : Menu_Manager {
    /// <summary>
    /// Set in Awake, so Ins returns null before this component has woken.
    /// </summary>
    static Shop_Mgr instance;
	public static Shop_Mgr Ins(){
		return instance;
	}
	void Awake(){
		instance = this;
	}

    [SerializeField]
    Store_UI store_ui;
    [SerializeField]
    Chest_UI chest_ui;
    [SerializeField]
    List<GameObject> switch_tags;
    [SerializeField]
    List<GameObject> chest_red_dot;
    [SerializeField]
    List<GameObject> chest_red_dot_swicth_list;
    [SerializeField]
    GameObject pop_cover;
    [SerializeField]
    List<Shop_Pop> pop_list;
    public SwitchButtonCompoScript switch_compo;

    public override void Do_Show(){
        base.Do_Show();
    }
    void Start()
    {
        switch_compo.Init();
    }

    void Update()
    {
        if (Game_Timer.Has_Update_Time)
        {
            bool is_have_free_chest = false;
            // Before hour 12 the gold chest is checked, and from hour 12 the item chest. The dot
            // shows when that chest was last claimed on a different date from the current game
            // time.
            if (Game_Timer.GameTimer.Hour < 12)
            {
                if (Game_Data.Ins().Gold_Chest_Get_Time.Date != Game_Timer.GameTimer.Date)
                {
                    is_have_free_chest = true;
                }
            }
            else
            {
                if (Game_Data.Ins().Item_Chest_Get_Time.Date != Game_Timer.GameTimer.Date)
                {
                    is_have_free_chest = true;
                }
            }
            if (is_have_free_chest)
            {
                foreach (GameObject chest_tag in chest_red_dot)
                {
                    chest_tag.SetActive(true);
                }
            }
            else
            {
                foreach (GameObject chest_tag in chest_red_dot)
                {
                    chest_tag.SetActive(false);
                }
            }
        }
        else
        {
            // No red dot is shown until the game time has been updated.
            foreach (GameObject chest_tag in chest_red_dot)
            {
                chest_tag.SetActive(false);
            }
        }
    }

    public void Click_Store(){
        close_all ();
        store_ui.Do_Show ();
        chest_red_dot_swicth_list[1].SetActive(false);
        // Hides switch entry 1 and makes slot 0 of chest_red_dot refer to entry 0, so Update
        // drives that entry from now on. Click_Chest does the reverse.
        chest_red_dot[0] = chest_red_dot_swicth_list[0];

    }
    public void Click_Chest(){
        close_all ();
        chest_ui.Do_Show ();
        chest_red_dot_swicth_list[0].SetActive(false);
        chest_red_dot[0] = chest_red_dot_swicth_list[1];
    }

    void close_all(){
        store_ui.Do_Hide ();
        chest_ui.Do_Hide ();
    }

    public void Open_Chest(bool is_ad){
        // Chest popups ignore taps on the cover, while Buy_Item and Open_Package allow closing
        // that way.
        is_cover_close = false;
        pop_cover.SetActive(true);
        active_pop.Push(pop_list[1]);
        active_pop.Peek().Do_Show(is_ad);
    }

    public void Close_Pop(){
        // Stack.Pop throws InvalidOperationException on an empty stack, so this call needs an open
        // popup.
        active_pop.Pop().Do_Hide();
        if(active_pop.Count <= 0){
            pop_cover.SetActive(false);
        }
        else{
            // The popup below is re-shown through the parameterless Do_Show, not the overload it
            // was first opened with.
            active_pop.Peek().Do_Show();
        }
    }
    /// <summary>
    /// Each opener sets this flag, and Close_Pop leaves it unchanged. After a package closes, the
    /// popup beneath keeps the package's setting.
    /// </summary>
    bool is_cover_close = false;
    public void Cover_Close(){
        if(is_cover_close){
            Close_Pop();
        }
    }
    public void Buy_Item(int id)
    {
        is_cover_close = true;
        pop_cover.SetActive(true);
        active_pop.Push(pop_list[0]);
        active_pop.Peek().Do_Show(id);
    }

    public void Open_Package(string id,int m_type,int show_count,List<Rule.Skill_Data> s_list = null)
    {
        is_cover_close = true;
        pop_cover.SetActive(true);
        // The current top is hidden but stays on the stack, so Close_Pop can bring it back.
        if(active_pop.Count>0){
            active_pop.Peek().Do_Hide();
        }
        active_pop.Push(pop_list[2]);
        active_pop.Peek().Do_Show(id,m_type,show_count,s_list);
    }

    Stack<Shop_Pop> active_pop = new Stack<Shop_Pop>();
}
