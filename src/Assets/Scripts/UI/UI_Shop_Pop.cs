/*
 * Base class for shop popups. Every Do_Show overload only activates the object, and Do_Hide
 * deactivates it. Derived popups can override whichever overload matches the data Shop_Mgr passes
 * when opening them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shop_Pop : MonoBehaviour {
    public virtual void Do_Show(){
        gameObject.SetActive (true);
    }
    public virtual void Do_Show(int id)
    {
        gameObject.SetActive(true);
    }
    public virtual void Do_Show(bool is_ad){
        gameObject.SetActive(true);
    }
    public virtual void Do_Show(string id)
    {
        gameObject.SetActive(true);
    }
    public virtual void Do_Show(string id, int m_type, int show_count, List<Rule.Skill_Data> list)
    {
        gameObject.SetActive(true);
    }
    public virtual void Do_Hide(){
        gameObject.SetActive (false);
    }
}
