/*
 * Shows one skill entry and reports clicks by index. Set_Skill stores the index, skill, count and
 * drop flag, shows the object and draws its sprites and amount text. Click later passes that
 * stored index to Reinforce_Mgr, so Set_Skill must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class Reinforce_Element : MonoBehaviour
{
    [SerializeField]
    protected Image rank_img;

    [SerializeField]
    protected Image icon_img;

    [SerializeField]
    protected Image type_img;

    [SerializeField]
    protected Text amount_txt;

    [SerializeField]
    private GameObject select_mark_obj;

    bool is_drop;
    private Rule.Skill_Data skill;
    private int count;

    private int index;

    public void Set_Skill(int id, Rule.Skill_Data s, int c, bool drop)
    {
        index = id;
        skill = s;
        count = c;
        is_drop = drop;
        gameObject.SetActive(true);
        // Each fill clears the selection mark until Set_Select_Mark turns it on again.
        select_mark_obj.SetActive(false);
        // The rank sprite is always the first Skill_Rank entry, whatever the skill.
        rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
        icon_img.sprite = Texture_Manager.Ins().Skill_Icon[skill.UI_Key];
        type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)skill.Item_Type];
        // A count of 3 shows as "+3".
        amount_txt.text = "+" + count.ToString();
    }

    public void Set_Select_Mark(bool state)
    {
        select_mark_obj.SetActive(state);
    }

    public void Click()
    {
        // The drop flag from Set_Skill decides whether the index is dropped or selected.
        if (is_drop)
        {
            Reinforce_Mgr.Ins().Drop_Item(index);
        } else {
            Reinforce_Mgr.Ins().Select_Element(index);
        }
    }
}
