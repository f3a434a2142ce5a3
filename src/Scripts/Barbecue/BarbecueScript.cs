/*
 * Each frame, every ingredient inside the carbonize sphere is exploded. Every ingredient inside
 * the cook sphere is cooked unless held, and gets smoke and flame effects from a pool built in
 * Start. Update claims a pool entry for each new ingredient and switches it from white to dark
 * smoke when cooking reports a change. It then moves claimed entries onto their ingredients and
 * frees entries whose ingredient has left the cook sphere.
 */
using System.Collections.Generic;

using UnityEngine;

public class BarbecueScript : MonoBehaviour
{
    public float carbonizeRadius;
    public float cookRadius;
    public float smokePoolSize = 10;
    public LayerMask ingredientsMask;

    public GameObject justCookedPrefab;
    public GameObject cookingFlamesPrefab;
    public GameObject whiteSmokePrefab;
    public GameObject darkSmokePrefab;

    /// <summary>
    /// An entry is free while its transform is null and claimed while it points at an ingredient's
    /// transform.
    /// </summary>
    public List<ParticlesReference> particlesReferences = new List<ParticlesReference>();

    // ==================== Private Variables

    Transform cTransform;
    
    ParticleSystem psystemCache;
    Collider[] ingredientsHit;
    IngredientScript ingredientCache;
    bool changeColor;

    // ==================== Discover Barbecue

    void Start()
    {
        cTransform = transform;
        GameManager.Instance.transformationPosition.Add(cTransform);

        // Each entry gets a new parent object holding white smoke, dark smoke, cooking flames and
        // just-cooked systems.
        for (int i = 0; i < smokePoolSize; i++)
        {
            particlesReferences.Add(new ParticlesReference());
            particlesReferences[particlesReferences.Count - 1].myTransform = new GameObject("ParticleParent").GetComponent<Transform>();
            particlesReferences[particlesReferences.Count - 1].whiteSmokePsys = Instantiate(whiteSmokePrefab, particlesReferences[particlesReferences.Count - 1].myTransform, false).GetComponentInChildren<ParticleSystem>();
            particlesReferences[particlesReferences.Count - 1].darkSmokePsys = Instantiate(darkSmokePrefab, particlesReferences[particlesReferences.Count - 1].myTransform, false).GetComponentInChildren<ParticleSystem>();
            particlesReferences[particlesReferences.Count - 1].cookingPsys = Instantiate(cookingFlamesPrefab, particlesReferences[particlesReferences.Count - 1].myTransform, false).GetComponentInChildren<ParticleSystem>();
            particlesReferences[particlesReferences.Count - 1].justCookedPsys = Instantiate(justCookedPrefab, particlesReferences[particlesReferences.Count - 1].myTransform, false).GetComponentInChildren<ParticleSystem>();
        }
    }

    void Update()
    {
        // Every collider on ingredientsMask needs an IngredientScript, because GetComponent
        // results here and below are used unchecked.
        ingredientsHit = Physics.OverlapSphere(transform.position, carbonizeRadius, ingredientsMask.value);
        for(int i = 0; i < ingredientsHit.Length; i++)
        {
            ingredientsHit[i].GetComponent<IngredientScript>().Explode();
        }

        ingredientsHit = Physics.OverlapSphere(transform.position, cookRadius, ingredientsMask.value);

        // Start Playing 
        for(int i = 0; i < ingredientsHit.Length; i++)
        {
            ingredientCache = ingredientsHit[i].GetComponent<IngredientScript>();

            // We are using Cook as an activator of this detection system, but the function was changed
            // So now Cook is actually doing the ingredient changing.
            changeColor = false;
            // Held ingredients skip OnCook. Its true result triggers the dark-smoke switch below.
            if(!ingredientCache.held)
                changeColor = ingredientCache.OnCook();

            // Check if color has changed
            bool foundExisting = false;

            // The isPlaying check stops dark smoke and the just-cooked effect from restarting on
            // every later frame the ingredient reports a change.
            foreach (var reference in particlesReferences)
            {
                if (ingredientCache.cTransform == reference.transform) // In our known particle system
                {
                    foundExisting = true;
                    if (changeColor)
                    {
                        reference.whiteSmokePsys.Stop(true);
                        if (reference.darkSmokePsys.isPlaying)
                            break;

                        reference.darkSmokePsys.Play(true);
                        reference.justCookedPsys.Play(true);
                    }
                    break;
                }
            }

            // Reference a free particle system
            if(!foundExisting)
            {
                // Claims the first free entry, and an already cooked ingredient starts with dark
                // smoke. If no entry is free, the ingredient gets no effects and is retried next
                // frame.
                foreach(var reference in particlesReferences)
                {
                    if(reference.transform == null)
                    {
                        reference.verticalOffset = ingredientCache.cut ? ingredientCache.ingredient.cutHighPoint : ingredientCache.ingredient.uncutHighPoint;

                        reference.transform = ingredientCache.cTransform;
                        reference.cookingPsys.Play(true);

                        if (ingredientCache.cooked)
                            reference.darkSmokePsys.Play(true);
                        else
                            reference.whiteSmokePsys.Play(true);

                        break;
                    }
                }
            }
        }


        // Follow Transform
        foreach (var reference in particlesReferences)
        {
            // Keeps each claimed effect parent on its ingredient's current position.
            if (reference.transform != null)
                reference.myTransform.position = new Vector3(reference.transform.position.x, reference.transform.position.y, reference.transform.position.z);
        }

        // Stop playing
        foreach (var reference in particlesReferences)
        {
            // ingredientsHit now holds the cook-sphere result, so an entry stays claimed only
            // while its ingredient is within cookRadius. Free entries also reach the release
            // branch and are stopped again each frame.
            bool foundInUse = false;

            for (int i = 0; i < ingredientsHit.Length; i++)
            {
                ingredientCache = ingredientsHit[i].GetComponent<IngredientScript>();

                if (reference.transform == ingredientCache.cTransform)
                {
                    foundInUse = true;
                }
            }

            if (!foundInUse)
            {
                reference.transform = null;
                reference.verticalOffset = 0;
                // Just-cooked is not stopped, so it can keep playing after release.
                reference.cookingPsys.Stop(true);
                reference.whiteSmokePsys.Stop(true);
                reference.darkSmokePsys.Stop(true);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // Red shows the carbonize radius and yellow the cook radius.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, carbonizeRadius);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, cookRadius);
        Gizmos.color = Color.white;
    }
}
