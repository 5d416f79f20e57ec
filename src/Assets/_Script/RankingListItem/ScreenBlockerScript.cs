/*
 * Each frame, works out whether any ranking data is still loading. It passes the result to the
 * blocker panel's animator as the is_refreshing bool.
 */
using DG.Tweening;
using UnityEngine;

public class ScreenBlockerScript : MonoBehaviour
{
    //手动设置激活屏幕阻塞器的布尔值动画器
    //请注意阻塞器虽然是挡住排行榜的UI,但是从逻辑上讲阻塞的是生成器的弹簧数值善后！
    public RectTransform block_panel;

    //blicker动画器
    private Animator animator;

    //需要检查的生成器
    public ScoreItemGenerScript score_gener;
    public RankingListManagerScript ranking_mann;

    // Start is called before the first frame update
    void Start()
    {
        animator = block_panel.GetComponent<Animator>();
    }

    public void PanelActive()
    {
    }

    /// <summary>
    /// Does nothing until Start has found an Animator on the panel.
    /// </summary>
    public void PanelParam(bool is_refreshing)
    {
        if (animator != null)
        {
            animator.SetBool("is_refreshing", is_refreshing);
        }
    }

    public void PanelDeactive()
    {
    }

    void Update()
    {
        bool _is_refreshing = false;
        // True if any list's refreshing flag is set or user info is refreshing. For example, flags
        // {false, true} give true.
        if (score_gener.ranking_list_refreshing_flag != null)
        {
            foreach (var item in score_gener.ranking_list_refreshing_flag.Values)
            {
                _is_refreshing = _is_refreshing || item;
            }
            _is_refreshing = _is_refreshing || ranking_mann.is_refreshing_user_info;
        }
        else
        {
            //生成器还没启动，那么也应该显示等待屏蔽器
            _is_refreshing = true;
        }
        PanelParam(_is_refreshing);
    }
}
