/*
 * Lets an ingredient charge up when enough colliders are nearby, then burst, sending every
 * non-resilient ingredient in range running. CanStart gates on frequency and an overlap count.
 * InitBehaviour sets behaviourTimer to chargingUpTime and starts the charge sound and animation.
 * OnBehaviourUpdate counts the timer down and, at zero, plays effects and hands each hit
 * ingredient to OnSpikedIngredientUpdate, which moves it at spikedSpeed for spikedDuration seconds
 * before releasing it.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Spike behavior makes a charging up animation when an other ingredient is near, after the chargingUp time it does a big hit that stop around ingredient from Spiked duration.
/// </summary>
[CreateAssetMenu(fileName = "New SpikeBehaviour", menuName = "SkewIt/Behaviours/SpikeBehaviour")]
public class SpikeBehaviour : AutonomousBehaviour
{
    public float frequency;
    public float chargingUpTime;
    public float chargingUpDistance;
    public float spikeRange;
    public float spikedSpeed;
    public float spikedDuration;
    public GameObject spikeFX;
    public GameObject hitFX;
    public ArmsAnimation spikedAnimation;
    public LayerMask ingredientMask;

    private Collider[] hitsCache;
    private Vector3 vectorCache;
    private IngredientScript ingredientCache;
    public override void InitBehaviour(IngredientScript ingredient)
    {
        base.InitBehaviour(ingredient);
        ingredient.behaviourTimer = chargingUpTime;
        ingredient.audioSource.PlayOneShot(SoundManager.Instance.pineappleCharge.clips[0], SoundManager.Instance.pineappleCharge.maxVolume);
        ingredient.animator.CrossFadeInFixedTime("ChargingUp", 0.3f);
        ingredient.animator.speed = 1;
        ingredient.armsRenderer.animationSpeed = 5;
    }
    public override void OnBehaviourUpdate(IngredientScript ingredient)
    {
        base.OnBehaviourUpdate(ingredient);
        // Counts down the charge; the burst happens on the first update where the timer reaches
        // zero.
        ingredient.behaviourTimer -= Time.deltaTime;
        if (ingredient.behaviourTimer <= 0)
        {
            // Fades out the charge sound over 0.1 seconds as the throw sound plays.
            ingredient.audioSource.DOFade(0, 0.1f);
            SoundManager.Instance.PlaySound(SoundManager.Instance.pineappleThrow);
            //FX
            Instantiate(spikeFX, ingredient.cTransform.position, spikeFX.transform.rotation);
            hitsCache = Physics.OverlapSphere(ingredient.cTransform.position, spikeRange, ingredientMask.value);
            bool isHit = false;
            for (int i = 0; i < hitsCache.Length; i++)
            {
                ingredientCache = hitsCache[i].GetComponent<IngredientScript>();
                // Skips this ingredient and resilient ones; every other collider found on the mask
                // is read as an ingredient.
                if (ingredientCache != ingredient && !ingredientCache.ingredient.resilient)
                {
                    Instantiate(hitFX, ingredientCache.cTransform.position, hitFX.transform.rotation);
                    isHit = true;
                    // StopBehaviour runs first, then OnBehaviourUpdate is cleared and set to the
                    // spiked handler, so only that handler runs for the hit ingredient. Its
                    // behaviourTimer is reused as the spiked countdown.
                    ingredientCache.StopBehaviour();
                    ingredientCache.OnBehaviourUpdate = null;
                    ingredientCache.OnBehaviourUpdate += OnSpikedIngredientUpdate;
                    ingredientCache.stressFX.Play();
                    ingredientCache.spiked = true;
                    ingredientCache.animator.Play("Wander");
                    ingredientCache.animator.speed = spikedSpeed;
                    ingredientCache.armsRenderer.PlayAnimation(spikedAnimation);
                    ingredientCache.armsRenderer.animationSpeed = spikedSpeed;
                    // Turns the hit ingredient to face directly away from the spiker over 0.3
                    // seconds.
                    ingredientCache.cTransform.DORotate(Quaternion.LookRotation(ingredientCache.cTransform.position - ingredient.cTransform.position, Vector3.up).eulerAngles, 0.3f, RotateMode.Fast);
                    ingredientCache.behaviourTimer = spikedDuration;
                }
            }
            if (isHit)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.pineappleHit);
            }
            ingredient.StopBehaviour();
            ingredient.lastWanderTime = Time.time;
            ingredient.lastBehaviourTime = Time.time;
        }
    }
    /// <summary>
    /// Runs in place of the hit ingredient's normal behaviour. For the first 0.3 seconds, matching
    /// the turn tween, it only moves; after that it eases toward a new random heading every frame.
    /// Example: spikedDuration 2 gives 0.3 seconds of straight movement, then 1.7 seconds of random
    /// turning.
    /// </summary>
    public void OnSpikedIngredientUpdate(IngredientScript ingredient)
    {
        if(ingredient.behaviourTimer < spikedDuration - 0.3f)
        {
            ingredient.cTransform.rotation = Utility.SmoothDampQuaternion(ingredient.cTransform.rotation, Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up), ref ingredient.rotationVelocity, 0.1f);
        }
        vectorCache = ingredient.cTransform.forward * spikedSpeed;
        ingredient.rb.velocity = new Vector3(vectorCache.x, ingredient.rb.velocity.y, vectorCache.z);
        ingredient.behaviourTimer -= Time.deltaTime;
        if (ingredient.behaviourTimer <= 0)
        {
            ingredient.StopBehaviour();
            ingredient.lastWanderTime = Time.time;
            ingredient.lastBehaviourTime = Time.time;
        }
    }
    /// <summary>
    /// Starts only after frequency seconds since lastBehaviourTime and when more than two colliders
    /// on ingredientMask lie within chargingUpDistance, a count that can include this ingredient's
    /// own collider.
    /// </summary>
    public override bool CanStart(IngredientScript ingredient)
    {
        if(Time.time < ingredient.lastBehaviourTime + frequency)
        {
            return false;
        }
        hitsCache = Physics.OverlapSphere(ingredient.cTransform.position, chargingUpDistance, ingredientMask.value);
        if(hitsCache.Length > 2)
        {
            return true;
        }
        return false;
    }
}
