/*
 * Shows one item on the preparation screen, either as an equipped slot (an index into Game_Data's
 * Equip_List) or as a storage entry (a skill id). Set_Skill picks the mode. Refresh reads
 * Game_Data, Sys_Data and Texture_Manager to set the icons, count, tint and cover label. Click
 * works in two steps: the first click opens the cover and the item description. The second click
 * equips or unequips by writing Equip_List, where an empty string or "NoUse" marks a free slot,
 * and then asks Prepair_Game_Mgr to refresh storage.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.EventSystems;

public class Skill_Element : MonoBehaviour
{
    [SerializeField]
    protected Image rank_img, icon_img, type_img;
    [SerializeField]
    protected Text amount_txt;
    [SerializeField]
    GameObject cover_btn;
    [SerializeField]
    Text cover_txt;

    /// <summary>
    /// Set by the first Click so that the next Click acts on the item; Hide_Cover clears it.
    /// </summary>
    bool is_show_cover = false;
    bool Is_Equip;
    int Equip_Id;
    protected string Storage_Id;
    /// <summary>
    /// Only this overload sets Is_Equip and Equip_Id. Refresh reads the slot again, so the view
    /// follows later changes to Equip_List.
    /// </summary>
    public virtual void Set_Skill(int id)
    {
        Is_Equip = true;
        Equip_Id = id;
        Storage_Id = Game_Data.Ins().Equip_List[Equip_Id];
    }

    public virtual void Set_Skill(string id)
    {
        Is_Equip = false;
        Storage_Id = id;
    }

    public void Hide_Cover()
    {
        is_show_cover = false;
        cover_btn.SetActive(false);
    }

    public virtual void Refresh()
    {
        if (Is_Equip)
        {
            cover_txt.text = LocalizationManager.GetTermTranslation("UI_Prepair_UnEquip");
            Storage_Id = Game_Data.Ins().Equip_List[Equip_Id];
            // Length is checked first, so an empty slot id never indexes Skill. Empty slots and
            // non-item skills hide the widget.
            if (Storage_Id.Length > 0&&Sys_Data.Ins().Skill[Storage_Id].Is_Item)
            {
                gameObject.SetActive(true);
                var data = Sys_Data.Ins().Skill[Storage_Id];
                rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
                icon_img.sprite = Texture_Manager.Ins().Skill_Icon[data.UI_Key];
                type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)data.Item_Type];
                int amount = Game_Data.Ins().Skill_Storage[Storage_Id];
                // In endless mode the equipped count is capped at ENDLESS_ITEM_LIMIT; if the limit
                // were 3, owning 7 would show 3.
                if (Game_Manager.Is_Endless)
                {
                    amount = Mathf.Min(Define.ENDLESS_ITEM_LIMIT, amount);
                }
                amount_txt.text = amount.ToString();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            bool is_equip = false;
            // A storage entry with no stock is hidden, but its sprites and text below are still
            // updated.
            int amount = Game_Data.Ins().Skill_Storage[Storage_Id];
            if (amount <= 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                // Scans every slot, index 0 included, to see whether this item is equipped.
                foreach (string equip_id in Game_Data.Ins().Equip_List)
                {
                    if (equip_id == Storage_Id)
                    {
                        is_equip = true;
                        break;
                    }
                }
            }
            Rule.Skill_Data data = Sys_Data.Ins().Skill[Storage_Id];
            rank_img.sprite = Texture_Manager.Ins().Skill_Rank[0];
            icon_img.sprite = Texture_Manager.Ins().Skill_Icon[data.UI_Key];
            type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon[(int)data.Item_Type];
            if (is_equip)
            {
                cover_txt.text = LocalizationManager.GetTermTranslation("UI_Prepair_UnEquip");
                // Shows the stock left over after equipping: in endless mode, owned minus the
                // limit with a floor of 0 (7 owned with a limit of 3 shows 4). Otherwise it shows
                // 0. Equipped items are tinted gray.
                if (Game_Manager.Is_Endless)
                {
                    amount = Mathf.Max(0,amount - Define.ENDLESS_ITEM_LIMIT);
                }
                else
                {
                    amount = 0;
                }
                rank_img.color = Color.gray;
                icon_img.color = Color.gray;
            }
            else
            {
                cover_txt.text = LocalizationManager.GetTermTranslation("UI_Prepair_Equip");
                rank_img.color = Color.white;
                icon_img.color = Color.white;
            }
            amount_txt.text = amount.ToString();
        }
    }

    public virtual void Click()
    {
        if (is_show_cover)
        {
            if (Is_Equip)
            {
                // Frees the slot with the same marker that the empty-slot search below accepts.
                Game_Data.Ins().Equip_List[Equip_Id] = "NoUse";
                Prepair_Game_Mgr.Ins().Hide_Item_Des();
                Prepair_Game_Mgr.Ins().Refresh_Storage();
            }
            else
            {
                // The search starts at 1, so slot 0 is never changed here. If the item already
                // sits in a slot, that click unequips it and its description is shown again after
                // the refresh.
                for (int i = 1; i < Define.EQUIP_COUNT; i++)
                {
                    if (Game_Data.Ins().Equip_List[i] == Storage_Id)
                    {
                        Game_Data.Ins().Equip_List[i] = "NoUse";
                        Prepair_Game_Mgr.Ins().Hide_Item_Des();
                        Prepair_Game_Mgr.Ins().Refresh_Storage();
                        Prepair_Game_Mgr.Ins().Show_Item_Des(Storage_Id);
                        return;
                    }
                }
                // The fighting character check applies only to equipping.
                if(!Utils.Can_Charater_Use_Item(Game_Data.Ins().Fighting_Character,Storage_Id))
                {
                    Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Cant_Use_Item"));
                    return;
                }
                // 0 means no free slot was found; it can stand for "none" because index 0 is never
                // searched.
                int empty_slot = 0;
                for (int i = 1; i < Define.EQUIP_COUNT; i++)
                {
                    string equip_id = Game_Data.Ins().Equip_List[i];
                    if (equip_id.Length <= 0 || equip_id == "NoUse")
                    {
                        empty_slot = i;
                        break;
                    }
                }
                if (empty_slot > 0)
                {
                    Game_Data.Ins().Equip_List[empty_slot] = Storage_Id;
                    Prepair_Game_Mgr.Ins().Refresh_Storage();
                }
                else
                {
                    // With no free slot, the limit tip appears only if the item is in no slot at
                    // all. An item held only in slot 0 passes through with nothing changed.
                    bool is_equip = false;
                    foreach (string equip_id in Game_Data.Ins().Equip_List)
                    {
                        if (equip_id == Storage_Id)
                        {
                            is_equip = true;
                            break;
                        }
                    }
                    if (!is_equip)
                    {
                        string mes = LocalizationManager.GetTermTranslation("UI_Equip_Limit_Tip");
                        Start_UI_Root.Ins().Show_Float_Tip(mes);
                        return;
                    }
                }
            }
        }
        else
        {
            // First click: the manager's Hide_Cover is called before this cover opens and the
            // description is shown.
            Prepair_Game_Mgr.Ins().Hide_Cover();
            is_show_cover = true;
            cover_btn.SetActive(true);
            Prepair_Game_Mgr.Ins().Show_Item_Des(Storage_Id);
        }
    }
}
