/*
 * Handles the ranking tab buttons. Each handler tells the shared generator which list to use and
 * then shows it. It shows the hint text only on the hall-of-fame list and hides it otherwise. The
 * click handlers also play the button sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreSwitchButtonsEvents : MonoBehaviour
{
    //用户排名列表的切换按键发生的动作
    //红色提示文本，目前只有历史记录中用到了，所以还是不要拆出来了
    public RectTransform special_hint_to_hide;

    public ScoreItemGenerScript score_gener_script;

    public SwitchButtonCompoScript switch_button_compo;

    /// <summary>
    /// Guarded by the generator's inited flag, so repeated calls run Init only once.
    /// </summary>
    public void ScoreInitializer()
    {
        if (!score_gener_script.inited)
        {
            Debug.Log("重要组件刷新");
            score_gener_script.Init();
        }
    }


    public void TopListButtonClick()
    {
        score_gener_script.SetRankingList(ScoreItemGenerScript.RankingListType.Top_List);
        score_gener_script.ShowRankingList();
        special_hint_to_hide.gameObject.SetActive(false);

        Audio_Manager.Ins().play_se("SE_Btn");
    }

    /// <summary>
    /// Selects the top list without the button sound. It first applies the switch component's
    /// effect to its first button so the tab highlight matches the list shown.
    /// </summary>
    public void TopListButtonClickSilent()
    {
        switch_button_compo.ButtonEffect(switch_button_compo.buttons[0]);
        score_gener_script.SetRankingList(ScoreItemGenerScript.RankingListType.Top_List);
        score_gener_script.ShowRankingList();
        special_hint_to_hide.gameObject.SetActive(false);
    }

    public void NearListButtonClick()
    {
        score_gener_script.SetRankingList(ScoreItemGenerScript.RankingListType.Near_List);
        score_gener_script.ShowRankingList();
        special_hint_to_hide.gameObject.SetActive(false);

        Audio_Manager.Ins().play_se("SE_Btn");
    }


    public void HofListButtonClick()
    {
        score_gener_script.SetRankingList(ScoreItemGenerScript.RankingListType.Hof_List);
        score_gener_script.ShowRankingList();
        special_hint_to_hide.gameObject.SetActive(true);

        Audio_Manager.Ins().play_se("SE_Btn");
    }

}
