/*
 * Opens an animated alert over a blocker. OnClick plays "Alert" and enables the blocker; the
 * cancel button plays "AlertEnd" and disables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoviceAlerterScript : ScreenAlerterBase
{
    public Button canceler, confirmer;
    // Use this for initialization
    void Start()
    {
        // Listeners are attached once in Start, so both buttons must be assigned before then.
        canceler.onClick.AddListener(() => 
        {
            animator.SetTrigger("AlertEnd");
            blocker.gameObject.SetActive( false );
        });
        confirmer.onClick.AddListener(() =>
        {
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClick()
    {
        animator.SetTrigger("Alert");
        blocker.gameObject.SetActive( true );
    }
}
