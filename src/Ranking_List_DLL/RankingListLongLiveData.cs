/*
 * Holds ranking data for the whole session in one lazily created instance, keyed by ranking type,
 * with a server-time estimate and status flags.
 */
using System;
using System.Collections.Generic;

public class RankingListLongLiveData
{
    private static RankingListLongLiveData _uniq;
    public Dictionary<ScoreItemGenerScript.RankingListType, List<RankingListInfo>> ranking_list_data_dict;
    
    public bool is_tp_got;
    public bool tp_param;
    
    /// <summary>
    /// Meaningful only once is_curr_time_got is true; TimeGetterScript sets it and CountDownTimer
    /// advances it.
    /// </summary>
    public DateTime curr_time_evaluate;
    public bool is_curr_time_got;
    
    public bool can_refresh_by_user = true;
    public static RankingListLongLiveData a_uniq
    {
        get
        {
            // Created on first access, after which every caller shares this instance.
            if (_uniq == null)
                _uniq = new RankingListLongLiveData();
            return _uniq;
        }
    }
    public RankingListLongLiveData()
    {
        this.ranking_list_data_dict = new Dictionary<ScoreItemGenerScript.RankingListType, List<RankingListInfo>>();
    }
}
