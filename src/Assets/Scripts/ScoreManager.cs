using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
public class ScoreManager : MonoBehaviour
{
    public GlobalSettings settings;
    public static ScoreManager Instance;

    //The score displayed in the corner in grey, a "hall of fame" of all ingredients skewered this round
    public TextMeshProUGUI newSkewerScoreText;
    //The score that is displayed in the top right corner
    public TextMeshProUGUI scoreText;

    //The threshold that must be passed or reached to earn another star
    public TextMeshProUGUI oneStarThresholdText;
    public TextMeshProUGUI twoStarThresholdText;
    public TextMeshProUGUI threeStarThresholdText;

    //The UI panels of the different threshold text
    public RectTransform oneStarThresholdPanelRt;
    public RectTransform twoStarThresholdPanelRt;
    public RectTransform threeStarThresholdPanelRt;

    //The rank rewarded in recipe codex
    public Image starOne;
    public Image starTwo;
    public Image starThree;

    //Booleans to know if either panel has already been displayed
    private bool twoShown;
    private bool threeShown;

    public float starThresholdHiddenYPos;
    public float starThresholdShownYPos;
    public float starThresholdXPos;

    //The text to display where the player can press to continue
    public GameObject tapToContinue;

    //The score of the score panel when a level is finished
    public int score;

    //Thresholds for the ranks going up
    public int oneStarScore;
    public int twoStarScore;
    public int threeStarScore;

    //The canvas that shows the level building UI
    public Canvas canvas;

    //The size of the canvas, useful for placing score messages with relative positions
    public Vector2 canvasSize;

    //The position of the score message
    public Vector2 labelOffsetLeft;
    public Vector2 labelOffsetRight;

    //The score message appears in the right screen in English and on the left screen in Japanese
    public bool right;

    //The GameObject of the message
    public GameObject scoreMessage;

    //All score messages instantiated, ready to display it
    public Queue<GameObject> scoreMessages;

    //Text that displays the best score
    public TextMeshProUGUI bestScoreText;

    //influences the pitch of the points that increments when the player gets more points
    public float pitchIncrementing;

    //The best score that the player got over time
    public int bestScore;

    //The score message appears from the bottom of the screen
    public Vector2 scoreMessagePosition;
    public RectTransform messagesParent;

    [Header("ScoringPhaseParameters")]

    //The delay before each ingredient when the voice-over reads its score
    public float labelDelay;

    //Distance between the camera and the ingredient being scored
    public float cameraDistanceToIngredient;

    //How the camera tilts from forward to top over time
    public AnimationCurve tiltCurve;

    //the GameObject of the label informing the player of a score
    public GameObject label;
    public Transform labelParent;
    private GameObject newLabel;

    //A list holding all of the labels spawned in the scene
    public List<Label> labels;

    //The sizes of the label, when the player has a streak going on, gets bigger and bigger
    public List<float> streakTextSizes;

    //Same for streak score
    public List<float> streakScoreSizes;

    //Colors for the streak, shows it visually
    public List<Color> streakColors;
    public List<IngredientScript> skeweredIngredients = new List<IngredientScript>();

    //A VFX spawned on each ingredient scored
    public GameObject ingredientOnSkewerFX;

    //The title that flies on the screen when an ingredient is scored at random
    public GameObject titleGO;
    bool updateNativeSize = true;

    //List of spawned titles
    public List<Sprite> titleSprites = new List<Sprite>();
    public List<RectTransform> titles = new List<RectTransform>();

    //"Invalid" titles used when the player doesn't pass the constraint in the level
    public RectTransform uncookedMalus;
    public RectTransform uncutMalus;
    public RectTransform noVeggiesMalus;
    public RectTransform noMeatMalus;
    public RectTransform noFruitMalus;

    public string uncutText;
    public float uncutTextSize;
    public float uncutScoreSize;
    public Color uncutColor;
    public string uncookedText;
    public float uncookedTextSize;
    public float uncookedScoreSize;
    public Color uncookedColor;

