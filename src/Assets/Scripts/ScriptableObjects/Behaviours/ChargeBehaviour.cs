/*
 * Makes an ingredient wind up, turn toward the most open direction, then run forward until it hits
 * something. InitBehaviour puts a fresh ChargeBehaviourVariables on the ingredient and picks the
 * heading. OnBehaviourUpdate reads that state back each frame, drains the wind-up timer, and
 * during the charge sweeps ahead for collisions. A wall or a resilient ingredient stops and stuns
 * the charger, while other ingredients are shoved and stunned.
 */
using UnityEngine;
using DG.Tweening;

[CreateAssetMenu(fileName = "New ChargeBehaviour", menuName = "SkewIt/Behaviours/ChargeBehaviour")]
public class ChargeBehaviour : AutonomousBehaviour {
    public float frequency;
    public bool playParticles;
    public GameObject hitFX;
    public float chargingUpTime;
    public float speed;
    public float pushForce;
    public float sightDistance;
    public LayerMask choiceMask;
    public LayerMask environmentMask;

    /// <summary>
    /// Each method reloads this from ingredient.behaviourVariables rather than trusting what an
    /// earlier call left here.
    /// </summary>
    private ChargeBehaviourVariables variables;

    private RaycastHit hitCache;
    private RaycastHit[] hitsCache;
    private Vector3 vectorCache;
    private IngredientScript ingredientCache;

    #region Public methods
    public override void InitBehaviour(IngredientScript ingredient) {
		base.InitBehaviour(ingredient);
		ingredient.behaviourVariables = new ChargeBehaviourVariables();
        variables = (ChargeBehaviourVariables)ingredient.behaviourVariables;
        // The wind-up length doubles as the countdown that OnBehaviourUpdate drains before the run
        // begins.
        variables.timer = chargingUpTime;
        variables.state = ChargeState.ChargingUp;

		ingredient.animator.CrossFadeInFixedTime("ChargingUp", 0.3f);
        if (playParticles) {
            ingredient.angerFX.Play();
        }

        ingredient.audioSource.PlayOneShot(SoundManager.Instance.beefCharge.clips[0], SoundManager.Instance.beefCharge.maxVolume);

		ingredient.behaviourVariables = variables;

        vectorCache = ingredient.cTransform.forward;
        // Sample 16 horizontal directions 22.5 degrees apart, measured from world forward; for
        // example, i = 4 gives 360 / 16 * 4 = 90 degrees. The ray that reaches the farthest hit
        // wins, and bestAngle stays 0 if no ray beats a distance of zero.
        float checks = 16;
        float bestAngle = 0;
        float bestDist = 0;
        for (float i = 0; i < checks; i++) {
            vectorCache = Quaternion.AngleAxis(360 / checks * i, Vector3.up) * Vector3.forward;
            Physics.Raycast(ingredient.cTransform.position, vectorCache, out hitCache, 999, choiceMask.value, QueryTriggerInteraction.Ignore);
            if (hitCache.distance > bestDist) {
                bestDist = hitCache.distance;
                bestAngle = 360 / checks * i;
            }
        }
        // Turn to the chosen heading in half the wind-up time, so the charger faces open space
        // before it moves.
        ingredient.turnTween = ingredient.cTransform.DORotate(new Vector3(0, bestAngle, 0), chargingUpTime*0.5f);
    }

