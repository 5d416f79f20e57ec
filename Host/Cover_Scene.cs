// Scene "cover" (build index 0): the persistent root with the managers kept across scenes, and the cover's UI.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Cover_Scene
{
    // Clips that the code asks for by name (Audio_Manager reads some of them without a check).
    static readonly string[] Clips = {
        "BGM_Menu", "BGM_Battle", "BGM_Battle_Night", "Mosquito_Die", "Heal", "Mosquito_SE_Fly", "Mosquito_SE_Stop",
        "Vacuum", "Mosquito_SE_Bite", "Hit_Air", "Hand_Hit_1", "Hand_Hit_2", "SE_Btn", "Purchase", "Get_Gold", "Upgrade" };

    public static void Build()
    {
        if (GameObject.Find("Dont_Destory_Root") == null) Root();

        GameObject canvas = Scenes.Obj("Canvas");
        Cover_UI_Root ui = canvas.AddComponent<Cover_UI_Root>();
        Scenes.Float_Tip(ui);
        foreach (string f in new[] { "pia_effect", "blood_effect" })
        {
            Cover_Effect effect = Scenes.Get<Cover_Effect>(ui, f);
            Scenes.Set(effect, "ani", effect.gameObject.AddComponent<Animator>());
            effect.gameObject.SetActive(false);
        }
        // The privacy panel (hidden: its agree button does nothing) with its scroll tips.
        GameObject privacy = Scenes.Get<GameObject>(ui, "privacy_obj");
        Privacy_Policy policy = privacy.AddComponent<Privacy_Policy>();
        Scroll_Tip scroll = privacy.AddComponent<Scroll_Tip>();
        foreach (string f in new[] { "view_rect", "top_tip", "bottom_tip" })
            Scenes.Set(scroll, f, Scenes.Get<object>(policy, f));
        privacy.AddComponent<ScrollRect>().onValueChanged.AddListener(v => scroll.On_Value_Change());
        privacy.SetActive(false);
    }

    // Dont_Destory_Root: Init_Game keeps it across scenes; the managers on it live as long.
    static void Root()
    {
        GameObject root = Scenes.Obj("Dont_Destory_Root");
        root.AddComponent<Init_Game>();
        root.AddComponent<Game_Timer>();
        root.AddComponent<TData_Manager>();
        Audio_Manager audio = root.AddComponent<Audio_Manager>();
        Scenes.Set(audio, "audio_list", Scenes.Arts<AudioClip>(Clips));
        Texture_Manager tex = root.AddComponent<Texture_Manager>();
        tex.Character_Potrait = Scenes.Arts<Sprite>("Character_Potrait", System.Enum.GetValues(typeof(Define.Character)).Length);
        tex.Buff_Ring = Scenes.Arts<Sprite>("Buff_Ring", 3);
        tex.Achieve_Cups = Scenes.Arts<Sprite>("Achieve_Cups", 3);
        tex.Amount_Mode = Scenes.Arts<Sprite>("Amount_Mode", 7);
        tex.Hp_Mode = Scenes.Arts<Sprite>("Hp_Mode", 7);
        tex.Blind_Mode = Scenes.Arts<Sprite>("Blind_Mode", 7);
        tex.Blood_Mode = Scenes.Arts<Sprite>("Blood_Mode", 7);
        tex.Skill_Rank = Scenes.Arts<Sprite>("Skill_Rank", 7).ToList();
        tex.Stage_BG_normal = Scenes.Art<Sprite>("Stage_BG_normal");
        tex.Stage_BG_lock = Scenes.Art<Sprite>("Stage_BG_lock");
        tex.Skill_Type_Icon = Scenes.Arts<Sprite>("Skill_Type_Icon", System.Enum.GetValues(typeof(Define.Skill_Type)).Length).ToList();
        Sys_Data data = Sys_Data.Ins();
        Scenes.Set(tex, "Mosquito_Icon_List", Scenes.Arts<Sprite>(new[] { "NoUse", "Normal_1", "UnKnow" }.Concat(data.Monster.Values.Select(m => m.Icon_Key))));
        Scenes.Set(tex, "Skill_Icon_List", Scenes.Arts<Sprite>(new[] { "UnKnow" }.Concat(data.Skill.Values.Select(s => s.UI_Key))));
    }
}
