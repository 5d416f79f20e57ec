/*
 * Plays the sound effect keyed by SE_key through Audio_Manager.
 */
using UnityEngine;

public class Btn_SE : MonoBehaviour
{
	public string SE_key = "SE_Btn";

	public void Play_SE()
	{
		Audio_Manager.Ins().play_se(SE_key);
	}
}
