/*
 * Holds one entry of a ranking list, either a user row or a hall-of-fame room row, tagged by
 * info_type so a reader knows which reference is filled.
 */
using UnityEngine;

public class RankingListInfo
{
    public WebModels.UserViewItem user_info_item;

    public WebModels.HofRoomItem hof_room_item;

    public enum InfoType
    {
        NORMAL,
        ROOM,
        SUB
    }

    public InfoType info_type;

    public RankingListInfo()
    {
        info_type = InfoType.NORMAL;
    }

    public RankingListInfo(InfoType _info_type)
    {
        info_type = _info_type;
    }

    /// <summary>
    /// Chains to the parameterless constructor, so this entry is tagged NORMAL.
    /// </summary>
    public RankingListInfo(WebModels.UserViewItem _user_info_item) : this()
    {
        user_info_item = _user_info_item;
    }

    public RankingListInfo(WebModels.UserViewItem _user_info_item, InfoType _info_type)
    {
        user_info_item = _user_info_item;
        info_type = _info_type;
    }

    /// <summary>
    /// Room entries are always tagged ROOM and leave the user reference null.
    /// </summary>
    public RankingListInfo(WebModels.HofRoomItem _hof_room_item)
    {
        hof_room_item = _hof_room_item;
        info_type = InfoType.ROOM;
    }
}
