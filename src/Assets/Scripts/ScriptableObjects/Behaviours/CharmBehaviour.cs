/*
 * Makes an ingredient walk toward the nearest eligible ingredient and charm the first eligible one
 * that comes close enough. InitBehaviour picks the target with GetIngredientToCharm and keeps it
 * in CharmBehaviourVariables on the ingredient. OnBehaviourUpdate steers toward it at wander speed
 * and scans GameManager's ingredient list for anyone within charmDistance. Charming links the two
 * ingredients both ways, switches the victim's animations and stops both behaviours.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New CharmBehaviour", menuName = "SkewIt/Behaviours/CharmBehaviour")]
public class CharmBehaviour : AutonomousBehaviour {
    public float frequency;
    public float charmDistance;
    public float followDistance;
    public float followForce;
    public float followTurnSpeed;
    public float turnSpeed;
    public GameObject kissFX;

    public ArmsAnimation charmedArmsAnimation;
    public string charmedState;

    /// <summary>
    /// Scratch list, rebuilt on every GetIngredientToCharm call.
    /// </summary>
    private List<Transform> validTransforms;

    private CharmBehaviourVariables variables;

    private Vector3 vectorCache;

	#region Public methods
	public override void InitBehaviour(IngredientScript ingredient) {
        base.InitBehaviour(ingredient);
        // An existing state object is reused only when it is already charm state; state left by
        // any other behaviour is replaced.
        if (ingredient.behaviourVariables == null || ingredient.behaviourVariables.GetType() != typeof(CharmBehaviourVariables)) {
			ingredient.behaviourVariables = new CharmBehaviourVariables();
		}
		variables = (CharmBehaviourVariables)ingredient.behaviourVariables;
        variables.ingredientToCharm = GetIngredientToCharm(ingredient);
		ingredient.behaviourVariables = variables;

        // Overrides the speed the base set, so body and arm animations match the wander speed used
        // for walking.
        ingredient.animator.speed = ingredient.ingredient.wanderBehaviour.speed;
        ingredient.armsRenderer.animationSpeed = ingredient.ingredient.wanderBehaviour.speed;
	}

    public override void OnBehaviourUpdate(IngredientScript ingredient) {
		base.OnBehaviourUpdate(ingredient);
		variables = (CharmBehaviourVariables)ingredient.behaviourVariables;
        // A missing or destroyed target ends the behaviour.
        if (variables.ingredientToCharm == null) {
            ingredient.StopBehaviour();
            return;
        }
        // The target position is flattened to this ingredient's height, so the turn is yaw only.
        ingredient.cTransform.rotation = Utility.SmoothDampQuaternion(ingredient.cTransform.rotation, Quaternion.LookRotation(new Vector3(variables.ingredientToCharm.cTransform.position.x, ingredient.cTransform.position.y, variables.ingredientToCharm.cTransform.position.z) - ingredient.cTransform.position, Vector3.up), ref ingredient.rotationVelocity, turnSpeed);

        vectorCache = ingredient.cTransform.forward * ingredient.ingredient.wanderBehaviour.speed;
        ingredient.rb.velocity = new Vector3(vectorCache.x, ingredient.rb.velocity.y, vectorCache.z);

        // Any eligible ingredient in range is charmed, not only the chosen target; the first one
        // found wins.
        for (int i = 0; i < GameManager.Instance.ingredients.Count; i++) {
            if(GameManager.Instance.ingredients[i] == null) continue;
            if (GameManager.Instance.ingredients[i] == ingredient) continue;
            if (GameManager.Instance.ingredients[i].held) continue;
            if (GameManager.Instance.ingredients[i].charmed) continue;
            if (GameManager.Instance.ingredients[i].hugged) continue;
            if (GameManager.Instance.ingredients[i].frozen) continue;
            if (GameManager.Instance.ingredients[i].ingredient.resilient) continue;
            // Squared distances avoid a square root; for example, charmDistance 2 accepts a
            // squared distance up to 4.
            if ((GameManager.Instance.ingredients[i].cTransform.position - ingredient.cTransform.position).sqrMagnitude > charmDistance * charmDistance) continue;
            
            // The victim's current behaviour is stopped before its charmed flags and animations
            // are applied.
            GameManager.Instance.ingredients[i].StopBehaviour();
            Instantiate(kissFX, (ingredient.cTransform.position + GameManager.Instance.ingredients[i].cTransform.position)*0.5f, Quaternion.identity);
            SoundManager.Instance.PlaySound(SoundManager.Instance.figKiss);

            GameManager.Instance.ingredients[i].charmed = true;
			GameManager.Instance.ingredients[i].loveFX.Play();
            // CanStart reads charmedIngredient to block another charm while this partner stays
            // charmed.
            ingredient.charmedIngredient = GameManager.Instance.ingredients[i];
            GameManager.Instance.ingredients[i].charmingIngredient = ingredient;

            GameManager.Instance.ingredients[i].animator.CrossFade(charmedState, 0.1f);
            GameManager.Instance.ingredients[i].armsRenderer.PlayAnimation(charmedArmsAnimation);

			ingredient.behaviourVariables = variables;
            ingredient.StopBehaviour();
            return;
        }
    }

    public override bool CanStart(IngredientScript ingredient){
        // No charming during the first 3 seconds after spawning.
        if (Time.time - ingredient.spawnTime < 3) {
            return false;
        }
        if (Time.time > ingredient.lastBehaviourTime + frequency) {
            if (GetIngredientToCharm(ingredient) == null) {
                return false;
            }
            // Allowed when there is no partner or the partner is no longer charmed.
            if(ingredient.charmedIngredient == null){
                return true;
            }
            if (!ingredient.charmedIngredient.charmed) {
                return true;
            }
            if (ingredient.charmedIngredient != null) {
                return false;
            }
            return true;
        }
		return false;
	}

    #endregion

    private IngredientScript GetIngredientToCharm(IngredientScript ingredient) {
        // Eligible means present, not self, and not held, frozen, charmed, hugged or resilient:
        // the same filters as the in-range check, minus distance.
        validTransforms = new List<Transform>();
        for (int i = 0; i < GameManager.Instance.ingredients.Count; i++) {
            if (GameManager.Instance.ingredients[i] == null) continue;
            if (GameManager.Instance.ingredients[i] == ingredient) continue;
            if (GameManager.Instance.ingredients[i].held) continue;
            if (GameManager.Instance.ingredients[i].frozen) continue;
            if (GameManager.Instance.ingredients[i].charmed) continue;
            if (GameManager.Instance.ingredients[i].hugged) continue;
            if (GameManager.Instance.ingredients[i].ingredient.resilient) continue;

            validTransforms.Add(GameManager.Instance.ingredients[i].cTransform);
        }

        if (validTransforms.Count == 0) {
            return null;
        }

        // Nearest by squared distance, starting from the first candidate; ties keep the earlier
        // one.
        Transform bestTarget = validTransforms[0];
        float closestDistanceSqr = (bestTarget.position - ingredient.cTransform.position).sqrMagnitude;
        for (int i = 0; i < validTransforms.Count; i++) {
            if ((validTransforms[i].position - ingredient.cTransform.position).sqrMagnitude < closestDistanceSqr) {
                bestTarget = validTransforms[i];
                closestDistanceSqr = (validTransforms[i].position - ingredient.cTransform.position).sqrMagnitude;
            }
        }

        return bestTarget.GetComponent<IngredientScript>();
    }
}
