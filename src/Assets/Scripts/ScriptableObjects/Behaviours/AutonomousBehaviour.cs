/*
 * Base for behaviour assets that an ingredient runs: InitBehaviour marks the ingredient as in a
 * behaviour and starts its arm and body animations, while subclasses override the update hooks and
 * CanStart, which refuses by default.
 */
using UnityEngine;

public class AutonomousBehaviour : ScriptableObject {
    public string stateName = "none";
    public bool canBeInterrupted = true;
    public bool canInterrupt;
    public ArmsAnimation armsAnimation;

	#region Public methods
	public virtual void InitBehaviour(IngredientScript ingredient) {
        ingredient.inBehaviour = true;
		ingredient.armsRenderer.PlayAnimation(armsAnimation);
		ingredient.animator.speed = armsAnimation.speed;
        // The value "none" skips the body crossfade, so only the arm animation plays.
        if (!string.Equals(stateName, "none")) {
			ingredient.animator.CrossFade(stateName, 0.1f);
		}
	}

	public virtual void OnBehaviourUpdate(IngredientScript ingredient) {

	}

	public virtual void OnBehaviourLateUpdate(IngredientScript ingredient) {

	}

	public virtual bool CanStart(IngredientScript ingredient) {
        return false;
	}
	#endregion
}
