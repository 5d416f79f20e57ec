// Scene "game" (build index 2): the battle. Game_Manager, the battle's UI root with the lists it indexes,
// its menus in order, its prefab fields and shared animators, the camera, the particles and the blind eye.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Game_Scene
{
    public static void Build()
    {
        Scenes.Obj("Camera").AddComponent<Camera_Manager>();
        // The scent bag's and the cold wind's particles.
        Particle_Manager pm = Scenes.Obj("Particle_Manager").AddComponent<Particle_Manager>();
        Scenes.Get<List<ParticleSystem>>(pm, "scent_bag").Add(Scenes.Obj("Scent_Bag", pm.transform).AddComponent<ParticleSystem>());
        Scenes.Get<List<ParticleSystem>>(pm, "cold_wind").Add(Scenes.Obj("Cold_Wind", pm.transform).AddComponent<ParticleSystem>());

        // The blind eye: its animator's Ani_End events call it; its collider is the lit area blind-mode skills look into.
        Game_Manager gm = Scenes.Obj("Game_Manager").AddComponent<Game_Manager>();
        Blind_Eye eye = gm.blind_eye;
        eye.name = "Blind_Eye";
        eye.transform.localScale = new Vector3(220, 220, 1);
        Scenes.Set(eye, "ani", eye.gameObject.AddComponent<Animator>());
        gm.collider = eye.gameObject.AddComponent<CapsuleCollider2D>();
        gm.collider.size = new Vector2(1, 1);

        GameObject canvas = Scenes.Obj("Game_UI_Root");
        Game_UI_Root ui = canvas.AddComponent<Game_UI_Root>();
        Transform root = canvas.transform;
        Scenes.Float_Tip(ui);
        Scenes.Set(ui, "rect_trans", canvas.GetComponent<RectTransform>());
        Scenes.Set(ui, "buff_prefab", Resources.Load<GameObject>("Prefabs/Buff_Element"));
        Inside(ui, "shield_obj", "shield", "shield_icon", "shield_bar_trans", "shield_bar", "shield_bar_sp");
        Inside(ui, "boss_hp_bar_obj", "boss_potrait_img", "boss_hp_img");

        for (int i = 0; i < 5; i++)
        {
            Skill_Btn btn = Scenes.Obj("Skill_Btn_" + i, root).AddComponent<Skill_Btn>();
            Scenes.Set(btn, "skill_id", i);
            ui.btn_list.Add(btn);
        }
        var menus = Scenes.Get<List<Menu_Manager>>(ui, "window_menus");
        menus.Add(Scenes.Obj("Ad_On_Start", root, false).AddComponent<Ad_On_Start>());
        Victory_Stage victory = Scenes.Obj("Victory_Stage", root, false).AddComponent<Victory_Stage>();
        Inside(victory, "unlock_obj", "unlock_rank", "unlock_icon", "unlock_type", "unlock_info");
        menus.Add(victory);
        menus.Add(Scenes.Obj("Failure_Stage", root, false).AddComponent<Failure_Stage>());
        menus.Add(Scenes.Obj("Endless_Revive", root, false).AddComponent<Endless_Revive>());

        // The portrait's animator calls State_End on the Potrait_Ani beside it.
        Animator potrait = Scenes.Get<Animator>(ui.potrait_mgr, "potrait_ani");
        Scenes.Set(potrait.gameObject.AddComponent<Potrait_Ani>(), "pm", ui.potrait_mgr);

        // Endless reinforcement: four offered items, five to drop from; hidden until shown.
        Reinforce_Mgr rm = Scenes.Get<Reinforce_Mgr>(ui, "reinforce_mgr");
        Transform drop = Scenes.Get<GameObject>(rm, "drop_pop").transform;
        for (int i = 0; i < 4; i++)
            Scenes.Get<List<Reinforce_Element>>(rm, "ele_list").Add(Scenes.Obj("Element_" + i, rm.transform).AddComponent<Reinforce_Element>());
        for (int i = 0; i < 5; i++)
            Scenes.Get<List<Reinforce_Element>>(rm, "drop_ele_list").Add(Scenes.Obj("Element_" + i, drop).AddComponent<Reinforce_Element>());
        rm.gameObject.SetActive(false);

        // The item info pop's bars (one per line it can show) and the tutorial's pages.
        Package_Pop pop = Scenes.Get<Package_Pop>(ui, "package_pop_mgr");
        for (int i = 0; i < 10; i++)
            Scenes.Get<List<Image>>(pop, "color_bar_list").Add(Scenes.Obj("Bar_" + i, pop.transform).AddComponent<Image>());
        pop.gameObject.SetActive(false);
        for (int i = 0; i < 14; i++)
            Scenes.Get<List<GameObject>>(ui.tutorial_mgr, "tutorial_list").Add(Scenes.Obj("Tutorial_" + i, ui.tutorial_mgr.transform, false));
    }

    // Parts shown and hidden with their holder sit inside it.
    static void Inside(object o, string holder, params string[] parts)
    {
        Transform h = Scenes.Get<GameObject>(o, holder).transform;
        foreach (string p in parts) Scenes.Get<Component>(o, p).transform.SetParent(h);
    }
}