    //The score gained by that skewer (as text)
    public TextMeshProUGUI skewerScoreText;

    //The recipe that has been scored during scoringPhase
    public TextMeshProUGUI recipeScoreText;
    public TextMeshProUGUI staticSkewerScoreText;
    public TextMeshProUGUI dailySkewerScoreText;

    //The score of the skewer
    public int skewerScore;

    //Display when the skewer is invalid, bot not rewarded points because of constraints
    public GameObject skewerTimerGrey;

    //The animator of the UI that shows the skewer holding the ingredients and its score
    public Animator skewerScoreAnim;

    //The message that says the skewer is invalid in the scoring panel
    public GameObject invalidSkewer;
    int scoreAdded;

    //Just a boolean to know when the player wants to progress on the menu
    public bool waitingToStop;

    public bool willEndGame;

    //The rank stamp that appears to inform the player of the rank they gel
    public float rankStampDelay;
    public Image rankStamp;
    public Vector2Int[] stampScoreThresholds;
    private RectTransform rankRect;
    public List<Sprite> rankStampSprites;
    public List<Vector2> rankStampSizes;

    //The panel that holds many background information
    public RectTransform scorePanelRT;
    float initialPos;
    float smoothingSkewerScore;
    float smoothingScore;
    float reference2;
    float reference;
    float skewerSmoothSpeed;
    public float scoreSmoothSpeed;

    //Boolean storage
    bool panelsHidden;
    public bool newBest;
    private GameObject GObuffer;
    private RectTransform rectTransformBuffer;
    private GameObject newMessage;
    void Awake()
    {
        // Set in Awake so other objects can use the instance from their own Start.
        Instance = this;
    }
    /// <summary>
    /// Hide the rank stamp (when new round basically)
    /// </summary>
    public void HideRankStamp()
    {
        rankStamp.gameObject.SetActive(false);
    }
    void Start()
    {
        HideRankStamp();
        rankRect = rankStamp.GetComponent<RectTransform>();

        //Spawn all score messages
        invalidSkewer.SetActive(false);
        scoreMessages = new Queue<GameObject>();
        FillMessagePool();
        tapToContinue.SetActive(false);

        //Fetch thresholds
        oneStarScore = SpawnManager.Instance.levelData.oneStarScore;
        twoStarScore = SpawnManager.Instance.levelData.twoStarScore;
        threeStarScore = SpawnManager.Instance.levelData.threeStarScore;

        skewerScoreAnim.gameObject.SetActive(false);

        //Instantiate base values
        scoreText.text = score.ToString();
        oneStarThresholdText.text = oneStarScore.ToString();
        twoStarThresholdText.text = twoStarScore.ToString();
        threeStarThresholdText.text = threeStarScore.ToString();
        canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;

        //Spawn all score UI labels
        for (int i = 0; i < 8; i++)
        {
            newLabel = Instantiate(label, labelParent);
            labels.Add(newLabel.GetComponent<Label>());
            newLabel.SetActive(false);
        }
        // Only the one-star panel starts on screen. The other two slide in from Update as
        // thresholds are reached.
        label.SetActive(false);

        //Hide all star threshold panels
        oneStarThresholdPanelRt.anchoredPosition = new Vector2(starThresholdXPos, starThresholdShownYPos);
        twoStarThresholdPanelRt.anchoredPosition = new Vector2(starThresholdXPos, starThresholdHiddenYPos);
        threeStarThresholdPanelRt.anchoredPosition = new Vector2(starThresholdXPos, starThresholdHiddenYPos);

        //Light up the stars already earned on this level
        StartCoroutine("WaitThenLightStars");
    }

