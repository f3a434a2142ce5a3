/*
 * Runs the skewer attack. Skew picks a yaw for the skewer pivot by raycasting across a sweep of
 * angles for the one that lines up the most ingredients, flashes a telegraph on the fake skewer,
 * then tweens the real skewer along that line. Update drives those tweens by hand through
 * DOTween.ManualUpdate and sphere-casts the segment the skewer travelled this frame, pinning each
 * newly touched ingredient onto the skewer. When the thrust ends, the ingredients are parented to
 * the skewer, the pivot rises to the elevation point and ScoreManager gets the chosen angle;
 * SkewerExit later throws the skewer out, destroys the ingredients and hands a copy to
 * SkewerDisplayManager. state and locked gate this cycle, so a new Skew does nothing until
 * DeleteSkeweredIngredients clears locked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Update sweeps for hits only in Skewering and spins the skewer only in Scoring; Null is idle.
/// </summary>
public enum SkewerState
{
    Null,
    Skewering,
    Scoring
}

public class SkewerManager : MonoBehaviour
{
    /// <summary>
    /// Overwritten by each instance's Awake, so the last one to wake is the one other scripts
    /// reach.
    /// </summary>
    public static SkewerManager Instance;

    /// <summary>
    /// Doubles the skewer's length and offset on each Skew, and makes the parameterless Skew always
    /// aim at 120 degrees.
    /// </summary>
    public bool bossSkewer = false;

    public GameObject skewerFX;

    public AnimationCurve hitFreezeCurve;

    public float skewerRadius;
    /// <summary>
    /// Used as the duration in seconds of the in and out tweens, so a larger value is slower.
    /// </summary>
    public float skewerSpeed;
    /// <summary>
    /// Seconds of telegraph flashing before the thrust tween starts; FlashRoutine runs for the same
    /// span.
    /// </summary>
    public float delay;

    public Color telegraphColor;
    /// <summary>
    /// Evaluated on telegraph progress from 0 to 1 to give the fake skewer's alpha.
    /// </summary>
    public AnimationCurve alphaCurve;

    public float turnSpeed;
    /// <summary>
    /// Pause after the thrust lands before the pivot rises and the background fades.
    /// </summary>
    public float delayBeforeOut;

    public LayerMask ingredientsMask;

    public SpriteRenderer fadeBackgroundSprite;

    public Transform elevationPoint;

    public Transform skewerPivot;
    /// <summary>
    /// Aim marker rotated with the pivot; its position is the thrust destination and its forward
    /// the raycast direction.
    /// </summary>
    public Transform fakeSkewer;
    public Transform realSkewer;
    /// <summary>
    /// realSkewer's position before this frame's manual tween step, so the sphere cast covers
    /// exactly the distance moved.
    /// </summary>
    Vector3 skewerLastPos;

    [HideInInspector] public SkewerState state = SkewerState.Null;
    /// <summary>
    /// Set by Skew and cleared only when the skewered ingredients are deleted at the end of
    /// SkewerExit.
    /// </summary>
    bool locked = false;

    MeshRenderer fakeSkewerMeshrenderer;

    Transform skewerModel;

    [SerializeField]
    public List<IngredientScript> skeweredIngredients = new List<IngredientScript>();

    Vector3 originalGravity;

    RaycastHit[] skewerHits;
    IngredientScript ingredientCache;

    Tween timescaleTween;

    /// <summary>
    /// Thrust tween; each new hit zeroes its timeScale and eases it back to 1 for a hit-freeze.
    /// </summary>
    Tweener inSkewer;
    Tweener outSkewer;

    /// <summary>
    /// Sweep bookkeeping for Skew. streak is never reset between calls, so it carries over from the
    /// previous sweep.
    /// </summary>
    List<int> goodAngles = new List<int>();
    int bestAngle;
    int highestNumber = 0;
    bool streak;

    float telegraphStartTimestamp;
    public bool playedSound = false;
    float a;

    List<IngredientDistance> ingredientDistances = new List<IngredientDistance>();

    /// <summary>
    /// Pairs an ingredient with its squared distance from the skewer origin so SkewerOrder can sort
    /// them.
    /// </summary>
    public class IngredientDistance
    {
        public IngredientScript ingredient;
        public float distanceToSkewer;

        public IngredientDistance(IngredientScript _ingredient, float _distanceToSkewer)
        {
            ingredient = _ingredient;
            distanceToSkewer = _distanceToSkewer;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        originalGravity = Physics.gravity;

        // Seeds the segment start so the first sphere cast does not sweep from the origin.
        skewerLastPos = realSkewer.position;

        fakeSkewerMeshrenderer = fakeSkewer.GetComponentInChildren<MeshRenderer>();

        fakeSkewer.gameObject.SetActive(false);

        // Takes the first active child of realSkewer as the model that the boss mode stretches.
        for (int i = 0; i < realSkewer.childCount; i++)
        {
            if (realSkewer.GetChild(i).gameObject.activeInHierarchy)
            {
                skewerModel = realSkewer.GetChild(i);
                return;
            }
        }
    }

    void Update()
    {
        // Recorded before ManualUpdate moves the skewer, so the cast below runs from the old
        // position to the new one.
        skewerLastPos = realSkewer.position;

        // Steps every tween set to UpdateType.Manual, which covers the thrust and exit tweens;
        // they stop moving if this stops being called.
        DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);

        if (state == SkewerState.Scoring)
            realSkewer.Rotate(Vector3.forward * turnSpeed * Time.deltaTime, Space.Self);

        // Gravity is doubled only while skewering and restored in every other state.
        if (state != SkewerState.Skewering) { Physics.gravity = originalGravity; return; }

        Physics.gravity = originalGravity * 2f;

        // Casts along the segment from last frame's position; a fast tween that crosses several
        // ingredients in one frame still catches them all.
        skewerHits = Physics.SphereCastAll(skewerLastPos, skewerRadius, realSkewer.position - skewerLastPos, (realSkewer.position - skewerLastPos).magnitude, ingredientsMask.value);
        // Plays once per frame with any hit, whether or not the hit ingredient was already
        // skewered.
        if (skewerHits.Length != 0)
            SoundManager.Instance.PlaySound(SoundManager.Instance.ingredientSkewing);
        Debug.DrawLine(skewerLastPos, skewerLastPos + (realSkewer.position - skewerLastPos));
        for (int i = 0; i < skewerHits.Length; i++)
        {
            ingredientCache = skewerHits[i].collider.GetComponent<IngredientScript>();

            // Disabling the collider below stops later casts from hitting this ingredient again,
            // and the Contains check guards the rest of this frame.
            if (!skeweredIngredients.Contains(ingredientCache))
            {
                ingredientCache.animator.enabled = false;
                ingredientCache.StopBehaviour();

                ingredientCache.held = true;
                ingredientCache.smokeFX.Stop();
                ingredientCache.rb.isKinematic = true;
                ingredientCache.cCollider.enabled = false;

                skeweredIngredients.Add(ingredientCache);

                ingredientCache.cTransform.DOPunchScale(Vector3.one * 1.01f, 0.2f, 10, 1f);

                // Snaps the ingredient onto the skewer's axis, then raises it along its own up by
                // its family's offset.
                ingredientCache.cTransform.DOMove(NearestPointOnLine(realSkewer.position, realSkewer.forward, ingredientCache.cTransform.position) + (ingredientCache.cTransform.up
                    * ingredientCache.ingredient.type.family.skewerVerticalOffset), 0.1f);
                Instantiate(skewerFX, skewerHits[i].point + Vector3.up * 0.12f, skewerFX.transform.rotation).GetComponentInChildren<CustomParticleColor>().ChangeColor(ingredientCache.ingredient.bloodColor);

                // Kills the previous shake at its end state so shakes never stack on the camera.
                if (GameManager.Instance.cameraTween != null)
                    GameManager.Instance.cameraTween.Kill(true);
                GameManager.Instance.cameraTween = GameManager.MainCamera.DOShakePosition(0.2f, 0.5f, 30, 90f);

                if (timescaleTween != null)
                    timescaleTween.Kill();
                // Hit-freeze: the thrust halts and its timeScale is eased back to 1 over 0.15 s by
                // a tween that ignores Time.timeScale.
                inSkewer.timeScale = 0;
                timescaleTween = DOTween.To(() => inSkewer.timeScale, x => inSkewer.timeScale = x, 1f, 0.15f).SetUpdate(UpdateType.Normal, true)
                    .SetEase(hitFreezeCurve);
            }
        }
    }

    /// <summary>
    /// Projects pnt onto the line: linePnt (0,0,0), lineDir (0,0,2) and pnt (1,2,3) give d = 3 and
    /// the point (0,0,3).
    /// </summary>
    public static Vector3 NearestPointOnLine(Vector3 linePnt, Vector3 lineDir, Vector3 pnt)
    {
        lineDir.Normalize();//this needs to be a unit vector
        var v = pnt - linePnt;
        var d = Vector3.Dot(v, lineDir);
        return linePnt + lineDir * d;
    }

    public void Skew()
    {
        SoundManager.Instance.PlaySound(SoundManager.Instance.skewerComing);

        // Spawning is switched off and the sound plays even when a skewer is already locked and
        // the call returns.
        SpawnManager.Instance.canSpawn = false;
        if (locked)
            return;

        if (bossSkewer)
        {
            // Doubling happens on every boss Skew, so repeated calls keep lengthening the model.
            skewerModel.localScale = new Vector3(skewerModel.localScale.x, skewerModel.localScale.y, skewerModel.localScale.z * 2);
            fakeSkewer.localPosition = new Vector3(fakeSkewer.localPosition.x, fakeSkewer.localPosition.y, -8.7f);
            realSkewer.localPosition = new Vector3(realSkewer.localPosition.x, realSkewer.localPosition.y, realSkewer.localPosition.z * 2);
            skewerModel.localPosition = new Vector3(skewerModel.localPosition.x, skewerModel.localPosition.y, skewerModel.localPosition.z * 2);
        }

        // Sweeps yaw from 135 to 224 degrees and keeps the first unbroken run of angles reaching
        // the highest ray hit count; counts 1,2,2,1,2 at 135..139 keep [136,137].
        for (int i = 135; i < 225; i++)
        {
            skewerPivot.localEulerAngles = Vector3.up * i;
            skewerHits = Physics.RaycastAll(fakeSkewer.position, fakeSkewer.forward, 20f, ingredientsMask.value);
            if (skewerHits.Length > highestNumber)
            {
                highestNumber = skewerHits.Length;
                streak = true;
                goodAngles.Clear();
                goodAngles.Add(i);
            }
            else if (skewerHits.Length == highestNumber && streak)
            {
                goodAngles.Add(i);
            }
            else
                streak = false;
        }
        // Averages the run with integer division: 136 and 137 give 273 / 2 = 136.
        bestAngle = 0;
        for (int i = 0; i < goodAngles.Count; i++)
        {
            bestAngle += goodAngles[i];
        }
        bestAngle /= goodAngles.Count > 0 ? goodAngles.Count : 1;
        // With no hits anywhere the run stays empty, unless streak was still true from the
        // previous sweep, in which case every angle joins and the average is 179.
        if (goodAngles.Count == 0)
            bestAngle = Random.Range(135, 225);
        if (bossSkewer)
            bestAngle = 120;
        skewerPivot.localEulerAngles = Vector3.up * (bestAngle);
        goodAngles.Clear();
        highestNumber = 0;

        state = SkewerState.Skewering;
        locked = true;

        // A no-op move of this transform over delay, used only as a timer for the enter sound.
        transform.transform.DOMove(transform.position, delay).OnComplete(() =>
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.skewerEnter);
        });
        // Manual update makes this tween advance only through Update's ManualUpdate, and the
        // hit-freeze works through its timeScale.
        inSkewer = realSkewer.DOMove(fakeSkewer.position, skewerSpeed).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            ParentSkeweredIngredients();
            fadeBackgroundSprite.gameObject.SetActive(true);
            fadeBackgroundSprite.DOFade(0.9f, 0.2f).SetDelay(delayBeforeOut);
            // Scoring starts only after the pivot reaches the elevation point, so SkewerOrder
            // measures distances with the ingredients already parented.
            skewerPivot.DOMove(elevationPoint.position, 0.2f).SetDelay(delayBeforeOut).SetEase(Ease.OutBack, 1.01f).OnComplete(() =>
            {
                state = SkewerState.Scoring;
                SkewerOrder();
                ScoreManager.Instance.StartScoringPhase(bestAngle);
            }); //Scoring
            skewerPivot.DOScale(0.7f, 0.2f).SetDelay(delayBeforeOut).SetEase(Ease.OutBack, 1.01f); //Scoring

            InteractionManagerManager.Instance.Deactivate();

            // Every ingredient in the scene is stunned, skewered or not.
            IngredientScript[] ingredients = FindObjectsOfType<IngredientScript>();
            foreach (IngredientScript ingredient in ingredients)
                ingredient.Stun(false, true);
        }).SetUpdate(UpdateType.Manual).SetDelay(delay);

        StartCoroutine(FlashRoutine());
    }

    /// <summary>
    /// Same flow as Skew, but the sweep's result is thrown away for forcedAngle and the boss
    /// override to 120 does not apply.
    /// </summary>
    public void Skew(int forcedAngle)
    {
        SoundManager.Instance.PlaySound(SoundManager.Instance.skewerComing);

        SpawnManager.Instance.canSpawn = false;

        if (TutorialManager.Instance && TutorialManager.Instance.baseTutorialEnabled)
            TutorialManager.Instance.helpSlots.SetActive(true);

        if (locked)
            return;

        if (bossSkewer)
        {
            skewerModel.localScale = new Vector3(skewerModel.localScale.x, skewerModel.localScale.y, skewerModel.localScale.z * 2);
            fakeSkewer.localPosition = new Vector3(fakeSkewer.localPosition.x, fakeSkewer.localPosition.y, -8.7f);
            realSkewer.localPosition = new Vector3(realSkewer.localPosition.x, realSkewer.localPosition.y, realSkewer.localPosition.z * 2);
            skewerModel.localPosition = new Vector3(skewerModel.localPosition.x, skewerModel.localPosition.y, skewerModel.localPosition.z * 2);
        }

        for (int i = 135; i < 225; i++)
        {
            skewerPivot.localEulerAngles = Vector3.up * i;
            skewerHits = Physics.RaycastAll(fakeSkewer.position, fakeSkewer.forward, 20f, ingredientsMask.value);
            if (skewerHits.Length > highestNumber)
            {
                highestNumber = skewerHits.Length;
                streak = true;
                goodAngles.Clear();
                goodAngles.Add(i);
            }
            else if (skewerHits.Length == highestNumber && streak)
            {
                goodAngles.Add(i);
            }
            else
                streak = false;
        }
        bestAngle = forcedAngle;
        skewerPivot.localEulerAngles = Vector3.up * (bestAngle);
        goodAngles.Clear();
        highestNumber = 0;

        state = SkewerState.Skewering;
        locked = true;

        transform.transform.DOMove(transform.position, delay).OnComplete(() =>
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.skewerEnter);
        });
        inSkewer = realSkewer.DOMove(fakeSkewer.position, skewerSpeed).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            ParentSkeweredIngredients();
            // Does the same fade that Skew writes out inline.
            FadeInBackground(0.2f);
            skewerPivot.DOMove(elevationPoint.position, 0.2f).SetDelay(delayBeforeOut).SetEase(Ease.OutBack, 1.01f).OnComplete(() =>
            {
                state = SkewerState.Scoring;
                SkewerOrder();
                ScoreManager.Instance.StartScoringPhase(bestAngle);
            }); //Scoring
            skewerPivot.DOScale(0.7f, 0.2f).SetDelay(delayBeforeOut).SetEase(Ease.OutBack, 1.01f); //Scoring

            InteractionManagerManager.Instance.Deactivate();

            IngredientScript[] ingredients = FindObjectsOfType<IngredientScript>();
            foreach (IngredientScript ingredient in ingredients)
                ingredient.Stun(false, true);
        }).SetUpdate(UpdateType.Manual).SetDelay(delay);

        StartCoroutine(FlashRoutine());
    }

    public void FadeInBackground(float speed)
    {
        fadeBackgroundSprite.gameObject.SetActive(true);
        fadeBackgroundSprite.DOFade(0.9f, speed).SetDelay(delayBeforeOut);
    }

    public void FadeInBackgroundNoDelay(float speed)
    {
        fadeBackgroundSprite.gameObject.SetActive(true);
        fadeBackgroundSprite.DOFade(0.9f, speed);
    }

    public void FadeOutBackground()
    {
        fadeBackgroundSprite.DOFade(0.0f, 0.2f).OnComplete(() => fadeBackgroundSprite.gameObject.SetActive(false));
    }

    /// <summary>
    /// Sorts by squared distance from realSkewer's origin in descending order, so the farthest
    /// ingredient ends up first.
    /// </summary>
    public void SkewerOrder()
    {
        ingredientDistances.Clear();
        for (int i = 0; i < skeweredIngredients.Count; i++)
            ingredientDistances.Add(new IngredientDistance(skeweredIngredients[i],
                (skeweredIngredients[i].cTransform.position - realSkewer.position).sqrMagnitude));
        ingredientDistances.Sort((x, y) => y.distanceToSkewer.CompareTo(x.distanceToSkewer));

        skeweredIngredients.Clear();
        for (int i = 0; i < ingredientDistances.Count; i++)
            skeweredIngredients.Add(ingredientDistances[i].ingredient);
    }

    /// <summary>
    /// Tutorial steps are checked before the exit so the right prompt appears as the skewer leaves.
    /// </summary>
    public void SkewerExit()
    {
        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.timerTutorialOngoing)
            {
                if (TutorialManager.Instance.timerStepIndex == 1)
                    TutorialManager.Instance.PresentConstraintAfterSkewer();
                else if (TutorialManager.Instance.timerStepIndex == 3)
                    TutorialManager.Instance.PresentBonusMultiplier();
            }
            else if (TutorialManager.Instance.recipeTutorialOngoing)
            {
                if (TutorialManager.Instance.recipeStepIndex == 2)
                    TutorialManager.Instance.PresentFridge();
            }
        }

        SoundManager.Instance.PlaySound(SoundManager.Instance.tutoWoosh);

        // Throws the skewer 20 units further along its own forward.
        Vector3 outDestination = realSkewer.position + realSkewer.forward * 20f;
        outSkewer = realSkewer.DOMove(outDestination, skewerSpeed).SetEase(Ease.InBack, 1.01f).OnComplete(() =>
        {
            // Zero-length tweens used to reset the pivot's position and scale instantly for the
            // next Skew.
            skewerPivot.DOMove(transform.position, 0f);
            skewerPivot.DOScale(1f, 0f);
            state = SkewerState.Null;

            DeleteSkeweredIngredients();
            // Clears the spin that Scoring added around the local z axis before the skewer is
            // copied.
            realSkewer.eulerAngles = new Vector3(realSkewer.eulerAngles.x, realSkewer.eulerAngles.y, 0);
            // Destroy takes effect only after the current update, so the ingredients parented
            // under realSkewer are still there to be copied into the display skewer.
            Transform popupSkewer = Instantiate(realSkewer);
            SkewerDisplayManager.Instance.DisplaySkewer(popupSkewer);
        }).SetUpdate(UpdateType.Manual);
    }

    IEnumerator FlashRoutine()
    {
        // Uses scaled Time.time, so the telegraph slows or stops with Time.timeScale.
        telegraphStartTimestamp = Time.time;
        fakeSkewer.gameObject.SetActive(true);
        while (Time.time <= telegraphStartTimestamp + delay)
        {
            a = alphaCurve.Evaluate(Mathf.InverseLerp(telegraphStartTimestamp, telegraphStartTimestamp + delay, Time.time));
            telegraphColor.a = a;

            // The tick plays each time alpha rises past 0.6 and is rearmed once it drops below
            // 0.6: 0.3 to 0.7 ticks, 0.5 rearms, 0.8 ticks again.
            if (playedSound == false)
            {
                if (a > 0.6f)
                {
                    playedSound = true;
                    SoundManager.Instance.PlaySound(SoundManager.Instance.skewerTick);
                }
            }
            else
            {
                if (a < 0.6f)
                {
                    playedSound = false;
                }
            } 

            // Renderer.material gives this renderer its own material instance, so the colour
            // change stays on the fake skewer.
            fakeSkewerMeshrenderer.material.color = telegraphColor;
            yield return new WaitForEndOfFrame();
        }
        fakeSkewer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Parenting lets the ingredients follow the skewer's rise, spin and exit.
    /// </summary>
    void ParentSkeweredIngredients()
    {
        for (int i = 0; i < skeweredIngredients.Count; i++)
        {
            skeweredIngredients[i].cTransform.parent = realSkewer;
        }
    }

    void DeleteSkeweredIngredients()
    {
        for (int i = 0; i < skeweredIngredients.Count; i++)
        {
            GameManager.Instance.ingredients.Remove(skeweredIngredients[i]);
            Destroy(skeweredIngredients[i].gameObject);
        }
        // Unlocking here is the only way a later Skew can proceed.
        locked = false;
        skeweredIngredients.Clear();
    }
}
