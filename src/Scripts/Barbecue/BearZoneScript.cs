/*
 * Swings a bear paw on a randomized timer and cuts ingredients it touches mid-swipe. Update
 * launches the paw and, only while pawIsActive, checks a sphere around it. LaunchPaw chains
 * DOTween moves and sounds that switch pawIsActive on and off.
 */
using UnityEngine;
using DG.Tweening;

public class BearZoneScript : MonoBehaviour
{
    public float radius;
    public Vector3 offset;
    public float frequency;
    public float variance;
    public float bearSwipeTime;

    public Transform bearPawTransform;
    public Transform startPawPosition;
    public Transform endPawPosition;
    Vector3 originalPawPosition;

    public GameObject cutVFX;
    public ParticleSystem leafFX;

    public LayerMask ingredientsMask;

    bool pawIsActive;

    Collider[] ingredientsHit;
    IngredientScript ingredientCache;

    float varianceBuffer;
    float lastPawHit;

    // ==================== Discover Bear Zone

    void Start()
    {
        originalPawPosition = bearPawTransform.position;
        GameManager.Instance.transformationPosition.Add(transform);
    }

    // ==================== Detect and Transform

    void Update()
    {
        // With frequency 5 and variance 1, each gap falls between 4 and 6 seconds. The first
        // launch comes once Time.time passes frequency.
        if(Time.time > lastPawHit + frequency + varianceBuffer)
        {
            LaunchPaw();

            lastPawHit = Time.time;
            varianceBuffer = Random.Range(-variance, variance);
        }

        if (!pawIsActive)
            return;

        ingredientsHit = Physics.OverlapSphere(bearPawTransform.TransformPoint(offset), radius, ingredientsMask.value);

        for (int i = 0; i < ingredientsHit.Length; i++)
        {
            ingredientCache = ingredientsHit[i].GetComponent<IngredientScript>();

            if (ingredientCache.OnCut())
                Instantiate(cutVFX, ingredientCache.cTransform.position, Quaternion.Euler(new Vector3(0,0,0)));
        }
    }

    void LaunchPaw()
    {
        leafFX.Play();
        SoundManager.Instance.PlaySound(SoundManager.Instance.bearRustle);

        // Tweening to its own position moves nothing and acts as a 0.4 second timer for the
        // leaving sound.
        transform.DOMove(transform.position, 0.4f).OnComplete(() =>
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.bearLeavingBush);
        });

        // The jump takes 0.5 s, then after 0.1 s the cutting swipe runs for bearSwipeTime, and 0.2
        // s later the paw returns in 0.4 s.
        bearPawTransform.DOJump(startPawPosition.position, 5, 1, 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.bearStrike);
            pawIsActive = true;
            bearPawTransform.DOMove(endPawPosition.position, bearSwipeTime).SetEase(Ease.OutExpo).SetDelay(0.1f).OnComplete(() =>
            {
                pawIsActive = false;
                bearPawTransform.DOMove(originalPawPosition, 0.4f).SetDelay(0.2f);
            });
        });
    }

    void OnDrawGizmosSelected()
    {

        if (bearPawTransform == null) return;
        Gizmos.DrawWireSphere(bearPawTransform.TransformPoint(offset), radius);
    }

}
