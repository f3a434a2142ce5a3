/*
 * Drives one ingredient creature. Init sets up its mesh, collider, arms and material once. After
 * that, each frame ticks its timers, runs passive behaviours, picks an autonomous behaviour and
 * invokes that behaviour's update delegates. Cooking and cutting move it from raw to cut or cooked
 * and then to destroyed. HotPlateScript calls OnCook every frame while the ingredient sits on a
 * lit plate, and OnCut swaps the object for a fresh cut copy. Flags such as held, stunned, eager,
 * charmed, hugged and spiked decide whether a new behaviour may start. StopBehaviour and Stun
 * return the delegates and flags to idle.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class IngredientScript : MonoBehaviour
{
    /// <summary>
    /// Data asset that supplies meshes, materials, timings, arm animations and the behaviour lists
    /// read throughout this class.
    /// </summary>
    public Ingredient ingredient;

    public GameObject destructionCutPrefab;
    public GameObject destructionCookedPrefab;

    public ParticleSystem iceFX;
    public ParticleSystem stunFX;
    public ParticleSystem stressFX;
    public ParticleSystem cryFX;
    public ParticleSystem chargeFX;
    public ParticleSystem angerFX;
    public ParticleSystem bubbleFX;
    public ParticleSystem loveFX;
    public ParticleSystem smokeFX;
    
    /// <summary>
    /// cooked, cut and eager are read by Init, which picks the mesh and the cooked look from them.
    /// They must be set before Init runs, as OnCut does for its copy.
    /// </summary>
    public bool cooked;
    public bool burnt;
    public bool cut;
    public bool eager;
    /// <summary>
    /// Set by HotPlateScript while a particle slot tracks this ingredient. It enables the red
    /// warning flash in Update.
    /// </summary>
    public bool cooking;

    public PhysicMaterial pMat;

    [HideInInspector] public bool held;
    [HideInInspector] public bool stunned;
    [HideInInspector] public bool hugged;
    [HideInInspector] public bool charmed;
    [HideInInspector] public bool spiked;

    [HideInInspector] public Rigidbody rb;
    [HideInInspector] public Transform cTransform;
    [HideInInspector] public Collider cCollider;
    [HideInInspector] public MeshFilter meshFilter;
    MeshRenderer meshRenderer;
    [HideInInspector] public Animator animator;
    [HideInInspector] public ArmsRenderer armsRenderer;
    /// <summary>
    /// Grows only while OnCook is being called and is reset to 0 at each threshold, so cook time
    /// and burn time are measured one after the other. Example: uncutCookingTime 5 and
    /// uncutBurningTime 8 give cooked after 5 s on the plate and burnt 8 s after that.
    /// </summary>
    float timeCooking;
    /// <summary>
    /// Lets OnCut call Init on the new copy right away; the later Start then returns at once
    /// instead of registering twice or adding a second collider.
    /// </summary>
    bool initialized;
    float animationOffset;

    [HideInInspector] public Material mat;

    
    #region Behaviour
    [HideInInspector] public float lastWanderTime;
    [HideInInspector] public float lastBehaviourTime;
    [HideInInspector] public float lastHitByChargeTime;

    /// <summary>
    /// Stun calls add to this, so repeated stuns stack. Update counts it down and clamps it at 0.
    /// </summary>
    float stunTimer;
    [HideInInspector] public float behaviourTimer;
    AutonomousBehaviour currentBehaviour;

    /// <summary>
    /// Replaced, not appended: every behaviour start sets it to null before adding its own handler.
    /// It is not invoked while charmed.
    /// </summary>
    [HideInInspector] public Action<IngredientScript> OnBehaviourUpdate;
    [HideInInspector] public Action<IngredientScript> OnBehaviourLateUpdate;
    [HideInInspector] public BehaviourVariables behaviourVariables;
    
    [HideInInspector] public bool inBehaviour;
    [HideInInspector] public bool frozen;

    [HideInInspector] public Tween rotateTween;
    [HideInInspector] public Tween turnTween;

    [HideInInspector] public Quaternion rotationVelocity;

    [HideInInspector] public FridgeSpot currentSpot;
    
    float lastCutTime;
    
    [HideInInspector] public float spawnTime;

    [HideInInspector] public IngredientScript hugger;
    [HideInInspector] public IngredientScript charmedIngredient;
    [HideInInspector] public IngredientScript charmingIngredient;

    [HideInInspector] public AudioSource audioSource;
    #endregion

    SphereCollider sphereColliderCache;

    void Start()
    {
       Init();
    }
    
    public void Init()
    {
        // Init can be reached both from Start and directly from OnCut.
        if (initialized == true) return;
        
        // The integer overload returns 0 to 9. This offset keeps face animations out of step
        // between ingredients.
        faceAnimOffset = UnityEngine.Random.Range(0, 10);
        
        spawnTime = Time.time;
        
        // Registered in the GameManager list; Explode and OnCut remove the entry again.
        GameManager.Instance.ingredients.Add(this);
        
        GetReferences();

        // Wander starts only when Time.time passes lastWanderTime + frequency, so the first wander
        // comes between one and two frequencies after spawn. Example: frequency 4 gives 4 to 8 s.
        lastWanderTime = Time.time + UnityEngine.Random.Range(0f, ingredient.wanderBehaviour.frequency); 
        lastBehaviourTime = Time.time;

        animator = GetComponentInChildren<Animator>();
        animationOffset = UnityEngine.Random.Range(0f, 1f);
        
        armsRenderer = GetComponentInChildren<ArmsRenderer>();
        armsRenderer.animationOffset = animationOffset;
        armsRenderer.PlayAnimation(ingredient.idleArmAnimation);

        // Both branches add a 0.5-radius sphere collider. They differ only in mesh, material and
        // arm attach points.
        if (cut)
        {
            meshFilter.mesh = ingredient.cutMesh;
            meshRenderer.sharedMaterial = ingredient.customMaterial ? ingredient.cutCustomMat : ingredient.cutMat;
            cCollider = gameObject.AddComponent<SphereCollider>();
            sphereColliderCache = (SphereCollider)cCollider;
            sphereColliderCache.radius = 0.5f;

            armsRenderer.leftArmAttachPoint = ingredient.armsAttachPoints.cutPositions.leftArmAttachPoint;
            armsRenderer.rightArmAttachPoint = ingredient.armsAttachPoints.cutPositions.rightArmAttachPoint;
        }
        else
        {
            meshFilter.mesh = ingredient.uncutMesh;
            meshRenderer.sharedMaterial = ingredient.customMaterial ? ingredient.uncutCustomMat : ingredient.uncutMat;
            cCollider = gameObject.AddComponent<SphereCollider>();
            sphereColliderCache = (SphereCollider)cCollider;
            sphereColliderCache.radius = 0.5f;

            armsRenderer.leftArmAttachPoint = ingredient.armsAttachPoints.uncutPositions.leftArmAttachPoint;
            armsRenderer.rightArmAttachPoint = ingredient.armsAttachPoints.uncutPositions.rightArmAttachPoint;
        }

        cCollider.sharedMaterial = pMat;

        // Ice particles emit from the mesh just assigned above, so this has to follow the mesh
        // choice.
        var shapeModule = iceFX.shape;
        shapeModule.mesh = meshFilter.mesh;
        
        // Renderer.material returns a per-renderer instance, so the _CookAmount and colour changes
        // below affect only this ingredient.
        mat = GetComponentInChildren<MeshRenderer>().material;

        if (cooked)
        {
            // A zero-length tween snaps ingredients spawned already cooked straight to the cooked
            // look.
            mat.DOFloat(1, "_CookAmount", 0f);

            smokeFX.Play();
            // Smoke sits at half the current mesh's high point.
            smokeFX.transform.localPosition =
                Vector3.up * (cut ? ingredient.cutHighPoint : ingredient.uncutHighPoint) * 0.5f;
        }
        
        initialized = true;
    }
    
    void GetReferences()
    {
        rb = GetComponent<Rigidbody>();
        meshFilter = GetComponentInChildren<MeshFilter>();
        meshRenderer = GetComponentInChildren<MeshRenderer>();
        cTransform = transform;
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        if(cooked)
        {
            smokeFX.transform.forward = GameManager.MainCamera.transform.forward;
            
            // Flashes during the last 3 seconds before burning, but only while a hot plate marks
            // it cooking. Example: cutBurningTime 8 starts the flash once timeCooking passes 5.
            // sin(t·10) cycles the colour between white and red several times a second.
            // HotPlateScript sets the colour back to white when the ingredient leaves.
            if (timeCooking > ((cut ? ingredient.type.family.cutBurningTime : ingredient.type.family.uncutBurningTime) - 3) && cooking)
            {
                float a = (Mathf.Sin(timeCooking * 10) + 1) * 0.5f;
                mat.color = Color.Lerp(Color.white, Color.red, a);
            }
        }
        
        mat.SetTexture("_FaceTex", ingredient.faceAnimation.GetFaceTexture(faceAnimOffset));
                
        behaviourTimer -= Time.deltaTime;
        stunTimer -= Time.deltaTime;

        // The clamp stops the timer from going negative, so the next Stun adds to 0 rather than to
        // a deficit.
        stunTimer = Mathf.Clamp(stunTimer, 0, 9999);
        if (stunTimer <= 0 && stunned) stunned = false;

        
        // Passive behaviours run every frame no matter what the state flags say.
        for (int s = 0; s < ingredient.passiveBehaviour.Count; s++)
        {
            ingredient.passiveBehaviour[s].OnBehaviourUpdate(this);
        }

        // A hug ends when the hugger is destroyed or no longer hugged. Resilient ingredients keep
        // the hugged flag.
        if (hugged)
        {
            if (!hugger || !hugger.hugged)
            {
                if(!ingredient.resilient)
                {
                    Debug.Log(ingredient.name + " Stopped hugging " + hugger.ingredient.name );
                    
                    hugged = false;
                    StopBehaviour();
                }
            }
        }
        
        // Chosen before the delegates are invoked, so a behaviour started this frame also gets its
        // first update this frame.
        ChooseBehaviour();
        
        if(!charmed)
            OnBehaviourUpdate?.Invoke(this);
        
        // A charmed ingredient turns toward its charmer, with the target kept at its own height,
        // and walks forward until within 2 units (sqrMagnitude 4). It keeps its vertical velocity
        // so gravity still applies. The charm ends when the charmer is gone.
        if (charmed)
        {
            if (!charmingIngredient)
            {
                StopBehaviour();
                charmed = false;
                return;
            }
            
            cTransform.rotation = Utility.SmoothDampQuaternion(cTransform.rotation, 
                Quaternion.LookRotation(new Vector3(charmingIngredient.cTransform.position.x, cTransform.position.y, charmingIngredient.cTransform.position.z)  - cTransform.position, Vector3.up), ref rotationVelocity, 0.3f);

            if ((cTransform.position - charmingIngredient.cTransform.position).sqrMagnitude > 4)
            {
                Vector3 velocity = cTransform.forward * ingredient.wanderBehaviour.speed;
                rb.velocity = new Vector3(velocity.x, rb.velocity.y, velocity.z);
            }
        }
    }

    void LateUpdate()
    {
        if (!charmed)
        {
            OnBehaviourLateUpdate?.Invoke(this);
        }
    }

    /// <summary>
    /// List order is priority: the first behaviour whose CanStart passes wins, and the one already
    /// running is skipped by name. While a behaviour runs, a candidate may replace it only if the
    /// candidate canInterrupt and the current behaviour canBeInterrupted. The &amp;&amp; binds
    /// tighter than ||, so a resilient ingredient may still choose behaviours while hugged.
    /// </summary>
    void ChooseBehaviour()
    {
        if (eager == true
            || held == true
            || stunned == true
            || burnt == true
            || frozen == true
            || hugged == true && ingredient.resilient == false
            || charmed == true
            || spiked == true
            || SkewerManager.Instance.state == SkewerState.Scoring
            || GameEndManager.Instance.gameEnding) return;
        
        for (int n = 0; n < ingredient.behaviours.Count; n++)
        {
            if (currentBehaviour != null && ingredient.behaviours[n].name == currentBehaviour.name) continue;
            
            if (!inBehaviour || ingredient.behaviours[n].canInterrupt == true && currentBehaviour.canBeInterrupted == true)
            {
                if (ingredient.behaviours[n].CanStart(this))
                {
                    StopAllParticles();
                    ingredient.behaviours[n].InitBehaviour(this);
                    currentBehaviour = ingredient.behaviours[n];
                    OnBehaviourUpdate = null;
                    OnBehaviourUpdate += ingredient.behaviours[n].OnBehaviourUpdate;
                    OnBehaviourLateUpdate = null;
                    OnBehaviourLateUpdate += ingredient.behaviours[n].OnBehaviourLateUpdate;
                    return;
                }     
            }
        }

        // Wander is the fallback when no listed behaviour started and none is running. It sets
        // only the Update delegate.
        if (Time.time > lastWanderTime + ingredient.wanderBehaviour.frequency && !inBehaviour)
        {
            ingredient.wanderBehaviour.InitBehaviour(this);
            currentBehaviour = ingredient.wanderBehaviour;
            OnBehaviourUpdate = null;
            OnBehaviourUpdate += ingredient.wanderBehaviour.OnBehaviourUpdate;
        }
    }

    /// <summary>
    /// Returns false while raw and true once cooked or burnt; HotPlateScript uses this to switch to
    /// dark smoke. Trace with cutCookingTime 3: frames before 3 s return false. At 3 s the timer
    /// resets, cooked becomes true and this frame still returns false. Later frames return true
    /// until cutBurningTime passes, and then it explodes.
    /// </summary>
    public bool OnCook()
    {
        if (burnt) return true;
        
        timeCooking += Time.deltaTime;

        if (cut)
        {
            if (cooked)
            {
                if(timeCooking < ingredient.type.family.cutBurningTime) return true;
            }
            else
            {
                if(timeCooking < ingredient.type.family.cutCookingTime) return false;
            }
        }
        else
        {
            if (cooked)
            {
                if(timeCooking < ingredient.type.family.uncutBurningTime) return true;
            }
            else
            {
                if(timeCooking < ingredient.type.family.uncutCookingTime) return false;
            }
        }
      
        // Resetting here makes the burn time count from the moment of cooking.
        timeCooking = 0;

        if (cooked)
        {
            StopBehaviour();
            burnt = true;
            Explode();
        
            // During the base tutorial a lost ingredient is respawned with the same cut and cooked
            // flags.
            if (TutorialManager.Instance != null && TutorialManager.Instance.baseTutorialOngoing)
            {
                TutorialManager.Instance.DestructionDisclaimer(false);
                SpawnManager.Instance.SpawnIngredient(ingredient, cut, cooked);
                TutorialManager.Instance.GetActiveIngredient();
            }
            
            return true;
        }   
        
        cooked = true;
        SoundManager.Instance.PlaySound(SoundManager.Instance.ingredientCooked);
        mat.DOFloat(1, "_CookAmount", 1);

        smokeFX.Play();
        smokeFX.transform.localPosition = Vector3.up * (cut ? ingredient.cutHighPoint : ingredient.uncutHighPoint) * 0.5f;

        return false;
    }

    /// <summary>
    /// Moves one step at once, ignoring timers. A raw ingredient becomes cooked and this returns
    /// true. A cooked one bursts and this returns false.
    /// </summary>
    public bool OnCookImmediate()
    {
        timeCooking = 0;

        if (cooked)
        {
            StopBehaviour();
            burnt = true;
            Explode();
        
            if (TutorialManager.Instance != null && TutorialManager.Instance.baseTutorialOngoing)
            {
                TutorialManager.Instance.DestructionDisclaimer(false);
                SpawnManager.Instance.SpawnIngredient(ingredient, cut, cooked);
                TutorialManager.Instance.GetActiveIngredient();
            }
            
            return false;
        }
        
        cooked = true;
            
        mat.DOFloat(1, "_CookAmount", 0.3f);

        smokeFX.Play();
        smokeFX.transform.localPosition = Vector3.up * (cut ? ingredient.cutHighPoint : ingredient.uncutHighPoint) * 0.5f;

        return true;
    }

    /// <summary>
    /// The effect is spawned at floor height (y 0.02) under the arms. Unity defers Destroy to the
    /// end of the frame, so cTransform is still usable in ScareOffOtherIngredients.
    /// </summary>
    public void Explode()
    {
        SoundManager.Instance.PlaySound(SoundManager.Instance.ingredientExplosion);
        Instantiate(destructionCookedPrefab, new Vector3(armsRenderer.transform.position.x, 0.02f, armsRenderer.transform.position.z), Quaternion.identity);
        Destroy(gameObject);
        
        ScareOffOtherIngredients(GameManager.Instance.globalSettings.panickDistance);
        
        GameManager.Instance.ingredients.Remove(this);
    }

    /// <summary>
    /// The overlap sphere checks every layer. Each non-resilient ingredient hit is sent into a
    /// timed panic run away from this one.
    /// </summary>
    public void ScareOffOtherIngredients(float distance)
    {
        Collider[] hitCollider = Physics.OverlapSphere(cTransform.position, distance);

        foreach (var other in hitCollider)
        {
            IngredientScript otherIngredient = other.GetComponent<IngredientScript>();

            if (otherIngredient != null && otherIngredient != this && !otherIngredient.ingredient.resilient)
            {
                // StopBehaviour has to come first because it clears the delegates and spiked,
                // which are set again right after.
                otherIngredient.StopBehaviour();
                
                otherIngredient.OnBehaviourUpdate = null;
                otherIngredient.OnBehaviourUpdate += PanickBehaviourUpdate;
                otherIngredient.stressFX.Play();
                // spiked blocks ChooseBehaviour until StopBehaviour clears it when the panic timer
                // runs out.
                otherIngredient.spiked = true;
                otherIngredient.animator.Play("Wander");
                otherIngredient.animator.speed = GameManager.Instance.globalSettings.panickSpeed;
                otherIngredient.armsRenderer.PlayAnimation(GameManager.Instance.globalSettings.panickArmsAnimation);
                otherIngredient.armsRenderer.animationSpeed = GameManager.Instance.globalSettings.panickSpeed;
                // LookRotation from this ingredient toward the other turns the other to face away
                // from the blast.
                otherIngredient.cTransform.DORotate((Quaternion.LookRotation(otherIngredient.cTransform.position - cTransform.position, Vector3.up)).eulerAngles, 0.3f);
                otherIngredient.behaviourTimer = GameManager.Instance.globalSettings.panickDuration;
            }
        }
    }

    /// <summary>
    /// Shared panic handler: it runs the ingredient forward at panickSpeed and keeps its vertical
    /// velocity. When behaviourTimer reaches 0 it returns the ingredient to idle.
    /// </summary>
    void PanickBehaviourUpdate(IngredientScript _ingredient)
    {
        Vector3 velocity = _ingredient.cTransform.forward * GameManager.Instance.globalSettings.panickSpeed;
        _ingredient.rb.velocity = new Vector3(velocity.x, _ingredient.rb.velocity.y, velocity.z);

        _ingredient.behaviourTimer -= Time.deltaTime;

        if (_ingredient.behaviourTimer <= 0)
        {
            _ingredient.StopBehaviour();
            // Resetting both times means the next wander waits a full wanderBehaviour.frequency.
            _ingredient.lastWanderTime = Time.time;
            _ingredient.lastBehaviourTime = Time.time;
        }
    }

    public bool OnCut()
    {
        // A one-second cooldown. lastCutTime is set only on the new copy, so a freshly cut piece
        // is not destroyed by the same cut.
        if (Time.time < lastCutTime + 1) return false;


        // Cutting an already cut piece destroys it with blood-coloured particles, scares its
        // neighbours and triggers the tutorial respawn.
        if (cut)
        {
            Instantiate(destructionCutPrefab, cTransform.position + Vector3.down * 0.2f, Quaternion.identity).GetComponentInChildren<CustomParticleColor>().ChangeColor(ingredient.bloodColor);
            SoundManager.Instance.PlaySound(SoundManager.Instance.ingredientDestruction);
            Destroy(gameObject);

            ScareOffOtherIngredients(GameManager.Instance.globalSettings.panickDistance);
            
            GameManager.Instance.ingredients.Remove(this);
            
            if (TutorialManager.Instance != null && TutorialManager.Instance.baseTutorialOngoing)
            {
                TutorialManager.Instance.DestructionDisclaimer(true);
                SpawnManager.Instance.SpawnIngredient(ingredient, cut, cooked);
                TutorialManager.Instance.GetActiveIngredient();
            }

            return true;
        }
        
        // An uncut ingredient is replaced by the "Ingredient" prefab at a random yaw. The copy
        // keeps cooked, but its timeCooking starts again at 0. Init is called here so the copy is
        // built before its own Start.
        newIngredientCache = Instantiate(Resources.Load("Ingredient") as GameObject, transform.position, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0)).GetComponent<IngredientScript>();
        newIngredientCache.ingredient = ingredient;
        if (cooked) newIngredientCache.cooked = true;
        newIngredientCache.cut = true;
        newIngredientCache.lastCutTime = Time.time;
        
        newIngredientCache.Init();
        
        GameManager.Instance.ingredients.Remove(this);
        Destroy(gameObject);
        return true;
    }

    /// <summary>
    /// Setting true stops the current behaviour. Setting false only clears the flag, and
    /// ChooseBehaviour resumes on the next frame.
    /// </summary>
    public void SetEager(bool _eager)
    {
        eager = _eager;

        if (_eager == true)
        {
            StopBehaviour();
            armsRenderer.PlayAnimation(GameManager.Instance.globalSettings.eagerArmsAnimation);
        }
    }

    /// <summary>
    /// Resets to idle and clears charmed, hugged and spiked. It leaves stunned, frozen and eager
    /// unchanged.
    /// </summary>
    public void StopBehaviour()
    {
        OnBehaviourUpdate = null;
        OnBehaviourLateUpdate = null;
        inBehaviour = false;
        currentBehaviour = null;
        charmed = false;
        hugged = false;
        spiked = false;
        armsRenderer.active = true;
        audioSource.Stop();

        StopAllParticles();
        
        animator.CrossFade("Idle", 0.1f);
        armsRenderer.PlayAnimation(ingredient.idleArmAnimation);
        animator.speed = ingredient.idleArmAnimation.speed;
    }

    /// <summary>
    /// Adds ingredient.stunTime, so stuns stack. Unlike StopBehaviour it leaves spiked alone and
    /// plays the Stunned animation only if asked.
    /// </summary>
    public void Stun(bool playParticles, bool playStunAnim)
    {
        stunTimer += ingredient.stunTime;
        stunned = true;
        OnBehaviourUpdate = null; 
        OnBehaviourLateUpdate = null;
        inBehaviour = false;
        currentBehaviour = null;
        charmed = false;
        hugged = false;
        
        audioSource.Stop();

        armsRenderer.active = true;
        armsRenderer.PlayAnimation(ingredient.idleArmAnimation);
        animator.speed = ingredient.idleArmAnimation.speed;
        
        StopAllParticles();
        if (playStunAnim) animator.CrossFade("Stunned", 0.1f);
        if (playParticles) stunFX.Play();
    }
    
    /// <summary>
    /// Same as the other Stun, but takes the duration from the caller.
    /// </summary>
    public void Stun(float stunTime, bool playParticles, bool playStunAnim)
    {
        stunTimer += stunTime;
        stunned = true;
        OnBehaviourUpdate = null; 
        OnBehaviourLateUpdate = null;
        inBehaviour = false;
        currentBehaviour = null;
        charmed = false;
        hugged = false;
        
        audioSource.Stop();

        armsRenderer.active = true;
        armsRenderer.PlayAnimation(ingredient.idleArmAnimation);
        animator.speed = ingredient.idleArmAnimation.speed;
        
        StopAllParticles();
        if (playStunAnim) animator.CrossFade("Stunned", 0.1f);
        if (playParticles) stunFX.Play();
    }

    /// <summary>
    /// Only the mood effects are stopped. Ice, stun, bubble and smoke particles keep playing, so
    /// cooked smoke persists through behaviour changes.
    /// </summary>
    void StopAllParticles()
    {
        chargeFX.Stop();
        stressFX.Stop();
        cryFX.Stop();
        angerFX.Stop();
        loveFX.Stop();
    }

    #region Face Animations

    private float faceAnimOffset;
    #endregion
    
    #region CharmBehaviourVariables

    CharmBehaviourVariables charmVariablesCache;


    #endregion

    #region DanceBehaviourVariables

    /// <summary>
    /// Holds the cut copy while OnCut builds it.
    /// </summary>
    private IngredientScript newIngredientCache;

    #endregion

    #region HugBehaviourVariables
    
    HugBehaviourVariables hugVariablesCache;

    #endregion
}
