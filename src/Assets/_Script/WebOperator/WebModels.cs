// What the ranking server answers (JSON, read with Newtonsoft)
namespace WebModels
{
    /// <summary>
    /// Field names match the JSON keys, so renaming one breaks deserialization.
    /// </summary>
    public class TpBoolResult
    {
        public int affected_row;
    }

    //ms: microseconds of the second
    public class ServerTime
    {
        public int y, m, d, h, i, s, ms;
    }

    //user_status: NOT_EXIST, CHEATED, OK, LESS_THEN_RECORD, PASSWORD_MISMATCH
    public class UserInfoUpdateResponse
    {
        public string user_status;
        public int affected_row;
    }

    public class HofRoomItem
    {
        public int hof_room_id;
        public string start_date;
        public string end_date;
    }

    public class UserViewItem
    {
        public string nickname;
        public string device_id;
        public int order_index;
        public int game_score;
        public int game_killed_num;
        public int game_wave_num;

        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one; this keeps one
        /// for the JSON reader.
        /// </summary>
        public UserViewItem()
        {
        }

        /// <summary>
        /// Copies only the ranking fields; the room id and dates of a HofUserItem are left out.
        /// </summary>
        public UserViewItem(HofUserItem item)
        {
            nickname = item.nickname;
            device_id = item.device_id;
            order_index = item.order_index;
            game_score = item.game_score;
            game_killed_num = item.game_killed_num;
            game_wave_num = item.game_wave_num;
        }
    }

    //an entry of the Hall of Fame: a player and the weekly room he is in
    public class HofUserItem : UserViewItem
    {
        public int hof_room_id;
        public string start_date;
        public string end_date;
    }
}
