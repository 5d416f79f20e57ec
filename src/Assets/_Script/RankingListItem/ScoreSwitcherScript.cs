/*
 * Drives one toggle button that flips the generator between the top and nearby lists. Each switch
 * rewrites the button label and rebinds its click listener, so the next click goes to the other
 * list.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScoreSwitcherScript : MonoBehaviour
{
    public ScoreItemGenerScript score_gener_script;

    public Button switch_button;

    public string top_name = "前50名";
    public string ind_name = "附近50名";
    public string hof_name = "名人堂";

    // Start is called before the first frame update
    void Start()
    {
        // Init must run before the first SetRankingList call. The full refresh then starts with
        // the top list already shown.
        score_gener_script.Init();
        SwitchToTopList();
        score_gener_script.RefreshAllRankingList();
    }

    public void SwitchToTopList()
    {
        score_gener_script.SetRankingList(ScoreItemGenerScript.RankingListType.Top_List);
        score_gener_script.ShowRankingList();
        switch_button.GetComponentInChildren<Text>().text = top_name;


        switch_button.onClick.RemoveAllListeners();
        switch_button.onClick.AddListener(SwitchToNearList);
    }

    public void SwitchToNearList()
    {
        score_gener_script.SetRankingList(ScoreItemGenerScript.RankingListType.Near_List);
        score_gener_script.ShowRankingList();
        switch_button.GetComponentInChildren<Text>().text = ind_name;

        switch_button.onClick.RemoveAllListeners();
        switch_button.onClick.AddListener(SwitchToTopList);
    }
}
