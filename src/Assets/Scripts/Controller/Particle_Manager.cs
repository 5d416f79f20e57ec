/*
 * Plays or stops two groups of particle systems on request. Awake stores the latest instance as
 * the singleton, and Start stops every system in both lists. After that, each Show method plays
 * its own group.
 */
using System.Collections.Generic;
using UnityEngine;

public class Particle_Manager : MonoBehaviour
{
    //单例
    private static Particle_Manager instance;
    /// <summary>
    /// Returns null until some instance has run Awake.
    /// </summary>
    public static Particle_Manager Ins() { return instance; }

    [SerializeField]
    private List<ParticleSystem> scent_bag;
    [SerializeField]
    private List<ParticleSystem> cold_wind;

    void Awake()
    {
        //设置单例
        instance = this;
    }

    private void Start()
    {
        foreach (ParticleSystem sp in scent_bag)
        {
            sp.Stop();
        }
        foreach (ParticleSystem sp in cold_wind)
        {
            sp.Stop();
        }
    }

    public void Show_Scent_Bag()
    {
        foreach (ParticleSystem sp in scent_bag)
        {
            sp.Play();
        }
    }

    public void Show_Cold_Wind()
    {
        foreach (ParticleSystem sp in cold_wind)
        {
            sp.Play();
        }
    }
}
