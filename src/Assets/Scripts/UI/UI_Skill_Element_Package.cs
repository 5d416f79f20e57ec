/*
 * Inventory cell for one stored skill. Set_Skill binds the skill id and the owning Storage_UI.
 * Refresh hides the cell when the stored count is zero or less; otherwise it fills the rank, icon
 * and type images and the count. Click opens the factory's package popup with the owner's list.
 */
using UnityEngine;
using UnityEngine.UI;

public class Skill_Element_Package : Skill_Element
{
    [HideInInspector]
    public bool is_active=false;
    Storage_UI st_mgr;
    public void Set_Skill(string id, Storage_UI mgr)
    {
        Storage_Id = id;
        st_mgr = mgr;
    }

    public override void Refresh()
    {
        is_active = Game_Data.Ins().Skill_Storage[Storage_Id] > 0;
        gameObject.SetActive(is_active);
        if (is_active)
        {
            Rule.Skill_Data data = Sys_Data.Ins().Skill[Storage_Id];
            rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
            icon_img.sprite = Texture_Manager.Ins().Skill_Icon[data.UI_Key];
            type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)data.Item_Type];
            amount_txt.text = Game_Data.Ins().Skill_Storage[Storage_Id].ToString();
        }
    }

    public override void Click()
    {
        Factory_Mgr.Ins().Open_Package(Storage_Id, 0, -1, st_mgr.list);
    }
}