    public override void OnBehaviourUpdate(IngredientScript ingredient) {
		base.OnBehaviourUpdate(ingredient);
		variables = (ChargeBehaviourVariables)ingredient.behaviourVariables;
		// The timer keeps decreasing in every state but is only checked during ChargingUp.
		variables.timer -= Time.deltaTime;
        switch (variables.state) {
            case ChargeState.ChargingUp:
                if (variables.timer <= 0) {
                    ingredient.audioSource.DOFade(0, 0.1f);

					variables.state = ChargeState.InCharge;
					ingredient.animator.CrossFadeInFixedTime("Charge", 0.1f);
                    if (playParticles) {
                        ingredient.chargeFX.Play(true);
                    }
				}
                break;
            case ChargeState.InCharge:
                vectorCache = ingredient.cTransform.forward * speed;
                // Horizontal velocity is overwritten every frame, while the vertical part is kept
                // so falling still works.
                ingredient.rb.velocity = new Vector3(vectorCache.x, ingredient.rb.velocity.y, vectorCache.z);
                // Sweep a 0.55-radius sphere about as far as the body travels this frame; for
                // example, speed 10 at 0.02 s per frame casts 0.2 units ahead.
                hitsCache = Physics.SphereCastAll(new Ray(ingredient.cTransform.position, ingredient.cTransform.forward), 0.55f, Mathf.Abs(ingredient.rb.velocity.magnitude) * Time.deltaTime, environmentMask.value, QueryTriggerInteraction.Ignore);
                for (int i = 0; i < hitsCache.Length; i++) {
                    ingredientCache = hitsCache[i].collider.GetComponent<IngredientScript>();
                    // A collider without IngredientScript counts as a wall: face the surface,
                    // stop, stun the charger and return, which ends the sweep for this frame.
                    if (ingredientCache == null) {
                        Instantiate(hitFX, hitsCache[i].point + Vector3.up * 0.5f, Quaternion.Euler(new Vector3(-90, 0, Random.Range(0, 360))));
                        Instantiate(hitFX, hitsCache[i].point + Vector3.up * 0.5f, Quaternion.LookRotation(hitsCache[i].normal, Vector3.up));
                        SoundManager.Instance.PlaySound(SoundManager.Instance.meatSlap);
                        ingredient.lastBehaviourTime = Time.time;
                        ingredient.turnTween = ingredient.cTransform.DORotate(Quaternion.LookRotation(new Vector3(-hitsCache[i].normal.x, 0, -hitsCache[i].normal.z)).eulerAngles, 0.1f);
                        ingredient.rb.velocity = Vector3.zero;
                        ingredient.animator.Play("HitFront");
                        ingredient.Stun(4, true, false);
                        return;
					}else if(ingredientCache != ingredient) {
                        // A resilient target acts like a wall for the charger and is also turned
                        // to face it; running turn tweens are killed first so they do not fight
                        // the new rotation.
                        if (ingredientCache.ingredient.resilient) {
                            Instantiate(hitFX, hitsCache[i].point + Vector3.up * 0.5f, Quaternion.Euler(new Vector3(-90, 0, Random.Range(0, 360))));
                            Instantiate(hitFX, hitsCache[i].point + Vector3.up * 0.5f, Quaternion.LookRotation(hitsCache[i].normal, Vector3.up));
                            SoundManager.Instance.PlaySound(SoundManager.Instance.meatSlap);
                            ingredient.lastBehaviourTime = Time.time;
                            if(ingredient.turnTween != null) ingredient.turnTween.Kill();
                            ingredient.turnTween = ingredient.cTransform.DORotate(Quaternion.LookRotation(new Vector3(-hitsCache[i].normal.x, 0, -hitsCache[i].normal.z)).eulerAngles, 0.1f);
                            ingredient.rb.velocity = Vector3.zero;
                            if(ingredientCache.turnTween != null) ingredientCache.turnTween.Kill();
                            ingredientCache.turnTween = ingredientCache.cTransform.DORotate(Quaternion.LookRotation(new Vector3(ingredient.cTransform.position.x, ingredientCache.cTransform.position.y, ingredient.cTransform.position.z) - ingredientCache.cTransform.position).eulerAngles, 0.1f);
                            ingredient.animator.Play("HitFront");
                            ingredient.Stun(4, true, false);
                            return;
                        }
                        // Through this path a target is shoved at most once per 3 seconds, tracked
                        // on the target, so a lasting overlap does not re-hit it every frame.
                        if (Time.time < ingredientCache.lastHitByChargeTime + 3) {
                            continue;
                        }
                        ingredientCache.lastHitByChargeTime = Time.time;
                        Instantiate(hitFX, hitsCache[i].point + Vector3.up * 0.5f, Quaternion.Euler(new Vector3(-90, 0, Random.Range(0, 360))));
                        Instantiate(hitFX, hitsCache[i].point + Vector3.up * 0.5f, Quaternion.LookRotation(hitsCache[i].normal, Vector3.up));
                        SoundManager.Instance.PlaySound(SoundManager.Instance.meatSlap);
                        // VelocityChange applies the push as an immediate speed change along the
                        // line from charger to target, whatever the target's mass.
                        ingredientCache.rb.AddForce((ingredientCache.rb.position - ingredient.rb.position).normalized * pushForce, ForceMode.VelocityChange);
                        if(ingredientCache.turnTween != null) ingredientCache.turnTween.Kill();
                        ingredientCache.turnTween = ingredientCache.cTransform.DORotate(Quaternion.LookRotation(new Vector3(ingredient.cTransform.position.x, ingredientCache.cTransform.position.y, ingredient.cTransform.position.z) - ingredientCache.cTransform.position).eulerAngles, 0.1f);
                        ingredientCache.Stun(3, true, false);
                        ingredientCache.animator.Play("HitFront");
                    }
				}
                break;
		}

		// The early returns skip this write, but variables refers to the same class instance
		// already stored on the ingredient.
		ingredient.behaviourVariables = variables;
	}

	public override bool CanStart(IngredientScript ingredient) {
        // Both gaps must pass: frequency seconds since lastBehaviourTime and one second since the
        // last wander.
        if (Time.time > ingredient.lastBehaviourTime + frequency && Time.time > ingredient.lastWanderTime + 1) {
			return true;
		}
        return false;
	}
	#endregion
}