    [ContextMenu("CreateTitles")]
    public void CreateAllTitles()
    {
        // The template is disabled first so every clone starts inactive. titles keeps the order of
        // titleSprites, and that order is what streak indexes into.
        titleGO.SetActive(false);

        //Spawn all titles and place them properly
        for (int i = 0; i < titleSprites.Count; i++)
        {
            GObuffer = Instantiate(titleGO);
            rectTransformBuffer = GObuffer.GetComponent<RectTransform>();
            rectTransformBuffer.SetParent(titleGO.transform.parent, false);
            rectTransformBuffer.anchoredPosition = titleGO.GetComponent<RectTransform>().anchoredPosition;
            rectTransformBuffer.GetComponent<Image>().sprite = titleSprites[i];
            rectTransformBuffer.GetComponent<Image>().SetNativeSize();
            titles.Add(rectTransformBuffer);
        }
    }

    IEnumerator WaitThenLightStars()
    {
        yield return new WaitForSeconds(0.1f);

        //Add the best score
        bestScoreText.text = "BEST : " + bestScore.ToString();
        newBest = false;
        //We check the record of player and switch the stars on or off depending on that
        if (GameEndManager.Instance.levelCompletions.Length != 0)
        {
            int completion = GameEndManager.Instance.levelCompletions[SpawnManager.Instance.levelData.levelIndex];
            if (completion >= 3)
            {
                UnlockStar(1);
                UnlockStar(2);
                UnlockStar(3);
            }
            else if (completion == 2)
            {
                UnlockStar(1);
                UnlockStar(2);
                LockStar(3);
            }
            else if (completion == 1)
            {
                UnlockStar(1);
                LockStar(2);
                LockStar(3);
            }
            else
            {
                LockStar(1);
                LockStar(2);
                LockStar(3);
            }
        }
        else
        {
            LockStar(1);
            LockStar(2);
            LockStar(3);
        }
    }
    public void UnlockStar(int index)
    {
        print("unlocking star " + index);

        // Any index other than 1 or 2 lands on star three.
        if (index == 1)
        {
            starOne.color = Color.white;
        }
        else if (index == 2)
        {
            starTwo.color = Color.white;
        }
        else
        {
            starThree.color = Color.white;
        }
    }

    public void LockStar(int index)
    {
        // Same mapping as UnlockStar: anything other than 1 or 2 targets star three.
        if (index == 1)
        {
            starOne.color = Color.black;
        }
        else if (index == 2)
        {
            starTwo.color = Color.black;
        }
        else
        {
            starThree.color = Color.black;
        }
    }

    /// <summary>
    /// Instantiates 10 messages to pool, in case there are a lot of ingredients (shouldn't happen usually)
    /// </summary>
    public void FillMessagePool()
    {
        for (int i = 0; i < 10; i++)
        {
            newMessage = Instantiate(scoreMessage, messagesParent);
            scoreMessages.Enqueue(newMessage);
            newMessage.SetActive(false);
        }
    }

    /// <summary>
    /// Display the skewer score obtained
    /// </summary>
    public void DisplaySkewerScoreMessage(int amount)
    {
        StartCoroutine(ScoreMessageDisplaying(amount));
    }

    #region SCORINGPHASE

