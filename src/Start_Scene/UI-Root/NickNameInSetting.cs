/*
 * Shows the saved nickname in a settings input field and, when editing ends, runs the text through
 * the filter and the name check. Empty or invalid text shows a localized tip and restores the
 * stored name, while valid text becomes the nickname and the game is saved.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class NickNameInSetting : MonoBehaviour
{
    public InputField input_field;

    // Use this for initialization
    void Start()
    {
        input_field.text = Game_Data.Ins().Nick_Name;
        input_field.onEndEdit.AddListener((string text) =>
        {
            input_field.text = SensitiveFilter.uniq.Filter(text);
            // Set before the checks, so it is raised even when the edit is rejected.
            Game_Data.Ins().Register_Data_Changed = true;
            if (string.IsNullOrEmpty(input_field.text))
            {
                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Nickname_Hint_Sugg_Not_Empty"));
                input_field.text = Game_Data.Ins().Nick_Name;
            }
            else if(!SensitiveFilter.CheckStrMatch(input_field.text))
            {
                Start_UI_Root.Ins().Show_Float_Tip(LocalizationManager.GetTermTranslation("UI_Nickname_Hint_Illegal"));
                input_field.text = Game_Data.Ins().Nick_Name;
            }
            else
            {
                Game_Data.Ins().Nick_Name = input_field.text;
                Save_Load_Manager.Ins().Save_Game();
            }
        });
    }
    
    // Update is called once per frame
    void Update()
    {

    }
}
