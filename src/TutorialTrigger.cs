/*
 * Any collider entering this trigger sets TutorialManager's triggerEntered, which base step 1
 * waits for.
 */
using UnityEngine;


public class TutorialTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        TutorialManager.Instance.triggerEntered = true;
    }


}
