/*
 * Fills one item slot from a skill id: a fixed rank frame, the skill's icon, a type icon picked by
 * its item type and the amount as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class Item_UI : MonoBehaviour
{
    [SerializeField]
    Image rank_img;
    [SerializeField]
    Image icon_img;
    [SerializeField]
    Image type_img;
    [SerializeField]
    Text count_txt;

    public void Init(string id, int amount)
    {
        Rule.Skill_Data sd = Sys_Data.Ins().Skill[id];
        // The rank frame always uses entry 0, whatever the skill.
        rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
        icon_img.sprite = Texture_Manager.Ins().Skill_Icon[sd.UI_Key];
        // The Skill_Type_Icon index is the integer value of the Item_Type enum.
        type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)sd.Item_Type];
        count_txt.text = amount.ToString();
    }
}
