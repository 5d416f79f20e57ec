/*
 * Copies Game_Data's gold total into a text label every frame.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class Gold_Bar : MonoBehaviour
{
    [SerializeField]
    private Text gold_txt;

    private void Update()
    {
        gold_txt.text = Game_Data.Ins().Gold.ToString();
    }
}
