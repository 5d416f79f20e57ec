using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 商店的夜市面板：每日刷新的商品，按钮调用 Shop_Mgr.Buy_Item(i)
/// </summary>
public class Store_UI : MonoBehaviour
{
    [SerializeField]
    List<Item_UI> item_list;

    public void Do_Show()
    {
        this.gameObject.SetActive(true);
        Refresh();
    }

    public void Do_Hide()
    {
        this.gameObject.SetActive(false);
    }

    void Update()
    {
        // Runs every frame so a day change is caught while the panel is open.
        Refresh();
    }

    void Refresh()
    {
        // 跨天刷新
        if (Game_Timer.Has_Update_Time && Game_Data.Ins().Store_Open_Time.Date != Game_Timer.GameTimer.Date)
        {
            Game_Data.Ins().Store_List = Utils.Refresh_Store();
            Game_Data.Ins().Store_Open_Time = Game_Timer.GameTimer;
            Save_Load_Manager.Ins().Save_Game();
        }

        List<Store_Item> store = Game_Data.Ins().Store_List;
        for (int i = 0; i < item_list.Count; i++)
        {
            // 售罄的不显示
            bool has_item = i < store.Count && store[i].Package_Count > 0;
            item_list[i].gameObject.SetActive(has_item);
            if (has_item)
            {
                item_list[i].Init(store[i].Item_Index, store[i].Package_Count);
            }
        }
    }
}
