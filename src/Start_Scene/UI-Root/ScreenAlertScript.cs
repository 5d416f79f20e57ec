/*
 * Nickname popup that validates input like NickNameAlerterScript but only stores an accepted name
 * in Game_Data without saving it, and it has no blocker. Start looks up the Animator on alerter,
 * so animator stays null until Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ScreenAlertScript : MonoBehaviour
{
    public RectTransform alerter;
    public Button canceler;
    public Button confirmer;
    public InputField input_field;
    [HideInInspector] public Animator animator;

    void Start()
    {
        animator = alerter.GetComponent<Animator>();
        canceler.onClick.AddListener(() =>
        {
            animator.SetTrigger("AlertEnd");
        });
        confirmer.onClick.AddListener(() =>
        {
            // The text is filtered first. Empty or CheckStrMatch-failing text restores the stored
            // nickname and shows a tip. No confirm branch triggers "AlertEnd"; only the cancel
            // button does.
            input_field.text = SensitiveFilter.uniq.Filter(input_field.text);
            if (string.IsNullOrEmpty(input_field.text))
            {
                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Nickname_Hint_Not_Empty"));
                input_field.text = Game_Data.Ins().Nick_Name;
            }
            else if (!SensitiveFilter.CheckStrMatch(input_field.text))
            {
                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Nickname_Hint_Illegal"));
                input_field.text = Game_Data.Ins().Nick_Name;
            }
            else
            {
                Game_Data.Ins().Nick_Name = input_field.text;
                Start_UI_Root.Ins().rankingList();
            }
            Game_Data.Ins().Register_Data_Changed = true;
        });
    }
}
