/*
 * Mirrors one slot of Game_Manager.skill_list as a button. Init caches the slot's skill and sets
 * its images, Update redraws the cooldown cover and remaining count every frame, and Click asks
 * Game_Manager to use the slot.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具按钮状态控制器
/// </summary>
public class Skill_Btn : MonoBehaviour
{
    [SerializeField] private Text amount_txt;
    /// <summary>
    /// Index into Game_Manager.skill_list, set in the inspector.
    /// </summary>
    [SerializeField] private int skill_id;

    #region Inspector 
    [SerializeField] private Image cover;
    [SerializeField] private Image rank;
    [SerializeField] private Image icon;
    [SerializeField] private Image type_img;        // 道具类型的图标
    #endregion 

    /// <summary>
    /// Cached by Init; if the slot is later replaced, Init must run again for the button to follow
    /// the new skill.
    /// </summary>
    private Skill skill;
    private string skill_key;

    private void Update ()
    {
        if( skill != null )
        {
            // 根据 Skill 的剩余数量 和 Timer 刷新 图标
            int amount = skill.equip_count;
            // The cover is full when out of charges, otherwise CD_Timer / Use_Delay; for example,
            // 1 left of a 4 s delay gives 0.25. A delay of 0 skips the division and shows no
            // cover.
            if (amount <= 0 )
            {
                cover.fillAmount = 1;
            }
            else if (skill.skill_data.Use_Delay > 0)
            {
                cover.fillAmount = skill.CD_Timer / skill.skill_data.Use_Delay;
            }
            else 
            {
                cover.fillAmount = 0;
            }
            amount_txt.text = amount.ToString ();
        }
    }

    public void Init ()
    {
        skill = Game_Manager.Ins().skill_list[skill_id];
        // An empty slot hides the button, and Update then has nothing to draw.
        if( skill == null )
        {
            // 没有则不显示该按钮
            gameObject.SetActive (false);
            return;
        }
        gameObject.SetActive (true);
        skill_key = skill.skill_data.Index;
        // 根据剩余数量设置遮盖物
        if (skill.equip_count <= 0)
        {
            cover.fillAmount = 1;
        }
        else 
        {
            cover.fillAmount = 0;
        }
        amount_txt.text = skill.equip_count.ToString ();

        // 设置图片
        rank.sprite = Texture_Manager.Ins().Skill_Rank [0];
        icon.sprite = Texture_Manager.Ins().Skill_Icon [skill.skill_data.UI_Key];
        type_img.sprite = Texture_Manager.Ins().Skill_Type_Icon [(int)skill.skill_data.Item_Type];
    }

    // 点击使用道具
    public void Click ()
    {
        Game_Manager.Ins().Do_Skill (skill_id);
    }
}
