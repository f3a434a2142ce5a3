/*
 * Pairs an ingredient with the nearest eligible ingredient that is not above it and holds the two
 * in a hug. CanStart picks the partner, marks both as hugged, links them through hugger and stops
 * the partner's own behaviour. OnBehaviourUpdate pulls the hugger toward the partner and turns it
 * to face them, while a non-resilient partner is pushed sideways, pulled back and turned toward
 * the hugger. OnBehaviourLateUpdate draws the arm lines between them. The hug lasts until the
 * partner is gone or its hugged flag is cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// HugBehavior makes 2 ingredients hugging each other at distance and stopping them from doing anything else.
/// </summary>
[CreateAssetMenu(fileName = "New HugBehaviour", menuName = "SkewIt/Behaviours/HugBehaviour")]
public class HugBehaviour : AutonomousBehaviour
{
    //Variables
    public float frequency;
    /// <summary>
    /// Search radius used by CanStart, compared in 3D.
    /// </summary>
    public float hugDistance;
    public float turnSpeed;
    /// <summary>
    /// Force applied each update toward the partner; the partner's sideways push uses 80 percent of
    /// it.
    /// </summary>
    public float hugForce;
    
    private List<Transform> validTransforms;
    private HugBehaviourVariables variables;
    private Vector3 vectorCache;
    /// <summary>
    /// Does not call the base InitBehaviour. It marks the ingredient as in a behaviour, plays
    /// stateName unless it is "none", switches off armsRenderer.active, and stamps
    /// lastBehaviourTime.
    /// </summary>
    public override void InitBehaviour(IngredientScript ingredient)
    {
        ingredient.inBehaviour = true;
        if(!string.Equals(stateName, "none"))
        {
            ingredient.animator.CrossFade(stateName, 0.1f);
        }
        ingredient.armsRenderer.active = false;
        ingredient.lastBehaviourTime = Time.time;
        ingredient.loveFX.Play();
    }
    public override void OnBehaviourUpdate(IngredientScript ingredient)
    {
        base.OnBehaviourUpdate(ingredient);
        variables = (HugBehaviourVariables)ingredient.behaviourVariables;
        // Ends when the partner has been destroyed or released, and restarts both cooldown clocks.
        if(variables.huggedIngredient == null || !variables.huggedIngredient.hugged)
        {
            ingredient.StopBehaviour();
            ingredient.lastBehaviourTime = Time.time;
            ingredient.lastWanderTime = Time.time;
            return;
        }
        // Aims at the partner's x and z at the hugger's own height, so the pull acts horizontally.
        ingredient.rb.AddForce((new Vector3(variables.huggedIngredient.cTransform.position.x, ingredient.cTransform.position.y, variables.huggedIngredient.cTransform.position.z) - ingredient.rb.position).normalized * hugForce);
        // Slerps by a fixed 0.2 of the remaining angle on each call.
        ingredient.cTransform.rotation = Quaternion.Slerp(
            ingredient.cTransform.rotation,
            Quaternion.LookRotation(new Vector3(variables.huggedIngredient.cTransform.position.x, ingredient.cTransform.position.y, variables.huggedIngredient.cTransform.position.z) - ingredient.cTransform.position, Vector3.up),
            0.2f);
        // A resilient partner is neither moved nor turned; only the hugger clings to it.
        if (variables.huggedIngredient.ingredient.resilient)
        {
            return;
        }
        // The partner gets a sideways push along its own right axis plus a pull toward the hugger,
        // and turns to face it.
        variables.huggedIngredient.rb.AddForce(variables.huggedIngredient.cTransform.right * hugForce * 0.8f);
        variables.huggedIngredient.cTransform.rotation = Quaternion.Slerp(variables.huggedIngredient.cTransform.rotation,
        Quaternion.LookRotation(ingredient.cTransform.position - new Vector3(variables.huggedIngredient.cTransform.position.x, ingredient.cTransform.position.y, variables.huggedIngredient.cTransform.position.z), Vector3.up),
        0.2f);
        variables.huggedIngredient.rb.AddForce((ingredient.cTransform.position - new Vector3(variables.huggedIngredient.cTransform.position.x, ingredient.cTransform.position.y, variables.huggedIngredient.cTransform.position.z)).normalized * hugForce);
    }
    public override void OnBehaviourLateUpdate(IngredientScript ingredient)
    {
        base.OnBehaviourLateUpdate(ingredient);
        variables = (HugBehaviourVariables)ingredient.behaviourVariables;
        // Crosses the arms: the hugger's left arm reaches the partner's right attach point nudged
        // 0.1 along the partner's right axis, and its right arm reaches the partner's left point
        // nudged 0.1 the other way.
        ingredient.armsRenderer.RenderArm(ingredient.armsRenderer.lineRendererLeft,
            ingredient.armsRenderer.cTransform.TransformPoint(ingredient.armsRenderer.leftArmAttachPoint), 
            variables.huggedIngredient.armsRenderer.cTransform.TransformPoint(variables.huggedIngredient.armsRenderer.rightArmAttachPoint) + variables.huggedIngredient.armsRenderer.cTransform.right * 0.1f);
        ingredient.armsRenderer.RenderArm(ingredient.armsRenderer.lineRendererRight,
            ingredient.armsRenderer.cTransform.TransformPoint(ingredient.armsRenderer.rightArmAttachPoint), 
            variables.huggedIngredient.armsRenderer.cTransform.TransformPoint(variables.huggedIngredient.armsRenderer.leftArmAttachPoint) + variables.huggedIngredient.armsRenderer.cTransform.right * -0.1f);
        // A resilient partner keeps its own arms; otherwise its arms are drawn back to the hugger
        // in the same crossed way.
        if (variables.huggedIngredient.ingredient.resilient)
        {
            return;
        }
        variables.huggedIngredient.armsRenderer.RenderArm(variables.huggedIngredient.armsRenderer.lineRendererLeft,
            variables.huggedIngredient.armsRenderer.cTransform.TransformPoint(variables.huggedIngredient.armsRenderer.leftArmAttachPoint), 
            ingredient.armsRenderer.cTransform.TransformPoint(ingredient.armsRenderer.rightArmAttachPoint) + ingredient.armsRenderer.cTransform.right * 0.1f);
        variables.huggedIngredient.armsRenderer.RenderArm(variables.huggedIngredient.armsRenderer.lineRendererRight,
            variables.huggedIngredient.armsRenderer.cTransform.TransformPoint(variables.huggedIngredient.armsRenderer.rightArmAttachPoint),
            ingredient.armsRenderer.cTransform.TransformPoint(ingredient.armsRenderer.leftArmAttachPoint) + ingredient.armsRenderer.cTransform.right * -0.1f);
    }
    /// <summary>
    /// Returns false for 3 seconds after spawn and until frequency seconds have passed since
    /// lastBehaviourTime.
    /// </summary>
    public override bool CanStart(IngredientScript ingredient)
    {
        //Avoid instant behavior
        if (Time.time - ingredient.spawnTime < 3)
        {
            return false;
        }
        if (Time.time < ingredient.lastBehaviourTime + frequency)
        {
            return false;
        }
        validTransforms = new List<Transform>();
        for (int j = 0; j < GameManager.Instance.ingredients.Count; j++)
        {
            if (GameManager.Instance.ingredients[j] == null || GameManager.Instance.ingredients[j] == ingredient)
            {
                continue;
            }
            // Skips partners that are frozen, held, charmed, already hugged or resilient, and any
            // standing higher than this ingredient.
            if (GameManager.Instance.ingredients[j].frozen || GameManager.Instance.ingredients[j].held || GameManager.Instance.ingredients[j].charmed || GameManager.Instance.ingredients[j].hugged || GameManager.Instance.ingredients[j].ingredient.resilient)
            {
                continue;
            }
            if (GameManager.Instance.ingredients[j].cTransform.position.y > ingredient.cTransform.position.y)
            {
                continue;
            }
            // Inclusive 3D range check; for example hugDistance 2 accepts squared distances up to
            // 4.
            if ((GameManager.Instance.ingredients[j].cTransform.position - ingredient.cTransform.position).sqrMagnitude > hugDistance * hugDistance)
            {
                continue;
            }
            validTransforms.Add(GameManager.Instance.ingredients[j].cTransform);
        }

        if(validTransforms.Count == 0)
        {
            return false;
        }

        // Picks the nearest candidate, and on a tie keeps the earliest in list order.
        Transform closestTransform = validTransforms[0];
        float closestDistanceSqr = (closestTransform.position - ingredient.cTransform.position).sqrMagnitude;
        for (int i = 0; i < validTransforms.Count; i++)
        {
            if((validTransforms[i].position - ingredient.cTransform.position).sqrMagnitude < closestDistanceSqr)
            {
                closestTransform = validTransforms[i];
                closestDistanceSqr = (validTransforms[i].position - ingredient.cTransform.position).sqrMagnitude;
            }
        }
        variables = new HugBehaviourVariables();
        variables.huggedIngredient = closestTransform.GetComponent<IngredientScript>();
        // Takes control of the partner: stops its behaviour, switches off its arms animation,
        // cancels its horizontal velocity while keeping vertical motion, links it back to this
        // hugger and kills its turn tween.
        if (!variables.huggedIngredient.ingredient.resilient)
        {
            variables.huggedIngredient.StopBehaviour();
            variables.huggedIngredient.armsRenderer.active = false;
            variables.huggedIngredient.rb.velocity = new Vector3(0, variables.huggedIngredient.rb.velocity.y, 0);
            variables.huggedIngredient.hugger = ingredient;
            variables.huggedIngredient.turnTween.Kill();
        }
        variables.huggedIngredient.loveFX.Play();
        // Both flags are set, so neither ingredient passes another hug search, and hugger links
        // each one to the other.
        variables.huggedIngredient.hugged = true;
        ingredient.hugged = true;
        ingredient.hugger = variables.huggedIngredient;
        ingredient.turnTween.Kill();
        ingredient.behaviourVariables = variables;
        return true;

    }
}
/// <summary>
/// Per-hug state that holds the partner.
/// </summary>
public class HugBehaviourVariables : BehaviourVariables
{
    public IngredientScript huggedIngredient;
}
