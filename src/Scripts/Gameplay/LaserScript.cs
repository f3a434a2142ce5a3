/*
 * Fires a laser at target whenever any linked button switches on, cooking the ingredients within
 * laserRadius on that frame and playing smoke and cooked effects on each. Update aims the beam and
 * detects a button's Off-to-On edge while the laser is idle. It runs one overlap on that frame
 * only, binds each hit ingredient to an entry of a fixed particle pool, moves bound entries above
 * their ingredients and frees the rest. FireAnim sets state to Firing and pauses the path follower
 * until the beam width tween completes, which blocks new shots meanwhile.
 */
using System.Collections.Generic;
using DG.Tweening;
using PathCreation.Examples;
using UnityEngine;

public class LaserScript : MonoBehaviour
{
    public List<ButtonScript> buttons = new List<ButtonScript>();
    /// <summary>
    /// Each button's state from the previous frame, parallel to buttons and filled with Off in
    /// Start.
    /// </summary>
    private List<ButtonState> lastFrameStates = new List<ButtonState>();

    public float laserRadius;
    public Transform target;
    private Transform cTransform;
    public Transform laserPivot;
    public PathFollower follower;
    public float laserDistanceFromPivot;
    public LineRenderer lineRenderer;

    public GameObject laserFX;
    public GameObject laserSmokeFX;

    public AnimationCurve laserCurve;

    /// <summary>
    /// Number of particle pool entries built in Start; the pool never grows, so ingredients beyond
    /// it get no effects.
    /// </summary>
    public float smokePoolSize = 10f;
    public GameObject justCookedPrefab;
    public List<ParticlesReference> particlesReferences = new List<ParticlesReference>();
    private ParticleSystem psystemCache;

    private LaserState state;

    public LayerMask ingredientsMask;
    private Collider[] ingredientsHit;
    private IngredientScript ingredientCache;
    
    void Start()
    {
        // Zero width keeps the beam invisible until FireAnim tweens it.
        lineRenderer.startWidth = 0f;
        cTransform = transform;
        
        GameManager.Instance.transformationPosition.Add(target);

        for (int i = 0; i < smokePoolSize; i++)
        {
            particlesReferences.Add(new ParticlesReference());
            // Each entry gets its own parent object holding one cooked burst and one smoke system.
            particlesReferences[particlesReferences.Count - 1].myTransform = new GameObject("ParticleParent").GetComponent<Transform>();
            particlesReferences[particlesReferences.Count - 1].justCookedPsys = Instantiate(justCookedPrefab, particlesReferences[particlesReferences.Count - 1].myTransform, false).GetComponentInChildren<ParticleSystem>();
            particlesReferences[particlesReferences.Count - 1].laserSmokePsys = Instantiate(laserSmokeFX, particlesReferences[particlesReferences.Count - 1].myTransform, false).GetComponentInChildren<ParticleSystem>();
        }

        for (int i = 0; i < buttons.Count; i++)
        {
            lastFrameStates.Add(ButtonState.Off);
        }
    }

    private bool changeColor;
    private bool fire;
    void Update()
    {
        laserPivot.LookAt(target, Vector3.up);
        // The beam starts laserDistanceFromPivot in front of the pivot, which now faces the
        // target, and ends on the target.
        lineRenderer.SetPosition(0, laserPivot.position + laserPivot.forward * laserDistanceFromPivot);
        lineRenderer.SetPosition(1, target.position);

        for (int i = 0; i < buttons.Count; i++)
        {
            // A button already On at startup fires on the first frame, since stored states start
            // Off. If two buttons rise together, the first call sets state to Firing and the
            // second is ignored.
            if (buttons[i].state == ButtonState.On && lastFrameStates[i] == ButtonState.Off && state == LaserState.Null)
            {
                fire = true;
                FireAnim();
            }
            
            lastFrameStates[i] = buttons[i].state;
        }

        if (fire)
        {
            ingredientsHit = Physics.OverlapSphere(target.position, laserRadius, ingredientsMask.value);
        }
        else
        {
            // An empty array on other frames makes the final loop free every pool entry.
            ingredientsHit = new Collider[0];
        }

        for (int i = 0; i < ingredientsHit.Length; i++)
        {
            ingredientCache = ingredientsHit[i].GetComponent<IngredientScript>();
            changeColor = false;
            // Held ingredients are not cooked but still get smoke; changeColor holds
            // OnCookImmediate's result and triggers the cooked burst.
            if (!ingredientCache.held)
            {
                changeColor = ingredientCache.OnCookImmediate();
            }

            bool inList = false;
            // An entry already bound to this ingredient is reused.
            foreach (var t in particlesReferences)
            {
                if (ingredientCache.cTransform == t.transform)
                {
                    inList = true;
                    
                    if (changeColor)
                    {
                        t.justCookedPsys.Play();
                    }
                    
                    t.laserSmokePsys.Play();
                    break;
                }
            }

            if (inList)
            {
                continue;
            }

            // Otherwise the first free entry is claimed; if none is free, no effect plays.
            foreach (var t in particlesReferences)
            {
                if (t.transform == null)
                { 
                    // Offset to the cut or uncut top of the ingredient so the effects appear on
                    // it.
                    t.verticalOffset = ingredientCache.cut ? ingredientCache.ingredient.cutHighPoint : ingredientCache.ingredient.uncutHighPoint;
                    t.transform = ingredientCache.cTransform;
                    
                    if (changeColor)
                    {
                        t.justCookedPsys.Play();
                    }
                    
                    t.laserSmokePsys.Play();
                    break;
                }
            }

        }

        foreach (var reference in particlesReferences)
        {
            if (reference.transform != null)
            {
                reference.myTransform.position = new Vector3(reference.transform.position.x, reference.transform.position.y + reference.verticalOffset, reference.transform.position.z);
            }
        }

        foreach (var reference in particlesReferences)
        {
            bool foundMatching = false;
            for (int i = 0; i < ingredientsHit.Length; i++)
            {
                ingredientCache = ingredientsHit[i].GetComponent<IngredientScript>();
                if (reference.transform == ingredientCache.cTransform)
                {
                    foundMatching = true;
                }
            }

            // Entries whose ingredient wasn't hit this frame are freed.
            if (!foundMatching)
            {
                reference.transform = null;
                reference.verticalOffset = 0f;
            }
        }
        
        // Cleared so the overlap only runs on a firing frame.
        fire = false;
    }

    private void FireAnim()
    {
        SoundManager.Instance.PlaySound(SoundManager.Instance.laserBlast);
        
        // Ground effect at the target's XZ, just above the floor.
        Instantiate(laserFX, new Vector3(target.position.x, 0.03f, target.position.z), laserFX.transform.rotation);

        state = LaserState.Firing;
        follower.enabled = false;
        
        // Tweens the width toward 1.5 over 0.15 s, shaped by laserCurve; completion returns the
        // laser to idle.
        DOTween.To(() => lineRenderer.startWidth, x => lineRenderer.startWidth = x, 1.5f, 0.15f).SetEase(laserCurve).OnComplete(() =>
        {
            state = LaserState.Null;
            follower.enabled = true;
        });
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(target.position, laserRadius);
        Gizmos.color = Color.white;
    }
}
