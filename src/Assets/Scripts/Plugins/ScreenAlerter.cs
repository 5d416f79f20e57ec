/*
 * Base for alert popups, holding the alert panel and its input blocker and giving lazy access to
 * the panel's Animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenAlerterBase : MonoBehaviour
{
    public RectTransform alerter, blocker;

    [HideInInspector] public Animator _animator;
    public Animator animator
    {
        get
        {
            // The lookup runs only while the cache is null, so it repeats on every access if
            // alerter has no Animator.
            if (_animator == null)
            {
                _animator = alerter.GetComponent<Animator>();
                return _animator;
            }
            return _animator;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
