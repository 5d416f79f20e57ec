/*
 * Relays State_End calls on this object to the serialized Potrait_Mgr.
 */
using UnityEngine;

public class Potrait_Ani : MonoBehaviour
{
    [SerializeField]
    private Potrait_Mgr pm;

    public void State_End()
    {
        pm.State_End();
    }
}
