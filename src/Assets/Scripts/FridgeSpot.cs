/*
 * Holds at most one frozen ingredient. The first IngredientScript to enter the trigger is stopped,
 * shrunk, tinted, made kinematic and linked back through currentSpot. LateUpdate then pulls it
 * onto the spot every frame. ResetIngredient restores its visuals but leaves it assigned here.
 */
using DG.Tweening;
using UnityEngine;

public class FridgeSpot : MonoBehaviour
{
    public IngredientScript currentIngredient;

    Transform cTransform;

    IngredientScript ingredientCache;
    Vector3 ingredientVelocity;

    private void Start()
    {
        cTransform = transform;
    }

    private void OnTriggerEnter(Collider other)
    {
        // An occupied spot ignores every later trigger.
        if (currentIngredient != null)
            return;
        ingredientCache = other.GetComponent<IngredientScript>();
        if (ingredientCache == null)
            return;
        currentIngredient = ingredientCache;
        currentIngredient.rotateTween.Kill();
        currentIngredient.StopBehaviour();
        currentIngredient.frozen = true;
        SoundManager.Instance.PlaySound(SoundManager.Instance.freezing);
        currentIngredient.cTransform.DOScale(0.7f, 0.2f).SetEase(Ease.OutBack);
        currentIngredient.mat.DOColor(new Color(0.8f, 0.91f, 0.96f), 0.2f);
        // Made kinematic so physics no longer fights the positioning done in LateUpdate.
        currentIngredient.rb.isKinematic = true;
        currentIngredient.currentSpot = this;
        // Restarts the ice effect from time zero, so each freeze plays it from the beginning.
        currentIngredient.iceFX.Simulate(0, true, true);
        currentIngredient.iceFX.Play();
    }

    public void ResetIngredient()
    {
        // Requires an ingredient on the spot; advances the ice effect 300 seconds in one step.
        currentIngredient.iceFX.Simulate(300, true, true);
        currentIngredient.iceFX.Play();
        currentIngredient.mat.DOColor(Color.white, 0.5f);
        currentIngredient.cTransform.DOScale(1.2f, 0.2f).SetEase(Ease.OutBack);
    }

    private void LateUpdate()
    {
        if(currentIngredient == null)
            return;
        // The 0.01 s smooth time makes the ingredient reach the spot almost at once.
        currentIngredient.cTransform.position = Vector3.SmoothDamp(currentIngredient.cTransform.position, cTransform.position, ref ingredientVelocity, 0.01f);
    }
}
