/*
 * Holds the room and time text fields of one hall-of-fame row.
 */
using UnityEngine;
using UnityEngine.UI;

public class HofRoomItemAssembler : MonoBehaviour
{ 
    public Text room_text;

    public Text time_text;
}