    /// <summary>
    /// Shows the skewer score message
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    IEnumerator ScoreMessageDisplaying(int amount)
    {
        print("showing skewer score message");
        // Messages come back to the queue three seconds after use. If many are shown at once, the
        // pool grows by ten and never shrinks.
        if (scoreMessages.Count < 1)
        {
            FillMessagePool();
        }
        GameObject message = scoreMessages.Dequeue();
   
        message.SetActive(true);
        message.GetComponent<RectTransform>().anchoredPosition = scoreMessagePosition;
        message.GetComponent<Animator>().SetTrigger("display");

        message.GetComponentInChildren<TextMeshProUGUI>().text = ("+" + amount);

        yield return new WaitForSeconds(3);
        scoreMessages.Enqueue(message);
        message.SetActive(false);

    }
    /// <summary>
    /// Called by the player, starts the scoring phase, which gives points and recipes and cut, cooked bonuses /maluses
    /// </summary>
    /// <param name="bestAngle"></param>
    public void StartScoringPhase(int bestAngle)
    {
        StartCoroutine(ScoringPhase(bestAngle));
    }
    public IEnumerator ScoringPhase(int bestAngle)
    {
        InteractionManagerManager.Instance.Deactivate();
        SkewerCounter.Instance.Hide();
        // Snaps alpha to 0 first so the fade to 0.3 always starts from invisible.
        newSkewerScoreText.DOFade(0, 0);
        newSkewerScoreText.DOFade(0.3f, 0.5f);
        newSkewerScoreText.text = ("0");
        skewerScoreText.text = ("0");
        smoothingSkewerScore = 0;
        skewerScore = 0;
        // This refers to the same list object SkewerManager holds, not a copy.
        skeweredIngredients = SkewerManager.Instance.skeweredIngredients;

        skewerScoreAnim.gameObject.SetActive(true);
        skewerScoreText.text = ("0");
        staticSkewerScoreText.text = ("0");
        int i = 0;
        int streak = 0;
        bool validSkewer = true;

        //check skewer constraints
        foreach (IngredientScript script in skeweredIngredients)
        {
            foreach (IngredientType type in SkewerConstraintManager.Instance.constraintTypes)
            {
                if (script.ingredient.type == type)
                {
                    validSkewer = false;
                }
            }
        }

        //The original camera position (used to set it back to normal when the scoring phase is over)
        Vector3 originalCameraPos = GameManager.MainCamera.transform.position;
        Vector3 originalCameraRot = GameManager.MainCamera.transform.eulerAngles;
        int ingredientIndex = 0;

        foreach (IngredientScript ingredient in skeweredIngredients)
        {
            bool doBreak = false;
            if (validSkewer)
            {
                //We add points
                ingredientIndex++;
                // The uncut check comes first, so an ingredient that is both uncut and uncooked
                // gets only the uncut malus.
                if (!ingredient.cut && ingredient.ingredient.uncutPenalty)
                {
                    streak = 0;
                    scoreAdded = -settings.uncutMalus;
                    AnimateTitle(uncutMalus);
                }
                else if (!ingredient.cooked && ingredient.ingredient.uncookedPenalty)
                {
                    streak = 0;
                    scoreAdded = -settings.uncookedMalus;
                    AnimateTitle(uncookedMalus);
                }
                else
                {

                    // streak grows by one after every ingredient, penalised ones included, and
                    // resets to 0 only on a malus. So streakScores and titles need as many entries
                    // as the longest run of ingredients on a skewer. Right after a malus the next
                    // ingredient reads index 1.
                    scoreAdded = settings.streakScores[streak];
                    AnimateTitle(titles[streak]);
                }
                // The smoothing time passed here drives the SmoothDamp in Update, so the skewer
                // counter reaches the new value in about a quarter of labelDelay.
                GainSkewerScore(scoreAdded, labelDelay / 4);

                //We move the camera
                float positions = Mathf.InverseLerp(135, 225, bestAngle);
                positions = (positions - 0.5f) * 2;
                // At positions 0 the lerp weight is 0, so the camera sits straight above the
                // ingredient whatever Mathf.Sign returns. At ±1 it is offset by up plus or minus
                // skewerPivot.right, scaled by cameraDistanceToIngredient.
                Vector3 newCameraPos = ingredient.cTransform.position + Vector3.Lerp(Vector3.up, Vector3.up +
                        SkewerManager.Instance.skewerPivot.right * Mathf.Sign(-positions), Mathf.Abs(positions)) * cameraDistanceToIngredient;

                GameManager.MainCamera.transform.DOMove(newCameraPos, labelDelay * 0.5f).SetEase(Ease.OutSine);
                // Looks one unit below the ingredient's centre. The up vector blends from forward
                // to up through tiltCurve, so a side view tilts differently from a top view.
                Vector3 newRotation = Quaternion.LookRotation(ingredient.cTransform.position + Vector3.down - newCameraPos,
                    Vector3.Lerp(Vector3.forward, Vector3.up, tiltCurve.Evaluate(Mathf.Abs(positions))
                    )).eulerAngles;

                GameManager.MainCamera.transform.DORotate(newRotation, labelDelay * 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
                {

                    GameManager.MainCamera.DOShakePosition(labelDelay * 0.4f, 0.15f, 30, 90, true);
                    SoundManager.Instance.PlaySound(SoundManager.Instance.cameraThud);
                    ingredient.cTransform.DOPunchScale(Vector3.one * 1.02f, 0.2f, 10, 1);
                    // Sound and VFX go by cut and cooked alone, not by the penalty flags used for
                    // the score above.
                    if (ingredient.cut && ingredient.cooked)
                    {
                        SoundManager.Instance.PlaySound(SoundManager.Instance.correctStreak, 1 + streak * pitchIncrementing);
                        Instantiate(ingredientOnSkewerFX, ingredient.cTransform.position, Quaternion.LookRotation(GameManager.MainCamera.transform.up, -GameManager.MainCamera.transform.forward));
                    }
                    else
                    {
                        SoundManager.Instance.PlaySound(SoundManager.Instance.error);
                    }
                });

                yield return new WaitForSeconds(labelDelay);

                i++;
                streak++;
            }
            else
            {
                // On an invalid skewer, ingredients that break no constraint are passed over with
                // no wait. The first one that does is shown with a score of 0, and doBreak then
                // ends the outer loop, so only that ingredient is presented.
                foreach (IngredientType type in SkewerConstraintManager.Instance.constraintTypes)
                {
                    //Score = 0
                    if (ingredient.ingredient.type == type)
                    {
                        scoreAdded = 0;
                        // Matches on the family's name string. A family named anything other than
                        // these three scores 0 with no title shown.
                        switch (type.family.name)
                        {
                            case "Fruit":
                                // The title stays up for labelDelay * 2, matching the wait below,
                                // so it leaves as the coroutine moves on.
                                AnimateTitle(noFruitMalus, labelDelay * 2);
                                break;
                            case "Meat":
                                AnimateTitle(noMeatMalus, labelDelay * 2);
                                break;
                            case "Veggies":
                                AnimateTitle(noVeggiesMalus, labelDelay * 2);
                                break;
                        }
                        GainSkewerScore(0, labelDelay / 4);

                        float positions = Mathf.InverseLerp(135, 225, bestAngle);
                        positions = (positions - 0.5f) * 2;
                        Vector3 newCameraPos = ingredient.cTransform.position + Vector3.Lerp(Vector3.up, Vector3.up +
                        SkewerManager.Instance.skewerPivot.right * Mathf.Sign(-positions), Mathf.Abs(positions)) * cameraDistanceToIngredient;

                        GameManager.MainCamera.transform.DOMove(newCameraPos, labelDelay * 0.8f).SetEase(Ease.OutSine);
                        Vector3 newRotation = Quaternion.LookRotation(ingredient.cTransform.position + Vector3.down - newCameraPos,
                            Vector3.Lerp(Vector3.forward, Vector3.up, tiltCurve.Evaluate(Mathf.Abs(positions))
                            )).eulerAngles;
                        GameManager.MainCamera.transform.DORotate(newRotation, labelDelay * 0.8f).SetEase(Ease.OutSine).OnComplete(() =>
                        {

                            SoundManager.Instance.PlaySound(SoundManager.Instance.error);

                            GameManager.MainCamera.DOShakePosition(labelDelay * 0.2f, 0.15f, 30, 90, true);
                            SoundManager.Instance.PlaySound(SoundManager.Instance.cameraThud);
                            ingredient.cTransform.DOPunchScale(Vector3.one * 1.03f, 0.2f, 10, 1);
                        });

                        yield return new WaitForSeconds(labelDelay * 2);
                        i++;
                        doBreak = true;
                        break;
                    }
                }
            }
            if (doBreak)
            {
                break;
            }
        }
         SoundManager.Instance.PlaySound(SoundManager.Instance.tutoWoosh);
        GameManager.MainCamera.transform.DOMove(originalCameraPos, labelDelay);
        GameManager.MainCamera.transform.DORotate(originalCameraRot, labelDelay);

        //Call for tutorial
        if (TutorialManager.Instance != null && TutorialManager.Instance.baseTutorialOngoing && TutorialManager.Instance.baseStepIndex == 12)
        {
            TutorialManager.Instance.BaseTutorialNextStep();
        }

        //Score recipes
        List<IngredientType> types = new List<IngredientType>();
        foreach (IngredientScript ing in skeweredIngredients)
        {
            types.Add(ing.ingredient.type);
        }

        if (validSkewer)
        {
            // Recipes are only checked on a valid skewer. An invalid one just shows the invalid
            // message.
            if (GameRecipeManager.Instance.CheckRecipe(types) == true)
            {
                GameRecipeManager.Instance.ScoreRecipe();
                yield return new WaitForSeconds(GameRecipeManager.Instance.recipeScoringTime);
            }
        }
        else
        {
            invalidSkewer.SetActive(true); ;
        }
        yield return new WaitForSeconds(rankStampDelay);
        int index = -1;


        //Rank stamp, showcasing how the player performed
        foreach (Vector2Int vector in stampScoreThresholds)
        {
            if (skewerScore > vector.x)
            {
                index = vector.y;
            }
        }
        if (index >= 0)
        {
            ShowRankStamp(index);
        }

        if (GameEndManager.Instance != null)
        {
            //Create the skewer in the end boards
            GameEndManager.Instance.CreateSkewer(types, skewerScore);
        }
        yield return new WaitForSeconds(0.6f);

        //Score pops on screen, called from the recipe canvas
        skewerScoreAnim.SetTrigger("add");

        // The running total only takes the skewer score here, after the per-ingredient phase and
        // the recipe scoring have finished.
        score += skewerScore;
        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(1f);
        // From here a tap in Update calls StopScoring.
        tapToContinue.SetActive(true);
        waitingToStop = true;
    }

