/*
 * Cuts each atlas named by the Icon_Collection components on the Icon_Collection prefab into equal
 * cells and caches the sprites by icon type and index. Slicing runs as one coroutine per atlas and
 * creates one sprite per frame. A lookup made soon after first access may therefore find an index
 * not yet added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sprite_Manager : MonoBehaviour
{
    private static Sprite_Manager instance;
    private Dictionary<Define.Icon_Type, Dictionary<int, Sprite>> icon_sp_list
        = new Dictionary<Define.Icon_Type, Dictionary<int, Sprite>>();

    public static Sprite_Manager Ins()
    {
        if (instance == null)
        {
            instance = GameObject.Find("Dont_Destory_Root").AddComponent<Sprite_Manager>();
            instance.init();
        }
        return instance;
    }

    private bool is_inited;
    private void init()
    {
        if (is_inited)
            return;
        is_inited = true;
        read_icons();
    }

    //读取图片
    private void read_icons()
    {
        GameObject icons_root = Resources.Load(Define.COLLECTION_PATH + "Icon_Collection") as GameObject;
        Icon_Collection[] icons = icons_root.GetComponents<Icon_Collection>();
        foreach (Icon_Collection icon in icons)
        {
            // The empty inner dictionary is registered before slicing starts so the coroutine can
            // add to it; a repeated type throws here.
            icon_sp_list.Add(icon.type, new Dictionary<int, Sprite>());

            StartCoroutine(set_up_icon_list(icon));
        }
    }
    //加载图片
    IEnumerator set_up_icon_list(Icon_Collection ic)
    {
        Sprite t_atlas = ic.atlas_sprite;
        Vector2 icon_size = ic.size;
        Vector2 t_space = ic.space;

        Texture2D collection_texture = t_atlas.texture;
        Rect collection_rect = t_atlas.textureRect;
        Vector2 icon_size_with_space = icon_size + t_space;
        // Cell counts round the atlas size over the cell pitch: a 256 px wide atlas with 60 px
        // icons and 4 px spacing gives 256 / 64 = 4 columns.
        int row = Mathf.RoundToInt(t_atlas.rect.height / icon_size_with_space.y);
        int col = Mathf.RoundToInt(t_atlas.rect.width / icon_size_with_space.x);
        int count = 0;
        for (int y = 0; y < row; y++)
        {
            for (int x = 0; x < col; x++)
            {
                // Cells run left to right from the top edge down, so with 4 columns the cell in
                // row 1, column 2 gets index 6; yMax minus pitch times (y + 1) is the bottom of
                // row y.
                Rect t_r = new Rect(collection_rect.xMin + icon_size_with_space.x * x,
                 collection_rect.yMax - icon_size_with_space.y * (y + 1), icon_size.x, icon_size.y);
                Sprite t_s = Sprite.Create(collection_texture, t_r, new Vector2(0.5f, 0.5f));
                icon_sp_list[ic.type].Add(count, t_s);
                count++;
                yield return null;
            }
        }
    }

    //获取图片
    private Sprite get_icon_sprite(Define.Icon_Type icon_type, int icon_index)
    {
        return icon_sp_list[icon_type][icon_index];
    }
}
