/*
 * Base behaviour for tappable menu objects: a click sound when a SoundManager exists, plus shrink
 * and grow tweens that also toggle canActivate.
 */
using UnityEngine;
using DG.Tweening;

public class MenuButton : MonoBehaviour {

    public bool canActivate = true;

    public virtual void Activate() {
        // PlaySound
        if (SoundManager.Instance != null) {
            SoundManager.Instance.PlaySound(SoundManager.Instance.menuClick);
        }

        Shrink();
    }

    public void Shrink() {
        // Scales to zero with an InBack ease and marks the button inactive; Grow restores scale 1
        // and reactivates it.
        transform.DOScale(0, 0.4f).SetEase(Ease.InBack);
        canActivate = false;
    }

    public void Grow() {
        transform.DOScale(1, 0.4f);
        canActivate = true;
    }
}
