/*
 * Drives the button that ends the countdown early. Press plays a click when a SoundManager exists
 * and calls SkewerUIManager.SkipTime, but only while usable. Activate pops the button in and makes
 * it usable; HideImmediately turns it off.
 */
using DG.Tweening;
using UnityEngine;

public class SkipButton : MonoBehaviour
{
    public static SkipButton Instance;

    public bool usable = true;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The tutorials present the button themselves
        if (TutorialManager.Instance != null && (TutorialManager.Instance.baseTutorialEnabled || TutorialManager.Instance.timerTutorialEnabled || TutorialManager.Instance.recipeTutorialEnabled))
            HideImmediately();
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack, 1.01f);
        usable = true;
    }

    public void HideImmediately()
    {
        usable = false;
        gameObject.SetActive(false);
    }

    // Called by the "skew it" UI button
    public void Press()
    {
        // HideImmediately clears this flag, so presses do nothing until Activate runs.
        if (!usable)
            return;

        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySound(SoundManager.Instance.menuClick);

        SkewerUIManager.Instance.SkipTime();
    }
}
