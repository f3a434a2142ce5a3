/*
 * Runs the stove. A button drives a warm-up timer. When the timer is full, each frame finds
 * ingredients inside a box over the plate, calls their OnCook, and attaches pooled flame and smoke
 * particle sets that follow them. Start builds a fixed pool of ParticlesReference slots. Writing
 * an ingredient's transform into a slot claims it, and the slot is freed at the end of Update once
 * that ingredient is no longer in the overlap results. The flame logo alpha and the sizzle volume
 * follow the plate state.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotPlateScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can use it from their Start.
    /// </summary>
    public static HotPlateScript Instance;
    
    public ButtonScript button;
    public Vector3 plateSize;
    public LayerMask ingredientsMask;
    
    /// <summary>
    /// The timer ramps up and down at the same rate, and cooking happens only while it is full.
    /// Example: with 2, the plate starts cooking 2 s after the button turns on and stops on the
    /// first frame after it turns off.
    /// </summary>
    public float timeToTurnOnAndOff;
    /// <summary>
    /// Slot count: an ingredient that finds no free slot still cooks, but it gets no particles and
    /// no cooking flag.
    /// </summary>
    public float smokePoolSize = 10;

    public float onAlpha;
    float offAlpha;
    public MeshRenderer flameLogoRenderer;

    public GameObject justCookedPrefab;
    public GameObject cookingFlamesPrefab;
    public GameObject whiteSmokePrefab;
    public GameObject darkSmokePrefab;

    public List<ParticlesReference> particlesReferences = new List<ParticlesReference>();
    
    Color logoColor;
    float timer;
    Transform cTransform;
    ParticleSystem psystemCache;
    public Collider[] ingredientsHit;
    IngredientScript ingredientCache;
    bool changeColor;

    public DynamicAudioSource sizzlingSound;
    bool sizzling;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        cTransform = transform;
        GameManager.Instance.transformationPosition.Add(cTransform);
        logoColor = flameLogoRenderer.material.color;
        // Off alpha is whatever alpha the logo material starts with.
        offAlpha = flameLogoRenderer.material.color.a;

        // Each slot gets an empty parent GameObject holding one instance of each of the four
        // effect prefabs.
        for (int t = 0; t < smokePoolSize; t++)
        {
            particlesReferences.Add(new ParticlesReference());
            particlesReferences[^1].myTransform = new GameObject("ParticleParent").GetComponent<Transform>();
            particlesReferences[^1].whiteSmokePsys = Instantiate(whiteSmokePrefab, particlesReferences[^1].myTransform, false).GetComponentInChildren<ParticleSystem>();
            particlesReferences[^1].darkSmokePsys = Instantiate(darkSmokePrefab, particlesReferences[^1].myTransform, false).GetComponentInChildren<ParticleSystem>();
            particlesReferences[^1].cookingPsys = Instantiate(cookingFlamesPrefab, particlesReferences[^1].myTransform, false).GetComponentInChildren<ParticleSystem>();
            particlesReferences[^1].justCookedPsys = Instantiate(justCookedPrefab, particlesReferences[^1].myTransform, false).GetComponentInChildren<ParticleSystem>();
        }
    }

    void Update()
    {
        if (button.state == ButtonState.On)
        {
            timer += Time.deltaTime;
        }
        else
        {
            timer -= Time.deltaTime;
        }

        timer = Mathf.Clamp(timer, 0, timeToTurnOnAndOff);

        // While the skewer is scoring the plate behaves as off.
        if (timer >= timeToTurnOnAndOff && SkewerManager.Instance.state != SkewerState.Scoring)
        {
            // OverlapBox takes half extents, so plateSize is the full box, matching the gizmo.
            ingredientsHit = Physics.OverlapBox(transform.position, plateSize / 2, Quaternion.identity, ingredientsMask);
            
            // SOUND
            if (ingredientsHit.Length > 0)
            {
                if (!sizzling)
                {
                    sizzling = true;
                    sizzlingSound.ChangeVolume(0.1f, 0.3f);
                }
            }
            else
            {
                if (sizzling)
                {
                    sizzling = false;
                    sizzlingSound.ChangeVolume(0, 0.3f);
                }
            }
            // SOUND
            
            for (int q = 0; q < ingredientsHit.Length; q++)
            {
                // Each collider on ingredientsMask is expected to carry an IngredientScript.
                ingredientCache = ingredientsHit[q].GetComponent<IngredientScript>();
                changeColor = false;
                // A held ingredient does not cook, though it keeps or claims a slot; changeColor
                // stays false.
                if(ingredientCache.held == false)
                    changeColor = ingredientCache.OnCook();

                bool hasPsys = false;

                foreach (var reference in particlesReferences)
                {
                    if (ingredientCache.cTransform == reference.transform)
                    {
                        hasPsys = true;

                        // OnCook returns true once cooked. The isPlaying check fires the
                        // just-cooked burst only once, when the dark smoke first starts.
                        if (changeColor)
                        {
                            reference.whiteSmokePsys.Stop();
                        
                            if (!reference.darkSmokePsys.isPlaying)
                            {
                                reference.darkSmokePsys.Play();
                                reference.justCookedPsys.Play();
                            }
                        }

                        break;
                    }
                }

                // Claims the first free slot, sets the smoke colour from the cooked state and
                // marks the ingredient cooking for its red flash.
                if (!hasPsys)
                {
                    foreach (var reference in particlesReferences)
                    {
                        if (reference.transform == null)
                        {
                            reference.verticalOffset = ingredientCache.cut ? ingredientCache.ingredient.cutHighPoint : ingredientCache.ingredient.uncutHighPoint;
                            reference.transform = ingredientCache.cTransform;
                            reference.ingredient = ingredientCache;
                            
                            ingredientCache.cooking = true;

                            reference.cookingPsys.Play();
                            
                            if (ingredientCache.cooked)
                                reference.darkSmokePsys.Play();
                            else
                                reference.whiteSmokePsys.Play();
                        
                            break;
                        }
                    }
                }
            }

            foreach (var reference in particlesReferences)
            {
                if (reference.transform != null)
                {
                    reference.myTransform.position = new Vector3
                        (reference.transform.position.x, reference.transform.position.y, reference.transform.position.z);
                }
            }
        }
        else
        {
            ingredientsHit = new Collider[0];
            
            // SOUND
            if (sizzling)
            {
                sizzling = false;
                sizzlingSound.ChangeVolume(0, 0.3f);
            }
            // SOUND
        }
        
        // Frees every slot whose ingredient is not in this frame's hits. When the plate is off the
        // hits are empty, so every slot is freed.
        foreach (var reference in particlesReferences)
        {
            bool stop = true;

            for (int q = 0; q < ingredientsHit.Length; q++)
            {
                ingredientCache = ingredientsHit[q].GetComponent<IngredientScript>();
                
                if (reference.transform == ingredientCache.cTransform)
                {
                    stop = false;
                }
            }

            if (stop)
            {
                // Resets the colour and the cooking flag so the red flash stops once the
                // ingredient leaves the plate.
                if (reference.ingredient != null)
                {
                    reference.ingredient.mat.color = Color.white;
                    reference.ingredient.cooking = false;
                    reference.ingredient = null;
                }
                
                reference.transform = null;
                reference.verticalOffset = 0;
                reference.cookingPsys.Stop();
                reference.whiteSmokePsys.Stop();
                reference.darkSmokePsys.Stop();
            }
        }

        // Example: timer 1 of 2 puts the logo alpha halfway between off and on.
        flameLogoRenderer.material.color = Color.Lerp(new Color(logoColor.r, logoColor.g, logoColor.b, offAlpha), new Color(logoColor.r, logoColor.g, logoColor.b, onAlpha), Mathf.InverseLerp(0, timeToTurnOnAndOff, timer));
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position, plateSize);
    }
}

[System.Serializable]
public class ParticlesReference
{
    public Transform transform;
    public IngredientScript ingredient;
    public Transform myTransform;
    public float verticalOffset;
    public ParticleSystem cookingPsys;
    public ParticleSystem whiteSmokePsys;
    public ParticleSystem darkSmokePsys;
    public ParticleSystem justCookedPsys;
    public ParticleSystem warningPsys;
    public ParticleSystem laserSmokePsys;
}
