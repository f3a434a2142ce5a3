/*
 * Makes an ingredient walk for a set time in the most open direction. InitBehaviour samples eight
 * world directions, turns toward the one whose ray travels farthest and sets behaviourTimer to
 * duration. OnBehaviourUpdate then steers away from nearby obstacles with four side rays and moves
 * forward at speed until behaviourTimer reaches zero. A cut ingredient has its speed scaled by
 * cutBehaviourMultiplier and its turn smoothing divided by it.
 */
using UnityEngine;
using DG.Tweening;

[CreateAssetMenu(fileName = "New WanderBehaviour", menuName = "SkewIt/Behaviours/WanderBehaviour")]
public class WanderBehaviour : AutonomousBehaviour
{
    //Variables
    public float sightDistance = 2f;
    public float frequency;
    public float duration;
    public float speed;
    public LayerMask choiceMask;
    public LayerMask sightMask;
    /// <summary>
    /// Used as the length, in seconds, of the opening turn tween.
    /// </summary>
    public float turnSpeed;
    public float turnSmoothing;

    private Vector3 vectorCache;
    private float bankValue;
    private RaycastHit hitCache;
    public override void InitBehaviour(IngredientScript ingredient)
    {
        base.InitBehaviour(ingredient);
        ingredient.behaviourTimer = duration;
        // Cut ingredients scale speed by cutBehaviourMultiplier; for example speed 2 with
        // multiplier 1.5 gives 3.
        ingredient.armsRenderer.animationSpeed = ingredient.cut ? speed * ingredient.ingredient.cutBehaviourMultiplier : speed;
        ingredient.animator.speed = ingredient.cut ? speed * ingredient.ingredient.cutBehaviourMultiplier : speed;
        vectorCache = ingredient.cTransform.forward;
        // Tests 8 directions 45 degrees apart around world forward, not the ingredient's facing.
        // The longest hit wins and ties keep the lower angle; if no ray reports a positive
        // distance, angleCache stays 0.
        float angleDivisions = 8;
        float angleCache = 0;
        float maxCache = 0;
        for (float i = 0; i < angleDivisions; i++)
        {
            vectorCache = Quaternion.AngleAxis(((360 / angleDivisions) * i), Vector3.up) * Vector3.forward;
            Physics.Raycast(ingredient.cTransform.position, vectorCache, out hitCache, 999f, choiceMask.value, QueryTriggerInteraction.Ignore);
            if (hitCache.distance > maxCache)
            {
                maxCache = hitCache.distance;
                angleCache = (360 / angleDivisions) * i;
            }
        }
        ingredient.turnTween = ingredient.cTransform.DORotate(new Vector3(0, angleCache, 0), turnSpeed, RotateMode.Fast);
    }

    public override void OnBehaviourUpdate(IngredientScript ingredient)
    {
        base.OnBehaviourUpdate(ingredient);
        bankValue = 0;
        // Obstacle rays stay off until behaviourTimer drops below duration minus turnSpeed, so
        // they do not act during the opening turn tween.
        if (ingredient.behaviourTimer < duration - turnSpeed)
        {
            if (Physics.Raycast(ingredient.cTransform.position, (ingredient.cTransform.forward + ingredient.cTransform.right).normalized, out hitCache, sightDistance, choiceMask))
            {
                bankValue += sightDistance - hitCache.distance;
            }
            if (Physics.Raycast(ingredient.cTransform.position, (ingredient.cTransform.forward + ingredient.cTransform.right / 4).normalized, out hitCache, sightDistance, choiceMask))
            {
                bankValue += (sightDistance - hitCache.distance) * 2;
            }
            if (Physics.Raycast(ingredient.cTransform.position, (ingredient.cTransform.forward - ingredient.cTransform.right).normalized, out hitCache, sightDistance, choiceMask))
            {
                bankValue -= sightDistance - hitCache.distance;
            }
            if (Physics.Raycast(ingredient.cTransform.position, (ingredient.cTransform.forward - ingredient.cTransform.right / 4).normalized, out hitCache, sightDistance, choiceMask))
            {
                bankValue -= (sightDistance - hitCache.distance) * 2;
            }
        }
        // Right-side hits make bankValue positive, which gives a negative yaw of bankValue * 10
        // degrees relative to the current rotation. For example, bankValue 1 targets a 10 degree
        // turn to the left.
        ingredient.cTransform.rotation = Utility.SmoothDampQuaternion(ingredient.cTransform.rotation, Quaternion.AngleAxis((-bankValue * 10f), Vector3.up) * ingredient.cTransform.rotation, ref ingredient.rotationVelocity, ingredient.cut? turnSmoothing/ ingredient.ingredient.cutBehaviourMultiplier : turnSmoothing);
        vectorCache = ingredient.cTransform.forward * (ingredient.cut ? speed * ingredient.ingredient.cutBehaviourMultiplier : speed);
        ingredient.rb.velocity = new Vector3(vectorCache.x, ingredient.rb.velocity.y, vectorCache.z);
        // Ends the walk once the timer runs out and restarts the wander clock.
        if (ingredient.behaviourTimer <= 0)
        {
            ingredient.lastWanderTime = Time.time;
            ingredient.StopBehaviour();
        }
    }
}
