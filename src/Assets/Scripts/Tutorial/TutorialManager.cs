/*
 * Drives three scripted tutorials (base, timer and recipe) as numbered steps, and each step shows
 * one panel from its list. A NextStep method raises the step index, refreshes the ingredient
 * snapshot, cancels every coroutine on this component and opens the step's panel.
 * OpenTutorialPanel accepts one panel at a time and lets the spawn button close it once it has
 * grown in. Closing a base-tutorial panel sets baseNextCondition, and so does a three-second
 * timeout after any panel becomes closable. Update polls that flag to decide, per base step, when
 * to move on. Other scripts move the timer and recipe tutorials on through the public Present*
 * methods and report losses through the Disclaimer methods.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class TutorialManager : MonoBehaviour
{
    public bool forcesConstraints;
    public int[] forcedConstraints;

    public bool blockInput;
    /// <summary>
    /// Real-time seconds, after the opening animation, before a panel can be closed; Time.timeScale
    /// does not affect it.
    /// </summary>
    public float inputBlockingTime;

    public IngredientList ingredientList;


    #region Singleton

    /// <summary>
    /// Set in Awake to the instance that wakes last; DailyRecipePanel and TutorialTrigger reach the
    /// tutorial through it.
    /// </summary>
    public static TutorialManager Instance;

    #endregion

    /// <summary>
    /// Scaled seconds that each Start*Tutorial coroutine waits before requesting the first panel.
    /// </summary>
    public float tutorialStartingDelay;


    /// <summary>
    /// Start launches only the first enabled tutorial, checked in the order base, timer, recipe.
    /// </summary>
    public bool baseTutorialEnabled;
    public bool timerTutorialEnabled;
    public bool recipeTutorialEnabled;

    /// <summary>
    /// Each is set once the matching starter coroutine finishes its delay; ClosePanel checks base
    /// before timer.
    /// </summary>
    public bool baseTutorialOngoing;
    public bool timerTutorialOngoing;
    public bool recipeTutorialOngoing;




    /// <summary>
    /// Polled every frame by Update for the base tutorial. Each step branch clears it once it acts,
    /// so setting it again is what lets the next check run.
    /// </summary>
    public bool baseNextCondition;
    public bool timerNextCondition;
    public bool recipeNextCondition;

    /// <summary>
    /// Duration in scaled seconds of both the grow and shrink tweens, and of the wait that follows
    /// each.
    /// </summary>
    public float panelOpeningSpeed;
    /// <summary>
    /// True from the end of a panel's input-blocking wait until ClosePanel runs; while it is set,
    /// the spawn button closes currentPanel.
    /// </summary>
    public bool waitingToClose;
    public bool panelButtonPressed;

    /// <summary>
    /// Set by TutorialTrigger and never reset here, so after the first entry, step 1 advances as
    /// soon as it is polled.
    /// </summary>
    public bool triggerEntered;


    /// <summary>
    /// Last panel opened by OpenTutorialPanel; this is the panel ClosePanel shrinks when the spawn
    /// button is pressed.
    /// </summary>
    private GameObject currentPanel;



    //Panels appearing on specific moments
    public List<GameObject> baseTutorialPanels;
    /// <summary>
    /// The step counters index these lists directly, so each list needs an entry for every index
    /// its tutorial reaches.
    /// </summary>
    public List<GameObject> timerTutorialPanels;
    public List<GameObject> recipeTutorialPanels;


    // index of current step
    public int baseStepIndex;
    /// <summary>
    /// The starter coroutines set each counter to -1 so that the first NextStep call lands on index
    /// 0.
    /// </summary>
    public int timerStepIndex;
    public int recipeStepIndex;

    public GameObject helpSlots;

    /// <summary>
    /// Snapshot rebuilt by GetActiveIngredient on step changes and panel closes. Update's cooked
    /// and cut checks read only this snapshot, so an ingredient spawned since the last rebuild is
    /// not counted.
    /// </summary>
    public List<IngredientScript> activeIngredients;

    /// <summary>
    /// DestructionDisclaimer shows the crushed panel when cut and the burnt panel otherwise, each
    /// at most once. OutOfTimeDisclaimer shows the third panel.
    /// </summary>
    [Header("Negative Panels")]
    public GameObject crushedPanel;
    public GameObject burntPanel;
    public GameObject outOfTimePanel;



    public bool willForceAngle;
    public int forcedAngle;

    /// <summary>
    /// Cleared only by ClosePanel, so once a panel opens, no other panel can open until the player
    /// closes it.
    /// </summary>
    public bool panelOpen;


    /// <summary>
    /// Scaled-second delays for the base tutorial's timed steps. Each is waited inside a coroutine
    /// that a NextStep call's StopAllCoroutines can cancel.
    /// </summary>
    [Header("Base Tutorial Step-Specific Values")]
    public float chickenDroppingDelay;

    public GameObject tutorialTrigger1;
    public TutorialOverlapChecker tutorialOverlapChecker1;

    public float burningWarnDelay;

    public float congratulationsDelay;

    public float timerShowingDelay;

    public float firstSkewingDelay;

    public float skewerExplanationDelay;

    public float minScoreExplanationDelay;

    public float baseTutorialSecondSkewerSpawnInterval;



    [Space]
    [Header("Timer Tutorial Step-Specific Values")]

    public float constraintPresentationDelay;

    public float skewItButtonPresentationDelay;
    /// <summary>
    /// Each starter coroutine sets this so the first panel opens without the woosh sound;
    /// OpenTutorialPanel clears it.
    /// </summary>
    private bool silenceWoosh;
    [Space]

    [Header("Recipe Tutorial Step-Specific Values")]
    public float recipePresentationDelay;

    public float dailyRecipePresentationDelay;

    public float fridgePresentationDelay;

    /// <summary>
    /// The fridge moves only along x, between fridgeHiddenPos (set in Start for the recipe
    /// tutorial) and fridgeShownPos (tweened in PresentFridge).
    /// </summary>
    public GameObject fridge;

    public float fridgeHiddenPos;

    public float fridgeShownPos;


    /// <summary>
    /// True while a panel is growing and input is blocked; OpenTutorialPanel refuses new panels
    /// during that time.
    /// </summary>
    private bool opening;
    /// <summary>
    /// Base step 10 sets this on every frame it is polled: true once every snapshot ingredient is
    /// cooked and cut, false otherwise.
    /// </summary>
    public bool canSkew;

    /// <summary>
    /// This and alreadyBurnt make the crushed and burnt panels each appear at most once per scene.
    /// </summary>
    private bool alreadyCut;

    private bool alreadyBurnt;


    /// <summary>
    /// When set, the next ClosePanel does not advance the tutorial; DestructionDisclaimer raises
    /// it.
    /// </summary>
    private bool lossPanelActive;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // helpSlots may be unassigned; when it is present, it starts hidden.
        if (helpSlots)
        {
            helpSlots.SetActive(false);
        }
        // The trigger and the overlap checker stay off until base steps turn them on
        // (AfterChicken, WaitThenWarn, step 3).
        tutorialTrigger1.SetActive(false);
        tutorialOverlapChecker1.gameObject.SetActive(false);

        // Every panel starts inactive at scale zero, so OpenTutorialPanel's DOScale grows it from
        // nothing.
        foreach (var panel in baseTutorialPanels)
        {
            panel.transform.localScale = Vector3.zero;
            panel.SetActive(false);
        }

        foreach (var panel in timerTutorialPanels)
        {
            panel.transform.localScale = Vector3.zero;
            panel.SetActive(false);
        }

        foreach (var panel in recipeTutorialPanels)
        {
            panel.transform.localScale = Vector3.zero;
            panel.SetActive(false);
        }

        crushedPanel.transform.localScale = Vector3.zero;
        crushedPanel.SetActive(false);

        burntPanel.transform.localScale = Vector3.zero;
        burntPanel.SetActive(false);

        outOfTimePanel.transform.localScale = Vector3.zero;
        outOfTimePanel.SetActive(false);

        activeIngredients = new List<IngredientScript>();

        // The base tutorial also hides the score panel and the skewer counter;
        // WaitThenExplainSkewer and WaitThenShowTimer show them again.
        if (baseTutorialEnabled)
        {
            ScoreManager.Instance.HideScorePanel();
            SkewerCounter.Instance.Hide();
            StartCoroutine(StartBaseTutorial());

        }
        else if (timerTutorialEnabled)
        {
            SkewerCounter.Instance.Hide();
            StartCoroutine(StartTimerTutorial());

        }
        else if (recipeTutorialEnabled)
        {
            StartCoroutine(StartRecipeTutorial());
            // Parks the fridge at its hidden x so that PresentFridge can slide it in later.
            fridge.transform.position = new Vector3(fridgeHiddenPos, fridge.transform.position.y, fridge.transform.position.z);

        }


        if (baseTutorialEnabled)
        {
            willForceAngle = true;
        }

    }

    /// <summary>
    /// Turns spawning off after 0.2 scaled seconds.
    /// </summary>
    IEnumerator DisableSpawn()
    {
        yield return new WaitForSeconds(0.2f);
        SpawnManager.Instance.canSpawn = false;
    }

    void Update()
    {
        // ClosePanel clears waitingToClose before its first yield, so a held or repeated press
        // starts only one close.
        if (waitingToClose && InputUtility.Pressed(InputUtility.InputType.SPAWN_BUTTON))
        {
            StartCoroutine(ClosePanel(currentPanel));
        }


        // Base tutorial step machine. It runs only while baseNextCondition is set, and each branch
        // either acts once and clears the flag or keeps polling until its condition holds.
        if (baseNextCondition)
        {

            // Step 0 only clears the flag; nothing in this branch changes the index.
            if (baseStepIndex == 0)
            {
                print("spawning chicken");

                // callback for ingredient spawn
                baseNextCondition = false;
            }

            else if (baseStepIndex == 1)
            {
                // triggerEntered comes from TutorialTrigger; AfterChicken turns tutorialTrigger1
                // on.
                if (triggerEntered)
                {
                    baseNextCondition = false;
                    tutorialTrigger1.SetActive(false);
                    BaseTutorialNextStep();
                }
            }

            else if (baseStepIndex == 2)
            {

                // With an empty snapshot this step keeps polling. If everything is cooked, the
                // index is forced to 7 so NextStep lands on 8. Otherwise, if everything is cut,
                // the index is forced to 2 so NextStep lands on 3.
                if (activeIngredients.Count > 0)
                {
                    bool foundUncooked = false;
                    foreach (IngredientScript ingredient in activeIngredients)
                    {
                        if (!ingredient.cooked)
                        {
                            foundUncooked = true;
                        }
                    }

                    if (!foundUncooked)
                    {
                        baseNextCondition = false;
                        baseStepIndex = 7;
                        BaseTutorialNextStep();
                        return;
                    }

                    foundUncooked = false;
                    foreach (IngredientScript ingredient in activeIngredients)
                    {
                        if (!ingredient.cut)
                        {
                            foundUncooked = true;
                        }
                    }

                    if (!foundUncooked)
                    {
                        baseNextCondition = false;
                        baseStepIndex = 2;
                        BaseTutorialNextStep();
                    }
                }

            }

            else if (baseStepIndex == 3)
            {
                // Kept on while this step polls; it is switched off below when the step advances.
                tutorialOverlapChecker1.gameObject.SetActive(true);
                // There is no Count check here, so an empty snapshot counts as all cooked. It
                // jumps to index 5, and NextStep then shows panel 6.
                bool foundUncooked = false;
                foreach (IngredientScript ingredient in activeIngredients)
                {
                    if (!ingredient.cooked)
                    {
                        foundUncooked = true;
                    }
                }

                if (!foundUncooked)
                {
                    baseNextCondition = false;
                    baseStepIndex = 5;
                    BaseTutorialNextStep();
                    return;
                }


                // Something on the mask overlaps the checker box. If the hot plate is already on,
                // the index is bumped once more so NextStep skips step 4 and lands on 5; otherwise
                // it lands on 4.
                if (tutorialOverlapChecker1.count > 0)
                {
                    if(HotPlateScript.Instance.button.state == ButtonState.On)
                    {
                        baseStepIndex++;
                    }
                    tutorialOverlapChecker1.gameObject.SetActive(false);
                    baseNextCondition = false;
                    BaseTutorialNextStep();
                }
            }

            else if (baseStepIndex == 4)
            {

                // Step 4 waits for the hot plate to be switched on, or jumps to panel 6 if every
                // snapshot ingredient is already cooked.
                bool foundUncooked = false;
                foreach (IngredientScript ingredient in activeIngredients)
                {
                    if (!ingredient.cooked)
                    {
                        foundUncooked = true;
                    }
                }

                if (!foundUncooked)
                {
                    baseNextCondition = false;
                    baseStepIndex = 5;
                    BaseTutorialNextStep();
                    return;
                }


                if (HotPlateScript.Instance.button.state == ButtonState.On)
                {

                    baseNextCondition = false;
                    BaseTutorialNextStep();
                }
            }

            else if (baseStepIndex == 5)
            {
                // Step 5 advances to 6 once every snapshot ingredient is cooked; an empty snapshot
                // advances at once.
                bool foundNotCutAndCooked = false;
                foreach (IngredientScript ingredient in activeIngredients)
                {
                    if (!ingredient.cooked)
                    {
                        foundNotCutAndCooked = true;
                    }
                }

                if (!foundNotCutAndCooked)
                {
                    baseNextCondition = false;
                    BaseTutorialNextStep();
                }
            }

            else if (baseStepIndex == 6)
            {
                // Step 6 moves the index to 7 without clearing the flag. The step 7 branch then
                // runs on the next frame, and NextStep inside WaitThenCongratulate opens panel 8.
                baseStepIndex = 7;
            }

            else if (baseStepIndex == 7)
            {
                baseNextCondition = false;
                StartCoroutine("WaitThenCongratulate");
            }

            else if (baseStepIndex == 8)
            {
                // after chicken
                baseNextCondition = false;

                // spawn a chicken

                SpawnManager.Instance.SpawnIngredientOnCenter(ingredientList.list[5], 2);
                // After chickenDroppingDelay, WaitForChicken advances to step 9.
                StartCoroutine("WaitForChicken");
            }

            else if (baseStepIndex == 9)
            {
                // to first skewer

                StartCoroutine("WaitThenShowTimer");
                // The flag is cleared right after the coroutine starts. WaitThenShowTimer shows
                // the skewer counter and starts a skewer before advancing to 10.
                baseNextCondition = false;

            }

            else if (baseStepIndex == 10)
            {
                // first skewering

                bool foundNotCutAndCooked = false;
                // Every snapshot ingredient must be both cooked and cut; an empty snapshot passes.
                foreach (IngredientScript ingredient in activeIngredients)
                {
                    if (!ingredient.cooked)
                    {
                        foundNotCutAndCooked = true;
                    }

                    if (!ingredient.cut)
                    {
                        foundNotCutAndCooked = true;
                    }
                }

                if (!foundNotCutAndCooked)
                {
                    canSkew = true;
                    baseNextCondition = false;
                    BaseTutorialNextStep();
                    
                    SkewerManager.Instance.delay = firstSkewingDelay;
                    SkewerCounter.Instance.SkipToNextSkewer(30);
                }
                else
                {
                    canSkew = false;
                }
            }

            else if (baseStepIndex == 11)
            {
                // after skewering
                baseNextCondition = false;

                // WaitThenExplainSkewer shows the score panel before its delay, then advances to
                // 12.
                StartCoroutine("WaitThenExplainSkewer");
            }

            else if (baseStepIndex == 13)
            {
                // No branch handles step 12 or 14. At those indices the flag stays set and Update
                // does nothing until another call changes the index.
                StartCoroutine("WaitThenExplainMinScore");
                baseNextCondition = false;
            }

            else if (baseStepIndex == 15)
            {
                // spawn a chicken

                SpawnManager.Instance.SpawnIngredientOnCenter(ingredientList.list[5], 2);

                // Step 15 spawns another ingredientList.list[5] at the centre; no later step is
                // handled here.
                baseNextCondition = false;
            }

        }

    }

    /// <summary>
    /// silenceWoosh is set before the delay so the first panel opens silently. Index -1 makes the
    /// first NextStep show panel 0.
    /// </summary>
    public IEnumerator StartBaseTutorial()
    {
        silenceWoosh = true;
        yield return new WaitForSeconds(tutorialStartingDelay);
        baseStepIndex = -1;
        baseTutorialOngoing = true;
        BaseTutorialNextStep();
    }

    /// <summary>
    /// The index rises even if OpenTutorialPanel then declines because a panel is still open or
    /// opening. StopAllCoroutines cancels any pending Wait* coroutine and the timeout tail of the
    /// previous OpenTutorialPanel, while DOTween tweens keep running.
    /// </summary>
    public void BaseTutorialNextStep()
    {
        baseStepIndex++;
        GetActiveIngredient();
        StopAllCoroutines();
        StartCoroutine(OpenTutorialPanel(baseTutorialPanels[baseStepIndex]));
    }

    public void ContinueAfterChickenIntroduction()
    {
        StartCoroutine("AfterChicken");
    }

    /// <summary>
    /// Advances after chickenDroppingDelay, then turns on tutorialTrigger1, which step 1 watches
    /// through triggerEntered.
    /// </summary>
    public IEnumerator AfterChicken()
    {
        print("after chicken");
        yield return new WaitForSeconds(chickenDroppingDelay);
        BaseTutorialNextStep();
        tutorialTrigger1.SetActive(true);
    }

    public IEnumerator WaitForChicken()
    {
        yield return new WaitForSeconds(chickenDroppingDelay);
        BaseTutorialNextStep();
    }

    /// <summary>
    /// After burningWarnDelay, turns the overlap checker on and advances the base step.
    /// </summary>
    public IEnumerator WaitThenWarn()
    {
        yield return new WaitForSeconds(burningWarnDelay);

        tutorialOverlapChecker1.gameObject.SetActive(true);


        BaseTutorialNextStep();
    }

    /// <summary>
    /// Hides the overlap checker before advancing, which ends its use from step 3.
    /// </summary>
    public IEnumerator WaitThenCongratulate()
    {
        yield return new WaitForSeconds(congratulationsDelay);
        tutorialOverlapChecker1.gameObject.SetActive(false);
        BaseTutorialNextStep();
    }


    /// <summary>
    /// Shows the skewer counter, hides the skip button immediately and starts a skewer. It then
    /// waits a fixed 1.5 scaled seconds before advancing.
    /// </summary>
    public IEnumerator WaitThenShowTimer()
    {
        yield return new WaitForSeconds(timerShowingDelay);
        SkewerCounter.Instance.Show();
        SkipButton.Instance.HideImmediately();

        SkewerUIManager.Instance.StartSkewer();

        yield return new WaitForSeconds(1.5f);

        BaseTutorialNextStep();
    }

    public IEnumerator WaitThenExplainSkewer()
    {
        ScoreManager.Instance.ShowScorePanel();
        yield return new WaitForSeconds(skewerExplanationDelay);
        BaseTutorialNextStep();
    }

    public IEnumerator WaitThenExplainMinScore()
    {
        helpSlots.SetActive(false);
        yield return new WaitForSeconds(minScoreExplanationDelay);
        BaseTutorialNextStep();
    }

    /// <summary>
    /// Same start pattern as the base tutorial; here silenceWoosh is set after the delay, which
    /// still comes before the first panel.
    /// </summary>
    public IEnumerator StartTimerTutorial()
    {
        yield return new WaitForSeconds(tutorialStartingDelay);
        timerStepIndex = -1;
        silenceWoosh = true;
        timerTutorialOngoing = true;
        TimerTutorialNextStep();
    }

    /// <summary>
    /// Works like BaseTutorialNextStep but on timerTutorialPanels. StopAllCoroutines is
    /// component-wide, so it also cancels base and recipe coroutines.
    /// </summary>
    public void TimerTutorialNextStep()
    {
        timerStepIndex++;

        GetActiveIngredient();
        StopAllCoroutines();
        StartCoroutine(OpenTutorialPanel(timerTutorialPanels[timerStepIndex]));
    }

    /// <summary>
    /// The delay coroutine starts first. The skewer UI, constraint placement and spawning come on
    /// at once, and the next timer panel follows after constraintPresentationDelay.
    /// </summary>
    public void PresentConstraintAfterArtichoke()
    {
        StartCoroutine("PresentConstraintCoroutine");
        SkewerCounter.Instance.Show();
        SkewerUIManager.Instance.StartSkewer();
        SkewerConstraintCinematic.Instance.PlaceCurrentConstraint();
        SpawnManager.Instance.canSpawn = true;

    }

    private IEnumerator PresentConstraintCoroutine()
    {
        yield return new WaitForSeconds(constraintPresentationDelay);
        TimerTutorialNextStep();
    }

    public void PresentConstraintAfterSkewer()
    {
        StartCoroutine("PresentConstraint2Coroutine");
    }

    /// <summary>
    /// PresentSkewItButton runs after TimerTutorialNextStep, so its coroutine starts after that
    /// StopAllCoroutines and survives it.
    /// </summary>
    private IEnumerator PresentConstraint2Coroutine()
    {
        yield return new WaitForSeconds(constraintPresentationDelay);
        TimerTutorialNextStep();
        PresentSkewItButton();
    }

    /// <summary>
    /// Activates the skip button now and advances the timer tutorial after
    /// skewItButtonPresentationDelay plus 0.5 seconds. For example, a delay of 2 gives the next
    /// panel 2.5 scaled seconds later.
    /// </summary>
    public void PresentSkewItButton()
    {
        StartCoroutine("PresentSkewItButtonCoroutine");
        SkipButton.Instance.Activate();
    }

    private IEnumerator PresentSkewItButtonCoroutine()
    {
        yield return new WaitForSeconds(skewItButtonPresentationDelay);
        yield return new WaitForSeconds(0.5f);
        TimerTutorialNextStep();
    }

    public void PresentBonusMultiplier()
    {
        StartCoroutine("PresentBonusMultiplierCoroutine");
    }

    /// <summary>
    /// Reuses skewItButtonPresentationDelay as its wait.
    /// </summary>
    private IEnumerator PresentBonusMultiplierCoroutine()
    {
        yield return new WaitForSeconds(skewItButtonPresentationDelay);
        TimerTutorialNextStep();
    }

    /// <summary>
    /// Activates the skip button and turns spawning off right after the first recipe panel is
    /// requested.
    /// </summary>
    public IEnumerator StartRecipeTutorial()
    {
        yield return new WaitForSeconds(tutorialStartingDelay);
        recipeStepIndex = -1;
        recipeTutorialOngoing = true;
        silenceWoosh = true;
        SkipButton.Instance.Activate();
        RecipeTutorialNextStep();
        SpawnManager.Instance.canSpawn = false;

    }

    /// <summary>
    /// DailyRecipePanel.Toggle also calls this when its opening slide finishes at recipe step 1.
    /// </summary>
    public void RecipeTutorialNextStep()
    {
        recipeStepIndex++;
        GetActiveIngredient();
        StopAllCoroutines();
        StartCoroutine(OpenTutorialPanel(recipeTutorialPanels[recipeStepIndex]));
    }

    public void PresentRecipeAfterFig()
    {
        StartCoroutine(PresentRecipeAfterFigCoroutine());
    }

    private IEnumerator PresentRecipeAfterFigCoroutine()
    {
        yield return new WaitForSeconds(recipePresentationDelay);
        RecipeTutorialNextStep();
    }

    public void PresentDailyRecipe()
    {
        StartCoroutine(PresentDailyRecipeCoroutine());
    }

    private IEnumerator PresentDailyRecipeCoroutine()
    {
        yield return new WaitForSeconds(dailyRecipePresentationDelay);
        RecipeTutorialNextStep();
    }

    public void PresentFridge()
    {
        StartCoroutine(PresentFridgeCoroutine());
    }

    /// <summary>
    /// The fridge tween and the wait both last 0.5 seconds, so the next panel appears as the slide
    /// ends.
    /// </summary>
    private IEnumerator PresentFridgeCoroutine()
    {
        yield return new WaitForSeconds(fridgePresentationDelay);
        fridge.transform.DOMove(new Vector3(fridgeShownPos, fridge.transform.position.y, fridge.transform.position.z), 0.5f);
        yield return new WaitForSeconds(0.5f);
        RecipeTutorialNextStep();
    }

    /// <summary>
    /// Builds a new list from each IngredientScript that FindObjectsOfType returns, which by
    /// default means only those on active GameObjects. Any older list reference is left unchanged.
    /// </summary>
    public void GetActiveIngredient()
    {
        activeIngredients = new List<IngredientScript>();
        foreach (IngredientScript ingredient in FindObjectsOfType<IngredientScript>())
        {
            if (ingredient.gameObject != null && ingredient != null)
            {
                activeIngredients.Add(ingredient);
            }
        }
    }

    /// <summary>
    /// Hides only the entries of baseTutorialPanels; panels from the other lists keep their state.
    /// </summary>
    public void DeactivateAll()
    {
        foreach (var panel in baseTutorialPanels)
        {
            panel.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing while a panel is open or opening, so a request made then is lost. Otherwise it
    /// grows the panel over panelOpeningSpeed, waits that long plus inputBlockingTime real seconds,
    /// and then lets the spawn button close it. For example, speed 0.3 and blocking 0.5 at
    /// timeScale 1 make the panel closable 0.8 s after opening.
    /// </summary>
    public IEnumerator OpenTutorialPanel(GameObject panel)
    {
        if (!opening && !panelOpen)
        {

            if (silenceWoosh)
            {
                silenceWoosh = false;
            }
            else
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.tutoWoosh);
            }
            panelOpen = true;
            DeactivateAll();
            opening = true;
            currentPanel = panel;
            panel.SetActive(true);
            panel.transform.DOScale(Vector3.one, panelOpeningSpeed).SetEase(Ease.OutBack, 1.01f);
            yield return new WaitForSeconds(panelOpeningSpeed);
            // Measured in real time, so Time.timeScale does not stretch or stop it.
            yield return new WaitForSecondsRealtime(inputBlockingTime);
            opening = false;
            waitingToClose = true;

            // Three scaled seconds after the panel becomes closable, this hides it and sets
            // baseNextCondition whichever tutorial is running, unless StopAllCoroutines ends the
            // coroutine first. panelOpen stays set until ClosePanel runs.
            yield return new WaitForSeconds(3);
            panel.SetActive(false);
            baseNextCondition = true;
        }
    }

    /// <summary>
    /// Shrinks the panel, then either consumes lossPanelActive or signals the running tutorial to
    /// continue. The flags are cleared before the first yield, so Update cannot start a second
    /// close.
    /// </summary>
    public IEnumerator ClosePanel(GameObject panel)
    {
        panelOpen = false;
        waitingToClose = false;
        Time.timeScale = 1;
        panel.transform.DOScale(Vector3.zero, panelOpeningSpeed);
        yield return new WaitForSeconds(panelOpeningSpeed);
        panel.SetActive(false);

        if (lossPanelActive)
        {
            
            lossPanelActive = false;
        }
        else
        {
            if (baseTutorialOngoing)
            {
                baseNextCondition = true;
                // Step 3 turns its overlap checker back on once its panel has closed.
                if (baseStepIndex == 3)
                {
                    tutorialOverlapChecker1.gameObject.SetActive(true);
                }
            }
            else if (timerTutorialOngoing)
            {
                timerNextCondition = true;
            }
        }
        Time.timeScale = 1;
        // Refreshes the snapshot so the step checks include ingredients that appeared while the
        // panel was up.
        GetActiveIngredient();

    }

    /// <summary>
    /// cut selects the crushed panel and otherwise the burnt one, each shown once per scene.
    /// lossPanelActive is set on every call, even a repeat that opens nothing, so the next
    /// ClosePanel takes the loss branch instead of advancing.
    /// </summary>
    public void DestructionDisclaimer(bool cut)
    {
        lossPanelActive = true;
        if (cut && !alreadyCut)
        {
            alreadyCut = true;
            StartCoroutine(OpenTutorialPanel(crushedPanel));
        }
        else if(!cut && !alreadyBurnt)
        {
            alreadyBurnt = true;
            StartCoroutine(OpenTutorialPanel(burntPanel));
            // A DOMove to the current position moves nothing and acts as a 3-second timer. When it
            // ends, the burnt panel is hidden and baseNextCondition is set.
            transform.DOMove(transform.position, 3).OnComplete(() =>
            {
                burntPanel.SetActive(false);
                baseNextCondition = true;
            });
        }
    }

    /// <summary>
    /// Does not set lossPanelActive, so closing this panel advances the tutorial like any other.
    /// </summary>
    public void OutOfTimeDisclaimer()
    {
        StartCoroutine(OpenTutorialPanel(outOfTimePanel));
    }
}