    /// <summary>
    /// Animate a title in UI
    /// </summary>
    /// <param name="_rect"></param>
    private void AnimateTitle(RectTransform _rect)
    {
        // Drawn last so the title sits on top of the other titles sharing this parent.
        _rect.SetAsLastSibling();
        float scaleCache = _rect.lossyScale.x;
        Vector2 originalPos = _rect.anchoredPosition;
        _rect.gameObject.SetActive(true);
        // The title enters five times larger and 1000 units below its place, then settles at 1.75
        // while flying back. After a hold of labelDelay it shrinks to 0 in 0.2 s and is disabled.
        _rect.localScale = Vector3.one * 5;
        _rect.DOScale(Vector3.one * 1.75f, labelDelay * 0.5f).OnComplete(() =>
        {
            _rect.DOScale(0, 0.2f).SetDelay(labelDelay).SetEase(Ease.InBack, 1.1f).OnComplete(() =>
            {
                _rect.gameObject.SetActive(false);
                // The scale is restored after hiding so the next call captures the same base
                // scale.
                _rect.localScale = Vector3.one * scaleCache;
            });
        });
        _rect.anchoredPosition += Vector2.down * 1000;
        _rect.DOLocalMove(originalPos, labelDelay * 0.5f).OnComplete(() =>
        {
            _rect.DOShakeAnchorPos(labelDelay * 0.4f, 50, 100, 90, false, true);
        });
    }
    private void AnimateTitle(RectTransform _rect, float _timeBeforeLeaving)
    {
        _rect.SetAsLastSibling();
        // Same sequence as the overload above, but the hold before leaving is given by the caller.
        float scaleCache = _rect.localScale.x;
        Vector2 originalPos = _rect.anchoredPosition;
        _rect.gameObject.SetActive(true);
        _rect.localScale = Vector3.one * 5;
        _rect.DOScale(Vector3.one * 1.75f, labelDelay * 0.5f).OnComplete(() =>
        {
            _rect.DOScale(0, 0.2f).SetDelay(_timeBeforeLeaving).SetEase(Ease.InBack, 1.1f).OnComplete(() =>
            {
                _rect.gameObject.SetActive(false);
                _rect.localScale = Vector3.one * scaleCache;
            });
        });
        _rect.anchoredPosition += Vector2.down * 1000;
        _rect.DOLocalMove(originalPos, labelDelay * 0.5f).OnComplete(() =>
        {
            _rect.DOShakeAnchorPos(labelDelay * 0.4f, 50, 100, 90, false, true);
        });
    }

