/*
 * Marks ingredients as eager while they are inside this trigger. On entry it also rotates each one
 * over one second to face the zone's forward direction, storing that tween in turnTween. Leaving
 * only clears the eager flag.
 */
using DG.Tweening;
using UnityEngine;

public class EagerZoneScript : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        IngredientScript detectedIngredient = other.GetComponent<IngredientScript>();
        if (detectedIngredient)
        {
            detectedIngredient.SetEager(true);
            detectedIngredient.turnTween = detectedIngredient.cTransform.DORotate(Quaternion.LookRotation(transform.forward, Vector3.up).eulerAngles, 1f);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        IngredientScript detectedIngredient = other.GetComponent<IngredientScript>();
        if (detectedIngredient)
        {
            detectedIngredient.SetEager(false);
        }
    }
}
