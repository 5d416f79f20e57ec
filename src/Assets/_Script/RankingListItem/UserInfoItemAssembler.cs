/*
 * Holds the text and image parts of one user row in the ranking list, for the list generator to
 * fill in.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UserInfoItemAssembler : MonoBehaviour
{
    //信息预制体需要的东西
    //必须绑定名称！
    public Text name_text;

    //名次文本
    public Text order_text;

    public Text score_text;

    public Text kill_num_text;

    public Text country_or_region_text;

    public Text wave_num_text;

    public Image bg;

    public Image medal_image;

    public Image bar_image;
}
