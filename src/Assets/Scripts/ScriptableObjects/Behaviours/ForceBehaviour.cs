/*
 * Drives an ingredient toward or away from a target according to a list of rules. CanStart scans
 * the rules in order, picks the closest matching ingredient, transformation point or activable
 * point, and stores the rule and target in a new ForceBehaviourVariables on the ingredient.
 * InitBehaviour then sets animation speed and particles from that rule. OnBehaviourUpdate steers
 * and moves the ingredient each frame until the target is gone or the desired distance is crossed.
 * Per-ingredient state lives in ingredient.behaviourVariables, because the fields on this asset
 * are overwritten by whichever ingredient used them last.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// ForceBehavior makes an ingredient approach/avoid another ingredient/activation/transformation with speed & turn speed customizable 
/// </summary>
[CreateAssetMenu(fileName = "New ForceBehaviour", menuName = "SkewIt/Behaviours/ForceBehaviour")]
public class ForceBehaviour : AutonomousBehaviour
{
    /// <summary>
    /// CanStart checks these in list order, and the first rule that finds at least one candidate
    /// wins, so earlier entries take priority.
    /// </summary>
    public List<ForceRule> rules = new List<ForceRule>();
    /// <summary>
    /// Length of the four obstacle-sensing rays cast each update; a hit closer to the ingredient
    /// adds more to the steering offset.
    /// </summary>
    public float sightDistance;
    public LayerMask obstacleMask;
    /// <summary>
    /// When set, reaching an Approach goal tweens the ingredient to the fixed world rotation (-20,
    /// 180, 0) over 1.5 seconds.
    /// </summary>
    public bool lookAtCameraOnGoalReach;

    //Variables
    private ForceBehaviourVariables variables;
    /// <summary>
    /// Scratch fields reused across calls and ingredients; nothing in them is meant to carry over
    /// from one call to the next.
    /// </summary>
    private Vector3 vectorCache;
    private RaycastHit hitCache;
    private float bankValue;
    private List<Transform> validTransforms;
    private Transform closestTransform;
    private float closestDistanceSqr;

    /// <summary>
    /// Expects CanStart to have just returned true, since it casts behaviourVariables to
    /// ForceBehaviourVariables and reads currentRule from it.
    /// </summary>
    public override void InitBehaviour(IngredientScript ingredient)
    {
        base.InitBehaviour(ingredient);
        variables = (ForceBehaviourVariables)ingredient.behaviourVariables;
        // With useWanderSpeed the speed comes from the ingredient's wander behaviour instead of
        // the rule. The same value sets the animator and the arms animation speed, and
        // OnBehaviourUpdate reuses it for movement.
        ingredient.animator.speed = variables.currentRule.useWanderSpeed? ingredient.ingredient.wanderBehaviour.speed : variables.currentRule.speed;
        ingredient.armsRenderer.animationSpeed = variables.currentRule.useWanderSpeed? ingredient.ingredient.wanderBehaviour.speed : variables.currentRule.speed;
        if (variables.currentRule.playParticles)
        {
            // None plays nothing; Stress and Crying play the matching effect together with its
            // child systems.
            switch (variables.currentRule.particleType)
            {
                case ForceParticle.None:
                    break;
                case ForceParticle.Stress:
                    ingredient.stressFX.Play(true);
                    break;
                case ForceParticle.Crying:
                    ingredient.cryFX.Play(true);
                    break;
            }
        }
        
    }
    /// <summary>
    /// Reads the variables back from the ingredient each frame, since the field on this asset may
    /// hold another ingredient's state.
    /// </summary>
    public override void OnBehaviourUpdate(IngredientScript ingredient)
    {
        base.OnBehaviourUpdate(ingredient);
        variables = (ForceBehaviourVariables)ingredient.behaviourVariables;
        // A missing target ends the behaviour at once and restarts the behaviour cooldown clock.
        if(variables.target == null)
        {
            ingredient.lastBehaviourTime = Time.time;
            ingredient.StopBehaviour();
            return;
        }

        // Four rays fan out ahead: two to the right (45 degrees and about 14 degrees off forward)
        // add to bankValue, and two to the left subtract. Each hit adds sightDistance minus the
        // hit distance, doubled for the shallow rays. Example: sightDistance 3, the shallow right
        // ray hits at 2 and the others miss, so bankValue = (3 - 2) * 2 = 2.
        bankValue = 0;
        if (Physics.Raycast(ingredient.cTransform.position, (ingredient.cTransform.forward + ingredient.cTransform.right).normalized, out hitCache, sightDistance, obstacleMask))
        {
            bankValue += sightDistance - hitCache.distance;
        }
        if (Physics.Raycast(ingredient.cTransform.position, (ingredient.cTransform.forward + ingredient.cTransform.right / 4).normalized, out hitCache, sightDistance, obstacleMask))
        {
            bankValue += (sightDistance - hitCache.distance) * 2;
        }
        if (Physics.Raycast(ingredient.cTransform.position, (ingredient.cTransform.forward - ingredient.cTransform.right).normalized, out hitCache, sightDistance, obstacleMask))
        {
            bankValue -= sightDistance - hitCache.distance;
        }
        if (Physics.Raycast(ingredient.cTransform.position, (ingredient.cTransform.forward - ingredient.cTransform.right / 4).normalized, out hitCache, sightDistance, obstacleMask))
        {
            bankValue -= (sightDistance - hitCache.distance) * 2;
        }
        // The desired heading is the flattened direction to the target for Approach, or away from
        // it for Avoid, turned about the up axis by bankValue * 40 degrees with the sign flipped
        // for Avoid. Continuing the example, bankValue 2 gives an 80 degree offset for Approach
        // and -80 for Avoid. SmoothDampQuaternion eases toward it using the ingredient's
        // rotationVelocity and the rule's turnSpeed.
        ingredient.cTransform.rotation =
            Utility.SmoothDampQuaternion(ingredient.cTransform.rotation,
                Quaternion.AngleAxis(bankValue * 40f * (variables.currentRule.state == ForceState.Avoid ? -1 : 1), Vector3.up) *
                Quaternion.LookRotation(variables.currentRule.state == ForceState.Avoid ? ingredient.cTransform.position - new Vector3(variables.target.position.x, ingredient.cTransform.position.y, variables.target.position.z) : new Vector3(variables.target.position.x, ingredient.cTransform.position.y, variables.target.position.z) - ingredient.cTransform.position, Vector3.up),
                ref ingredient.rotationVelocity, variables.currentRule.turnSpeed);

        // Moves along the current facing, not straight at the target, so steering comes only from
        // the rotation above. The vertical velocity is kept so that existing motion such as
        // falling is not overwritten.
        vectorCache = ingredient.cTransform.forward * (variables.currentRule.useWanderSpeed? ingredient.ingredient.wanderBehaviour.speed : variables.currentRule.speed);
        ingredient.rb.velocity = new Vector3(vectorCache.x, ingredient.rb.velocity.y, vectorCache.z);

        switch (variables.currentRule.state)
        {
            // Approach ends once the horizontal distance to the target is strictly less than
            // desiredDistance; it also restarts the wander clock.
            case ForceState.Approach:
                if ((new Vector3(variables.target.position.x, ingredient.cTransform.position.y, variables.target.position.z) - ingredient.cTransform.position).sqrMagnitude < variables.currentRule.desiredDistance * variables.currentRule.desiredDistance)
                {
                    if (lookAtCameraOnGoalReach)
                    {
                        ingredient.turnTween = ingredient.cTransform.DORotate(new Vector3(-20, 180, 0), 1.5f, RotateMode.Fast);
                    }
                    ingredient.lastBehaviourTime = Time.time;
                    ingredient.lastWanderTime = Time.time;
                    ingredient.StopBehaviour();
                }
                break;
            // Avoid ends once the horizontal distance is strictly greater than desiredDistance;
            // unlike Approach it leaves lastWanderTime alone.
            case ForceState.Avoid:
                if ((new Vector3(variables.target.position.x, ingredient.cTransform.position.y, variables.target.position.z) - ingredient.cTransform.position).sqrMagnitude > variables.currentRule.desiredDistance * variables.currentRule.desiredDistance)
                {
                    ingredient.lastBehaviourTime = Time.time;
                    ingredient.StopBehaviour();
                }
                break;
        }
    }
    /// <summary>
    /// Chooses a rule and a target and stores them on the ingredient. Returns false during the
    /// first 3 seconds after spawn or when no rule finds a candidate.
    /// </summary>
    public override bool CanStart(IngredientScript ingredient)
    {
        if (Time.time - ingredient.spawnTime < 3f)
        {
            return false;
        }
        for (int i = 0; i < rules.Count; i++)
        {
            switch (rules[i].interest)
            {
                // Candidates are other ingredients of the rule's alignement within
                // detectionDistance measured in 3D. A distance exactly equal to detectionDistance
                // still counts.
                case ForceInterest.Alignement:
                    validTransforms = new List<Transform>();
                    for (int j = 0; j < GameManager.Instance.ingredients.Count; j++)
                    {
                        if(GameManager.Instance.ingredients[j] == null || GameManager.Instance.ingredients[j] == ingredient)
                        {
                            continue;
                        }
                        if (GameManager.Instance.ingredients[j].ingredient.alignement != rules[i].interestAlignement)
                        {
                            continue;
                        }
                        if ((GameManager.Instance.ingredients[j].cTransform.position - ingredient.cTransform.position).sqrMagnitude > rules[i].detectionDistance * rules[i].detectionDistance)
                        {
                            continue;
                        }
                        validTransforms.Add(GameManager.Instance.ingredients[j].cTransform);
                    }

                    // This break leaves the switch, not the loop, so the next rule is tried.
                    if (validTransforms.Count == 0)
                    {
                        break;
                    }

                    // Picks the nearest candidate; the strict comparison keeps the earliest one in
                    // list order on a tie.
                    closestTransform = validTransforms[0];
                    closestDistanceSqr = (closestTransform.position - ingredient.cTransform.position).sqrMagnitude;
                    for (int k = 0; k < validTransforms.Count; k++)
                    {
                        if ((validTransforms[k].position - ingredient.cTransform.position).sqrMagnitude < closestDistanceSqr)
                        {
                            closestTransform = validTransforms[k];
                            closestDistanceSqr = (validTransforms[k].position - ingredient.cTransform.position).sqrMagnitude;
                        }
                    }
                    // A fresh variables object is made on each start, so every ingredient owns its
                    // own target and rule.
                    variables = new ForceBehaviourVariables();
                    variables.currentRule = rules[i];
                    variables.target = closestTransform;
                    ingredient.behaviourVariables = variables;
                    return true;

                // Same search as Alignement, but it matches the ingredient asset's name against
                // ingredientName.
                case ForceInterest.Ingredient:
                    validTransforms = new List<Transform>();
                    for (int j = 0; j < GameManager.Instance.ingredients.Count; j++)
                    {
                        if (GameManager.Instance.ingredients[j] == null || GameManager.Instance.ingredients[j] == ingredient)
                        {
                            continue;
                        }
                        if (GameManager.Instance.ingredients[j].ingredient.name != rules[i].ingredientName)
                        {
                            continue;
                        }
                        if ((GameManager.Instance.ingredients[j].cTransform.position - ingredient.cTransform.position).sqrMagnitude > rules[i].detectionDistance * rules[i].detectionDistance)
                        {
                            continue;
                        }
                        validTransforms.Add(GameManager.Instance.ingredients[j].cTransform);
                    }

                    if (validTransforms.Count == 0)
                    {
                        break;
                    }

                    closestTransform = validTransforms[0];
                    closestDistanceSqr = (closestTransform.position - ingredient.cTransform.position).sqrMagnitude;
                    for (int k = 0; k < validTransforms.Count; k++)
                    {
                        if ((validTransforms[k].position - ingredient.cTransform.position).sqrMagnitude < closestDistanceSqr)
                        {
                            closestTransform = validTransforms[k];
                            closestDistanceSqr = (validTransforms[k].position - ingredient.cTransform.position).sqrMagnitude;
                        }
                    }
                    variables = new ForceBehaviourVariables();
                    variables.currentRule = rules[i];
                    variables.target = closestTransform;
                    ingredient.behaviourVariables = variables;
                    return true;

                // Searches GameManager's transformation points instead of ingredients.
                case ForceInterest.Transformation:
                    validTransforms = new List<Transform>();
                    for (int j = 0; j < GameManager.Instance.transformationPosition.Count; j++)
                    {
                        if (GameManager.Instance.transformationPosition[j] == null)
                        {
                            continue;
                        }
                        if ((GameManager.Instance.transformationPosition[j].transform.position - ingredient.cTransform.position).sqrMagnitude > rules[i].detectionDistance * rules[i].detectionDistance)
                        {
                            continue;
                        }
                        // For an Approach rule, being already within desiredDistance horizontally
                        // of any in-range point rejects the whole call, returning false before
                        // later rules are checked, and restarts the wander clock.
                        if(rules[i].state == ForceState.Approach)
                        {
                            if ((new Vector3(GameManager.Instance.transformationPosition[j].transform.position.x, ingredient.cTransform.position.y, GameManager.Instance.transformationPosition[j].transform.position.z) - ingredient.cTransform.position).sqrMagnitude <= rules[i].desiredDistance * rules[i].desiredDistance)
                            {
                                ingredient.lastWanderTime = Time.time;
                                return false;
                            }
                        }
                        validTransforms.Add(GameManager.Instance.transformationPosition[j].transform);
                    }
                    if (validTransforms.Count == 0)
                    {
                        break;
                    }

                    closestTransform = validTransforms[0];
                    closestDistanceSqr = (closestTransform.position - ingredient.cTransform.position).sqrMagnitude;
                    for (int k = 0; k < validTransforms.Count; k++)
                    {
                        if ((validTransforms[k].position - ingredient.cTransform.position).sqrMagnitude < closestDistanceSqr)
                        {
                            closestTransform = validTransforms[k];
                            closestDistanceSqr = (validTransforms[k].position - ingredient.cTransform.position).sqrMagnitude;
                        }
                    }
                    variables = new ForceBehaviourVariables();
                    variables.currentRule = rules[i];
                    variables.target = closestTransform;
                    ingredient.behaviourVariables = variables;
                    return true;

                // Same search as Transformation but over activable points; an early rejection here
                // does not touch lastWanderTime.
                case ForceInterest.Activation:
                    validTransforms = new List<Transform>();
                    for (int j = 0; j < GameManager.Instance.activablePositions.Count; j++)
                    {
                        if (GameManager.Instance.activablePositions[j] == null)
                        {
                            continue;
                        }
                        if ((GameManager.Instance.activablePositions[j].transform.position - ingredient.cTransform.position).sqrMagnitude > rules[i].detectionDistance * rules[i].detectionDistance)
                        {
                            continue;
                        }
                        if (rules[i].state == ForceState.Approach)
                        {
                            if ((new Vector3(GameManager.Instance.activablePositions[j].transform.position.x, ingredient.cTransform.position.y, GameManager.Instance.activablePositions[j].transform.position.z) - ingredient.cTransform.position).sqrMagnitude <= rules[i].desiredDistance * rules[i].desiredDistance)
                            {
                                return false;
                            }
                        }
                        validTransforms.Add(GameManager.Instance.activablePositions[j].transform);
                    }
                    if (validTransforms.Count == 0)
                    {
                        break;
                    }

                    closestTransform = validTransforms[0];
                    closestDistanceSqr = (closestTransform.position - ingredient.cTransform.position).sqrMagnitude;
                    for (int k = 0; k < validTransforms.Count; k++)
                    {
                        if ((validTransforms[k].position - ingredient.cTransform.position).sqrMagnitude < closestDistanceSqr)
                        {
                            closestTransform = validTransforms[k];
                            closestDistanceSqr = (validTransforms[k].position - ingredient.cTransform.position).sqrMagnitude;
                        }
                    }
                    variables = new ForceBehaviourVariables();
                    variables.currentRule = rules[i];
                    variables.target = closestTransform;
                    ingredient.behaviourVariables = variables;
                    return true;
            }
        }




        // Reached when no rule found a candidate, which includes an empty rules list.
        return false;
    }
}
/// <summary>
/// Per-ingredient state for a running ForceBehaviour, created by CanStart and kept in
/// ingredient.behaviourVariables.
/// </summary>
public class ForceBehaviourVariables : BehaviourVariables
{
    public Transform target;
    public ForceRule currentRule;

}
/// <summary>
/// Designer-set rule. Which target field matters depends on interest, and both distances are
/// compared as squares.
/// </summary>
[System.Serializable]
public class ForceRule
{
    public ForceState state;
    public ForceInterest interest;
    [Header("Change if interest is alignement")]
    public Alignement interestAlignement;
    [Header("Fill if interest is ingredient")]
    public string ingredientName;
    /// <summary>
    /// Search radius used by CanStart, measured in 3D including height.
    /// </summary>
    public float detectionDistance;
    /// <summary>
    /// Horizontal stop distance: Approach stops inside it and Avoid stops outside it.
    /// </summary>
    public float desiredDistance;
    public bool useWanderSpeed;
    public float speed;
    /// <summary>
    /// Passed to SmoothDampQuaternion as the smoothing value on every update.
    /// </summary>
    [Range(0, 1)]
    public float turnSpeed;
    public bool playParticles;
    public ForceParticle particleType;
}
