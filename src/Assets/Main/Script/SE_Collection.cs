/*
 * A data-only component that maps a sound type to its audio clips.
 */
using System.Collections.Generic;
using UnityEngine;

public class SE_Collection : MonoBehaviour
{
    public Define.SE_Type type;
    public List<AudioClip> se_list;
}
