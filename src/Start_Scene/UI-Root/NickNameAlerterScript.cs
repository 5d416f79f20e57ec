/*
 * Nickname edit popup: OnClick plays the "Alert" animation and shows the blocker, and the buttons
 * wired in Start either close the popup or validate and store a new name. The animator and blocker
 * come from ScreenAlerterBase.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class NickNameAlerterScript : ScreenAlerterBase
{
    public Button canceler;
    public Button confirmer;
    public InputField input_field;

    void Start()
    {
        canceler.onClick.AddListener(() =>
        {
            animator.SetTrigger("AlertEnd");
            blocker.gameObject.SetActive(false);
        });
        confirmer.onClick.AddListener(() =>
        {
            // The name is filtered before it is checked. An empty result, or one failing
            // CheckStrMatch, shows a tip and restores the stored name. A valid name is saved
            // through Save_Load_Manager, and the blocker is hidden before the ranking list
            // refreshes.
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
                Save_Load_Manager.Ins().Save_Game();
                blocker.gameObject.SetActive(false);
                Start_UI_Root.Ins().rankingList();
            }
            // Set after every confirm, including rejected ones.
            Game_Data.Ins().Register_Data_Changed = true;
        });
    }

    public void OnClick()
    {
        animator.SetTrigger("Alert");
        blocker.gameObject.SetActive(true);
    }
}