    /// <summary>
    /// Animate a rank stamp that informs the player of the scoring of a level
    /// </summary>
    /// <param name="_rect"></param>
    /// <param name="_sizeDelta"></param>
    private void AnimateStamp(RectTransform _rect, Vector2 _sizeDelta)
    {
        Vector2 originalPos = _rect.anchoredPosition;
        // Animates sizeDelta rather than scale, starting at five times the target size.
        _rect.sizeDelta = _sizeDelta * 5;
        _rect.DOSizeDelta(_sizeDelta, labelDelay * 0.5f);
        _rect.anchoredPosition += Vector2.down * 1000;
        _rect.DOAnchorPos(originalPos, labelDelay * 0.5f).OnComplete(() =>
        {
            _rect.DOShakeAnchorPos(labelDelay * 0.2f, 50, 100, 90, false, true);
        });
    }

    /// <summary>
    /// Called by the player when they click, either skip the step, or exit the game
    /// </summary>
    public void StopScoring()
    {
        //Components activated like HUD, images to show the player where to touch the screen, particles on the skewer,...
        newSkewerScoreText.DOFade(0, 1);
        // The stamp is hidden here because ScoringPhase leaves it visible until the player taps.
        HideRankStamp();
        tapToContinue.SetActive(false);
        invalidSkewer.SetActive(false);

        //Call to recipe manager to stop calculating the score of the recipe
        GameRecipeManager.Instance.StopScoring();
        SkewerManager.Instance.SkewerExit();

        //Exit animation
        skewerScoreAnim.SetTrigger("hide");
        // Waits one second so the "hide" trigger can play before the object is disabled.
        StartCoroutine(DeactivateScoreAnim());
        foreach (Label label in labels)
        {
            label.gameObject.SetActive(false);
        }

        //Go back to customer wait
        if (willEndGame)
        {
            GameManager.Instance.EndGame();
        }
        //For a new round
        else
        {
            SkewerUIManager.Instance.NewSkewer();
        }
    }
    IEnumerator DeactivateScoreAnim()
    {
        yield return new WaitForSeconds(1f);
        skewerScoreAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables the rank stamp at the index of the SO
    /// </summary>
    /// <param name="index"></param>
    public void ShowRankStamp(int index)
    {
        SoundManager.Instance.PlaySound(SoundManager.Instance.stamp);

        rankStamp.sprite = rankStampSprites[index];
        rankStamp.gameObject.SetActive(true);
        AnimateStamp(rankRect, rankStampSizes[index]);

    }
    #endregion

    /// <summary>
    /// Hides the grey panels
    /// </summary>
    public void HideScorePanel()
    {
        print("Hiding Score Panel");
        // ShowScorePanel returns to the x saved here, so it relies on this having been called
        // first.
        initialPos = scorePanelRT.anchoredPosition.x;
        scorePanelRT.DOAnchorPos(new Vector2(160, scorePanelRT.anchoredPosition.y), 0.5f);
    }

    /// <summary>
    /// Shows the grey panels
    /// </summary>
    public void ShowScorePanel()
    {
        print("ShowingScorePanel");
        scorePanelRT.DOAnchorPos(new Vector2(initialPos, scorePanelRT.anchoredPosition.y), 0.5f);
    }


    /// <summary>
    /// Called by the user when gets points
    /// </summary>
    public void GainSkewerScore(int _scoreGained, float _smoothSpeed)
    {
        DisplaySkewerScoreMessage(_scoreGained);
        skewerSmoothSpeed = _smoothSpeed;
        skewerScore += _scoreGained;
    }

    /// <summary>
    /// Updates the best score if new score is higher
    /// </summary>
    public void UpdateBest()
    {
        if (score > bestScore)
        {
            bestScore = score;
            newBest = true;
            bestScoreText.text = "BEST : " + bestScore.ToString();
        }
    }
    void Update()
    {
        //Smooth the improvement of score so that it looks organic
        smoothingSkewerScore = Mathf.SmoothDamp(smoothingSkewerScore, skewerScore, ref reference, skewerSmoothSpeed);
        // The three skewer texts show the same smoothed value, rounded to whole points.
        skewerScoreText.text = (Mathf.RoundToInt(smoothingSkewerScore).ToString());
        newSkewerScoreText.text = (Mathf.RoundToInt(smoothingSkewerScore).ToString());
        staticSkewerScoreText.text = (Mathf.RoundToInt(smoothingSkewerScore).ToString());

        smoothingScore = Mathf.SmoothDamp(smoothingScore, score, ref reference2, scoreSmoothSpeed);
        scoreText.text = (Mathf.RoundToInt(smoothingScore).ToString());

        // The flag is cleared before StopScoring so a single release triggers it only once.
        if (waitingToStop && InputUtility.Released(0))
        {
            waitingToStop = false;
            StopScoring();
        }

        // The nesting means each threshold is only tested once the one below it is reached, so
        // thresholds are expected to rise from one to three stars. The twoShown, threeShown and
        // panelsHidden flags make each step run once.
        UpdateBest();
        //Show more star thresholds as the score goes up
        if (score >= oneStarScore)
        {
            // Reaching the one-star score reveals the two-star panel, and the two-star score
            // reveals the three-star panel.
            if (!twoShown)
            {
                print("showing 2");
                twoShown = true;
                twoStarThresholdPanelRt.DOAnchorPos(new Vector2(starThresholdXPos, starThresholdShownYPos), 0.5f);
                UnlockStar(1);
            }
            if (score >= twoStarScore)
            {
                if (!threeShown)
                {
                    print("showing 3");
                    threeShown = true;
                    threeStarThresholdPanelRt.DOAnchorPos(new Vector2(starThresholdXPos, starThresholdShownYPos), 0.5f);
                    UnlockStar(2);
                }
                if (score >= threeStarScore)
                {
                    if (!panelsHidden)
                    {
                        print("hiding panels");
                        oneStarThresholdPanelRt.DOAnchorPos(new Vector2(starThresholdXPos, starThresholdHiddenYPos), 0.5f);
                        twoStarThresholdPanelRt.DOAnchorPos(new Vector2(starThresholdXPos, starThresholdHiddenYPos), 0.5f);
                        threeStarThresholdPanelRt.DOAnchorPos(new Vector2(starThresholdXPos, starThresholdHiddenYPos), 0.5f);
                        RectTransform bestRT = bestScoreText.GetComponent<RectTransform>();
                        // Moves the best-score text up by 33 once the threshold panels are gone.
                        bestRT.DOAnchorPos(new Vector2(bestRT.anchoredPosition.x, bestRT.anchoredPosition.y + 33), 0.5f);
                        UnlockStar(3);
                        panelsHidden = true;
                    }
                }
            }
        }
    }
}
