/*
 * Launches an ingredient with one impulse toward the most open of 16 directions and ends when its
 * behaviour timer runs out. InitBehaviour does all the work; OnBehaviourUpdate only waits for
 * ingredient.behaviourTimer to reach zero and does not decrement it itself.
 */
using UnityEngine;
using DG.Tweening;

[CreateAssetMenu(fileName = "New DashBehaviour", menuName = "SkewIt/Behaviours/DashBehaviour")]
public class DashBehaviour : AutonomousBehaviour {
    public float force;
    public float duration;
    public LayerMask obstacleMask;

    private Vector3 vectorCache;
    private RaycastHit hitCache;

	#region Public methods
	public override void InitBehaviour(IngredientScript ingredient) {
		base.InitBehaviour(ingredient);
		ingredient.behaviourTimer = duration;
		ingredient.bubbleFX.Play();
		SoundManager.Instance.PlaySound(SoundManager.Instance.salmonBubbles);

        vectorCache = ingredient.cTransform.forward;
		float checks = 16;
		float bestAngle = 0;
		float bestDist = 0;
		// The same 16-way open-direction search as in ChargeBehaviour, tested against
		// obstacleMask.
		for (float i = 0; i < checks; i++) {
			vectorCache = Quaternion.AngleAxis(360 / checks * i, Vector3.up) * Vector3.forward;
			Physics.Raycast(ingredient.cTransform.position, vectorCache, out hitCache, 999, obstacleMask.value, QueryTriggerInteraction.Ignore);
			if (hitCache.distance > bestDist) {
				bestDist = hitCache.distance;
				bestAngle = 360 / checks * i;
			}
		}

        // The yaw is set briefly so forward points along bestAngle for the impulse, then restored
        // so the tween can turn the body smoothly.
        Vector3 vector = ingredient.cTransform.eulerAngles;
        ingredient.cTransform.eulerAngles = new Vector3(0, bestAngle, 0);

		ingredient.rb.AddForce(ingredient.cTransform.forward * force, ForceMode.Impulse);
        ingredient.cTransform.eulerAngles = vector;

		ingredient.turnTween = ingredient.cTransform.DORotate(new Vector3(0, bestAngle, 0), 0.5f);
	}

	public override void OnBehaviourUpdate(IngredientScript ingredient) {
		base.OnBehaviourUpdate(ingredient);
        if (ingredient.behaviourTimer <= 0) {
			// CanStart checks in other behaviours measure their cooldowns from this end time.
			ingredient.lastBehaviourTime = Time.time;
			ingredient.StopBehaviour();
		}
	}

	public override bool CanStart(IngredientScript ingredient) {
        if (Time.time - ingredient.spawnTime < 3) {
            return false;
        }
        return true;
	}
	#endregion
}
