/*
 * Effect_End passes the end of the coin effect on to the linked Chest_Pop by calling its
 * Coin_Effect_End.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class Gold_Coins : MonoBehaviour
{
    [SerializeField]
    private Chest_Pop chest_pop;

    public void Effect_End()
    {
        chest_pop.Coin_Effect_End();
    }
}
