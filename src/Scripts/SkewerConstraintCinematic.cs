/*
 * Replays the entrance of each shown constraint. The constraint jumps to presentedPosition at zero
 * scale and grows to presentedScale. After presentingDuration it flies back to its laid-out spot
 * and to scale one over placingDuration. Inactive displays, the unused ones that DrawConstraints
 * hid, are skipped.
 */
using DG.Tweening;
using UnityEngine;

public class SkewerConstraintCinematic : MonoBehaviour
{
    public static SkewerConstraintCinematic Instance;

    // Where and how big the constraint first shows before it goes to its place
    public Vector2 presentedPosition;
    public float presentedScale;
    public float presentingDuration;
    public float placingDuration;

    void Awake()
    {
        Instance = this;
    }

    // Shows the current constraint in the middle, then places it
    public void PlaceCurrentConstraint()
    {
        foreach (GameObject constraint in SkewerConstraintManager.Instance.constraints)
        {
            if (!constraint.activeSelf)
                continue;

            RectTransform constraintRt = constraint.GetComponent<RectTransform>();
            Vector2 placedPosition = constraintRt.anchoredPosition;

            constraintRt.anchoredPosition = presentedPosition;
            constraintRt.localScale = Vector3.zero;
            // Growth takes only half of presentingDuration, so the icon rests at full size for the
            // other half; OutBack with 1.01 overshoots slightly.
            constraintRt.DOScale(Vector3.one * presentedScale, presentingDuration / 2).SetEase(Ease.OutBack, 1.01f);
            constraintRt.DOAnchorPos(placedPosition, placingDuration).SetDelay(presentingDuration).SetEase(Ease.InOutExpo);
            constraintRt.DOScale(Vector3.one, placingDuration).SetDelay(presentingDuration).SetEase(Ease.InOutExpo);
        }
    }
}
