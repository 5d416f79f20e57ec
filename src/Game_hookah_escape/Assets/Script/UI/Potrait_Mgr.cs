/*
 * Picks the character portrait animation from the game mode and the current health. One-blood mode
 * uses fixed Baby_ states; otherwise each state name is a per-character prefix plus a suffix.
 * Health tiers come from comparing blood with the Define.POTRAIT_3/2/1_HP fractions of
 * blood_limit, checked in that order. has_helmet marks a shield that replaced the portrait itself,
 * and while it is set the sleepy start and end calls leave the portrait untouched.
 */
using UnityEngine;

public class Potrait_Mgr : MonoBehaviour
{
    [SerializeField]
    private Animator potrait_ani;

    [SerializeField]
    private Animator equip_ani;

    /// <summary>
    /// Set by Shield_Start when a shield animation plays on the portrait rather than the equip
    /// overlay; cleared by Shield_Break and Init.
    /// </summary>
    bool has_helmet;

    public void Init()
    {
        has_helmet = false;
        if (Game_Manager.Is_One_Blood)
        {
            potrait_ani.Play("Baby_Wait", 0, 0);
        } else if (Game_Manager.Is_Blind) {
            potrait_ani.Play(Get_Character_String() + "Sleepy_Wait_0", 0, 0);
        } else {
            potrait_ani.Play(Get_Character_String() + "Wait_0", 0, 0);
        }
        equip_ani.Play("None", 0, 0);
    }

    /// <summary>
    /// Returns to an idle pose. Blind mode uses the Sleepy_ variants only while Awake_Buff_Count is
    /// at most 0. The tier thresholds are checked _3 first, then _2 and _1, falling back to _0 when
    /// blood is at or above all of them.
    /// </summary>
    public void State_End()
    {
        if (Game_Manager.Is_One_Blood)
        {
            potrait_ani.Play("Baby_Wait", 0, 0);
            return;
        }
        else if (Game_Manager.Is_Blind && Game_Manager.Ins().Awake_Buff_Count <= 0)
        {
            if (Game_Manager.Ins().blood < Define.POTRAIT_3_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Sleepy_Wait_3");
            } else if (Game_Manager.Ins().blood < Define.POTRAIT_2_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Sleepy_Wait_2");
            } else if (Game_Manager.Ins().blood < Define.POTRAIT_1_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Sleepy_Wait_1");
            } else
            {
                potrait_ani.Play(Get_Character_String() + "Sleepy_Wait_0");
            }
        } else
        {
            if (Game_Manager.Ins().blood < Define.POTRAIT_3_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Wait_3");
            } else if (Game_Manager.Ins().blood < Define.POTRAIT_2_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Wait_2");
            } else if (Game_Manager.Ins().blood < Define.POTRAIT_1_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Wait_1");
            } else
            {
                potrait_ani.Play(Get_Character_String() + "Wait_0");
            }

        }
    }

    /// <summary>
    /// Outside one-blood mode, there is no reaction while the shield is above 0. Otherwise the bite
    /// clip uses the same health tiers as State_End.
    /// </summary>
    public void Be_Bite()
    {
        if (Game_Manager.Is_One_Blood)
        {
            potrait_ani.Play("Baby_Be_Bite", 0, 0);
        } else if (Game_Manager.Ins().shield <= 0){
            if (Game_Manager.Ins().blood < Define.POTRAIT_3_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Be_Bite_3", 0, 0);
            } else if (Game_Manager.Ins().blood < Define.POTRAIT_2_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Be_Bite_2", 0, 0);
            } else if (Game_Manager.Ins().blood < Define.POTRAIT_1_HP * Game_Manager.Ins().blood_limit)
            {
                potrait_ani.Play(Get_Character_String() + "Be_Bite_1", 0, 0);
            } else
            {
                potrait_ani.Play(Get_Character_String() + "Be_Bite_0", 0, 0);
            }
        }
    }

    /// <summary>
    /// Acts only outside one-blood mode and only when the skill has a non-empty Potrait_Ani_Key.
    /// The "Closestool" shield plays on the portrait itself and sets has_helmet; other shields play
    /// on the equip_ani overlay, so the face animation keeps running.
    /// </summary>
    public void Shield_Start(Rule.Skill_Data shield_skill)
    {
        if (Game_Manager.Is_One_Blood == false)
        {
            if (shield_skill.Potrait_Ani_Key.Length > 0)
            {
                if (Game_Manager.Is_One_Blood)
                {
                    has_helmet = true;
                    potrait_ani.Play("Baby_" + shield_skill.Potrait_Ani_Key);
                } else if (shield_skill.Index == "Closestool")
                {
                    has_helmet = true;
                    potrait_ani.Play(Get_Character_String() + shield_skill.Potrait_Ani_Key);
                } else {
                    equip_ani.Play(Get_Character_String() + shield_skill.Potrait_Ani_Key);
                }
            }
        }
    }

    /// <summary>
    /// Clears the overlay and helmet flag, then re-picks the idle pose for the current health.
    /// </summary>
    public void Shield_Break()
    {
        has_helmet = false;
        equip_ani.Play("None", 0, 0);
        if (Game_Manager.Is_One_Blood == false)
        {
            State_End();
        } else {
            potrait_ani.Play("Baby_Wait", 0, 0);
        }
    }

    /// <summary>
    /// Behaves exactly like Sleepy_End.
    /// </summary>
    public void Reset_Potrait()
    {
        Sleepy_End();
    }

    public void Sleepy_End()
    {
        if (!has_helmet)
        {
            State_End();
        }
    }

    /// <summary>
    /// Identical to Sleepy_End, because State_End itself chooses between the sleepy and awake
    /// variants.
    /// </summary>
    public void Sleepy_Start()
    {
        if (!has_helmet)
        {
            State_End();
        }
    }

    /// <summary>
    /// A character not matched by the switch gets "Adult_", the same prefix as Father.
    /// </summary>
    string Get_Character_String()
    {
        switch(Game_Data.Ins().Fighting_Character)
        {
            case Define.Character.Father:
                return "Adult_";
            case Define.Character.Mother:
                return "Mother_";
            case Define.Character.Older_Sister:
                return "Sister_";
            case Define.Character.Cat:
                return "Cat_";
        }
        return "Adult_";
    }
}
