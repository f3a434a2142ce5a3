/*
 * Runs the end-of-level sequence and the scene loads after it. EndGameCoroutine stops spawning and
 * shows the level-completed banner. It then moves the camera to each skewer display in turn and
 * adds that skewer's score through ScoreSkewer. Next it slides in the end panel, adds any
 * skipped-time bonus, rates the level with UpdateCompletion and lights the earned stars before
 * showing the buttons. While textShowing is set, FixedUpdate counts shownScore toward score. The
 * skewers list filled by CreateSkewer is read by display index, so skewers are expected in display
 * order.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameEndManager : MonoBehaviour
{
    public static GameEndManager Instance;

    /// <summary>
    /// Filled by CreateSkewer and read by index in the end loop, one entry per display, so it needs
    /// at least as many entries as there are displayed skewers.
    /// </summary>
    public List<GameEndSkewer> skewers;
    /// <summary>
    /// Stars earned per level, indexed by levelIndex and holding 0 to 3.
    /// </summary>
    public int[] levelCompletions;

    [Header("End Skewers")]
    public Transform skewersParent;
    public GameEndSkewer gameEndSkewer;
    public float iconDistance;
    public Vector2 meatSize;
    public Vector2 veggieSize;
    public Vector2 fruitSize;
    public IngredientFamily meatFamily;
    public IngredientFamily veggieFamily;
    public IngredientFamily fruitFamily;
    public float skewerVisibleY;
    public float skewerHiddenY;
    public List<float> skewerXs;

    [Header("End Cinematic Elements")]
    public int score;
    public int shownScore;
    public TextMeshProUGUI endScoreText;
    public RectTransform levelCompletedTransform;
    public RectTransform endScoreRt;
    public int cinematicScoreSize;
    public Vector2 cinematicScorePosition;

    [Header("End Screen Elements")]
    public bool textShowing;
    public GameObject backToMenuButton;
    public GameObject retryButton;
    public GameObject nextButton;
    public TextMeshProUGUI endMultiplierText;
    public Vector2 scorePosition;

    [Header("Stars")]
    public TextMeshProUGUI oneStarText;
    public TextMeshProUGUI twoStarText;
    public TextMeshProUGUI threeStarText;
    public Color lockedStarColor;
    public Color unlockedStarColor;
    public Image starOne;
    public Image starTwo;
    public Image starThree;

    [Header("Delays and Durations")]
    public float levelCompletedDuration;
    public float gameEndScreenDelay;
    public float gameEndDelay;
    public float bonusMultiplierDuration;
    public TMPro.TextMeshProUGUI bonusMultiplierText;
    public float endMultiplierDelay;
    public float newBestDelay;
    public float buttonsDelay;
    public float starLightingDelay;

    public bool gameEnding;
    public RectTransform gameEndRt;

    public int skewerAmount;

    GameEndSkewer newSkewer;

    /// <summary>
    /// These flags make UnlockStar play the star sound only on a change from locked to unlocked.
    /// </summary>
    bool oneLocked;
    bool twoLocked;
    bool threeLocked;

    IEnumerator EndGameCoroutine()
    {
        foreach (IngredientScript currentIngredient in FindObjectsOfType<IngredientScript>())
        {
            currentIngredient.Stun(false, false);
        }
        SpawnManager.Instance.enabled = false;
        ScoreManager.Instance.skewerScoreText.gameObject.SetActive(false);
        ScoreManager.Instance.staticSkewerScoreText.gameObject.SetActive(false);
        gameEnding = true;
        // Reset here so the total is built only from the skewers scored below plus the bonus.
        score = 0;
        // Locking all three stars sets their locked flags, so each star unlocked later plays its
        // sound.
        LockStar(1);
        LockStar(2);
        LockStar(3);
        backToMenuButton.SetActive(false);
        retryButton.SetActive(false);
        nextButton.SetActive(false);
        yield return new WaitForSeconds(1f);
        ScoreManager.Instance.skewerScoreText.gameObject.SetActive(false);
        ScoreManager.Instance.staticSkewerScoreText.gameObject.SetActive(false);
        SkewerCounter.Instance.Hide();
        ScoreManager.Instance.HideScorePanel();
        levelCompletedTransform.gameObject.SetActive(true);
        levelCompletedTransform.localScale = Vector3.zero;
        levelCompletedTransform.DOScale(Vector3.one, levelCompletedDuration).SetEase(Ease.OutBack, 1.02f);
        yield return new WaitForSeconds(levelCompletedDuration);

        float cameraTransitionTime = 1f;

        // One pass per displayed skewer, each starting with a 2 s wait, so three displays take at
        // least 6 s.
        for(int i = 0; i < SkewerDisplayManager.Instance.displayedSkewers; i++)
        {
            yield return new WaitForSeconds(2f);
            // Copied because the callback below runs 0.8 s later, after the for loop has already
            // advanced its single shared i.
            int currentDisplay = i;
            // Only the first pass raises the banner by 300 units and brings in the score text at
            // cinematic size; setting textShowing starts the FixedUpdate counter.
            if (i == 0)
            {
                levelCompletedTransform.DOAnchorPos(levelCompletedTransform.anchoredPosition + new Vector2(0f, 300f), cameraTransitionTime).SetEase(Ease.OutBack, 1.01f);
                endScoreText.gameObject.SetActive(true);
                textShowing = true;
                ScoreManager.Instance.scoreText.gameObject.SetActive(false);
                endScoreText.fontSize = cinematicScoreSize;
                endScoreRt.anchoredPosition = cinematicScorePosition;
                endScoreRt.localScale = Vector3.zero;
                endScoreRt.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack, 1.01f);
            }

            // A tween from the current position to itself serves as a 0.8 s timer, so the skewer
            // is scored and its effects fire while the camera is still arriving.
            transform.DOMove(transform.position, 0.8f).OnComplete(()=> 
            {
                ScoreSkewer(skewers[currentDisplay]);
                foreach (ParticleSystem fx in SkewerDisplayManager.Instance.displays[currentDisplay].GetComponentsInChildren<ParticleSystem>())
                {
                    fx.Play();
                }
                SoundManager.Instance.PlaySound(SoundManager.Instance.partyCannon);
            });
            GameManager.MainCamera.transform.DORotate(Vector3.right * 90f, cameraTransitionTime).SetEase(Ease.InOutExpo);
            // Moves only along z to the display's depth, keeping x and y, then shakes when it
            // arrives.
            GameManager.MainCamera.transform.DOMove(new Vector3(GameManager.MainCamera.transform.position.x, GameManager.MainCamera.transform.position.y, SkewerDisplayManager.Instance.displays[i].position.z), cameraTransitionTime).SetEase(Ease.InOutExpo).OnComplete(()=> 
            {
                GameManager.MainCamera.DOShakePosition(0.4f, 0.15f, 30, 90f);
            });
        }

        yield return new WaitForSeconds(2f);
        ScoreManager.Instance.skewerScoreText.gameObject.SetActive(false);
        ScoreManager.Instance.staticSkewerScoreText.gameObject.SetActive(false);
        GameManager.MainCamera.transform.DOMove(new Vector3(GameManager.MainCamera.transform.position.x, GameManager.MainCamera.transform.position.y, SkewerDisplayManager.Instance.endTransform.position.z), 1.5f).SetEase(Ease.InOutExpo);
        endMultiplierText.gameObject.SetActive(false);
        newBest.SetActive(false);
        yield return new WaitForSeconds(gameEndScreenDelay);
        oneStarText.text = SpawnManager.Instance.levelData.oneStarScore.ToString();
        twoStarText.text = SpawnManager.Instance.levelData.twoStarScore.ToString();
        threeStarText.text = SpawnManager.Instance.levelData.threeStarScore.ToString();
        gameEndRt.gameObject.SetActive(true);
        // gameEndRt starts 700 units up, so animating it to zero slides the panel down into view.
        gameEndRt.DOAnchorPos(Vector2.zero, 0.8f);
        endScoreRt.DOAnchorPos(scorePosition, 0.6f);
        endScoreRt.DOScale(new Vector3(0.75f, 0.75f, 1f), 0.6f).SetEase(Ease.OutBack, 1.01f);
        levelCompletedTransform.DOAnchorPos(levelCompletedTransform.anchoredPosition + new Vector2(0f, -140f), 0.8f);
        yield return new WaitForSeconds(1.5f);
        if (SkewerUIManager.Instance.currentBonusAmount > 0)
        {
            endMultiplierText.gameObject.SetActive(true);
            endMultiplierText.text = "SKIPPED TIME BONUS : +" + SkewerUIManager.Instance.currentBonusAmount.ToString();
            score += SkewerUIManager.Instance.currentBonusAmount;
            endMultiplierText.GetComponent<RectTransform>().localScale = Vector3.zero;
            endMultiplierText.GetComponent<RectTransform>().DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack, 1.01f);
            // Sets the counter step from the bonus: a 100-point bonus counts up by 5, while a
            // 40-point bonus gives 2, which is raised to 3.
            scoreIncrement = Mathf.RoundToInt(SkewerUIManager.Instance.currentBonusAmount / 20f);
            if (scoreIncrement < 3)
                scoreIncrement = 3;
            yield return new WaitForSeconds(endMultiplierDelay);
        }

        // Gives the counter time to advance before the rating reads shownScore.
        yield return new WaitForSeconds(starLightingDelay);

        // Rates from shownScore, the value counted so far, not from score.
        UpdateCompletion();

        // Lights stars one at a time, with a pause between each, up to the stored count; a stored
        // 2 lights two.
        if(levelCompletions[SpawnManager.Instance.levelData.levelIndex] > 0)
        {
            UnlockStar(1);
            yield return new WaitForSeconds(starLightingDelay);
            if (levelCompletions[SpawnManager.Instance.levelData.levelIndex] > 1)
            {
                UnlockStar(2);
                yield return new WaitForSeconds(starLightingDelay);
                if (levelCompletions[SpawnManager.Instance.levelData.levelIndex] > 2)
                {
                    UnlockStar(3);
                    yield return new WaitForSeconds(starLightingDelay);
                }
            }
        }

        if (ScoreManager.Instance.newBest)
        {
            newBest.SetActive(true);
            yield return new WaitForSeconds(newBestDelay);
        }
        // The buttons appear in this order, buttonsDelay apart.
        backToMenuButton.SetActive(true);
        yield return new WaitForSeconds(buttonsDelay);
        retryButton.SetActive(true);
        yield return new WaitForSeconds(buttonsDelay);
        nextButton.SetActive(true);
    }

    private void Awake()
    {
        Instance = this;
        // Caches the RectTransform that Start and the coroutine move as endScoreRt.
        endScoreRt = endScoreText.GetComponent<RectTransform>();
    }
    // Start is called before the first frame update
    void Start()
    {
        gameEndRt.anchoredPosition = new Vector2(0f, 700f);
        gameEndRt.gameObject.SetActive(false);
        gameEndSkewer.gameObject.SetActive(false);
        levelCompletedTransform.gameObject.SetActive(false);
        endScoreText.gameObject.SetActive(false);
        backToMenuButton.SetActive(false);
        // Recreated here, so the list starts empty each time the scene loads.
        skewers = new List<GameEndSkewer>();
    }

    /// <summary>
    /// Makes a hidden end-screen copy of the skewer template for one finished skewer. The copy is
    /// parented to skewersParent, parked at 9999, 9999, filled from the ingredient list, given its
    /// score and appended to skewers.
    /// </summary>
    public void CreateSkewer(List<IngredientType> compoundIngredients, int score)
    {
        newSkewer = Instantiate(gameEndSkewer.gameObject, skewersParent).GetComponent<GameEndSkewer>();
        newSkewer.gameObject.SetActive(true);
        newSkewer.GetComponent<RectTransform>().anchoredPosition = new Vector2(9999, 9999);
        newSkewer.Create(compoundIngredients);
        skewers.Add(newSkewer);
        newSkewer.score = score;
        newSkewer.Hide();
        skewerAmount++;
    }

    public void EndGame()
    {
        SkewerManager.Instance.FadeOutBackground();
        ScoreManager.Instance.tapToContinue.SetActive(false);
        foreach (GameObject constraint in SkewerConstraintManager.Instance.constraints)
        {
            constraint.SetActive(false);
        }
        // Moves the base tutorial on one step when one is running.
        if (TutorialManager.Instance != null && TutorialManager.Instance.baseTutorialOngoing)
            TutorialManager.Instance.BaseTutorialNextStep();
        StartCoroutine(EndGameCoroutine());
    }

    public void UpdateScoreText()
    {
        endScoreText.text = "SCORE : " + shownScore;
    }

    /// <summary>
    /// Only ever raises the stored star count for the current level; the nesting assumes
    /// oneStarScore ≤ twoStarScore ≤ threeStarScore. With thresholds 100, 200 and 300 and a stored
    /// 2, a shownScore of 150 keeps 2, while 320 stores 3. A stored 3 falls through unchanged.
    /// </summary>
    public void UpdateCompletion()
    {
        // An empty array gets 1000 slots, after which levelIndex must stay below 1000.
        if(levelCompletions.Length < 1)
        {
            levelCompletions = new int[1000];
        }
        if (levelCompletions[SpawnManager.Instance.levelData.levelIndex] < 1)
        {
            if (shownScore >= SpawnManager.Instance.levelData.oneStarScore)
            {
                if (shownScore >= SpawnManager.Instance.levelData.twoStarScore)
                {
                    if (shownScore >= SpawnManager.Instance.levelData.threeStarScore)
                    {
                        levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 3;
                        return;
                    }
                    levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 2;
                    return;
                }
                levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 1;
                return;
            }
            levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 0;
            return;
        }
        if (levelCompletions[SpawnManager.Instance.levelData.levelIndex] < 2)
        {
            if (shownScore >= SpawnManager.Instance.levelData.twoStarScore)
            {
                if (shownScore >= SpawnManager.Instance.levelData.threeStarScore)
                {
                    levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 3;
                    return;
                }
                levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 2;
                return;
            }
            levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 1;
            return;
        }
        if (levelCompletions[SpawnManager.Instance.levelData.levelIndex] < 3)
        {
            if (shownScore >= SpawnManager.Instance.levelData.threeStarScore)
            {
                levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 3;
                return;
            }
            levelCompletions[SpawnManager.Instance.levelData.levelIndex] = 2;
            return;
        }
    }

    /// <summary>
    /// Sets all three star visuals from the stored count, with no waits: 0 locks all of them, 1 and
    /// 2 unlock that many, and 3 or more unlocks all.
    /// </summary>
    public void UpdateStars()
    {
        if(levelCompletions[SpawnManager.Instance.levelData.levelIndex] < 1)
        {
            LockStar(1);
            LockStar(2);
            LockStar(3);
            return;
        }
        if (levelCompletions[SpawnManager.Instance.levelData.levelIndex] < 2)
        {
            UnlockStar(1);
            LockStar(2);
            LockStar(3);
            return;
        }
        if (levelCompletions[SpawnManager.Instance.levelData.levelIndex] < 3)
        {
            UnlockStar(1);
            UnlockStar(2);
            LockStar(3);
            return;
        }
        if (levelCompletions[SpawnManager.Instance.levelData.levelIndex] >= 3)
        {
            UnlockStar(1);
            UnlockStar(2);
            UnlockStar(3);
            return;
        }
    }

    /// <summary>
    /// Indexes other than 1 and 2 fall through to star three; unlocking colours the star and clears
    /// its threshold text.
    /// </summary>
    public void UnlockStar(int index)
    {
        if(index == 1)
        {
            if (oneLocked)
            {
                oneLocked = false;
                SoundManager.Instance.PlaySound(SoundManager.Instance.star);
            }
            starOne.color = unlockedStarColor;
            oneStarText.text = "";
            return;
        }
        if (index == 2)
        {
            if (twoLocked)
            {
                twoLocked = false;
                SoundManager.Instance.PlaySound(SoundManager.Instance.star);
            }
            starTwo.color = unlockedStarColor;
            twoStarText.text = "";
            return;
        }
        if (threeLocked)
        {
            threeLocked = false;
            SoundManager.Instance.PlaySound(SoundManager.Instance.star);
        }
        starThree.color = unlockedStarColor;
        threeStarText.text = "";
    }
    /// <summary>
    /// Indexes other than 1 and 2 mean star three; the star takes the locked colour and shows the
    /// score it needs.
    /// </summary>
    public void LockStar(int index)
    {
        if (index == 1)
        {
            if (!oneLocked)
                oneLocked = true;
            starOne.color = lockedStarColor;
            oneStarText.text = SpawnManager.Instance.levelData.oneStarScore.ToString();
            return;
        }
        if (index == 2)
        {
            if (!twoLocked)
                twoLocked = true;
            starTwo.color = lockedStarColor;
            twoStarText.text = SpawnManager.Instance.levelData.twoStarScore.ToString();
            return;
        }
        if (!threeLocked)
            threeLocked = true;
        starThree.color = lockedStarColor;
        threeStarText.text = SpawnManager.Instance.levelData.threeStarScore.ToString();
    }

    int i;
    int scoreIncrement;

    /// <summary>
    /// Moves shownScore toward score by scoreIncrement each physics step, snapping when it is
    /// within one step. With shownScore 0, score 10 and a step of 3, it shows 3, 6, 9, then 10. It
    /// counts down the same way when shownScore is higher.
    /// </summary>
    private void FixedUpdate()
    {
        if (textShowing)
        {

            if(shownScore != score)
            {
                if (shownScore > score)
                {
                    if (shownScore - score > scoreIncrement)
                    {
                        shownScore -= scoreIncrement;
                    }
                    else
                        shownScore = score;
                }
                else
                {
                    if (score - shownScore > scoreIncrement)
                    {
                        shownScore += scoreIncrement;
                    }
                    else
                        shownScore = score;
                }
            }
            UpdateScoreText();
        }
    }

    public GameObject newBest;

    /// <summary>
    /// Pending scene load shared by the restart, next-level and menu coroutines.
    /// </summary>
    AsyncOperation ao;

    /// <summary>
    /// This overload always saves; the bool overload lets callers skip saving.
    /// </summary>
    public void BackToMenu()
    {
        StartCoroutine("LoadMenu");
    }
    public void BackToMenu(bool saveData)
    {
        StartCoroutine(LoadMenu(saveData));
    }

    public void RestartLevel(bool saveData)
    {
        StartCoroutine(RestartLevelCoroutine(saveData));
    }

    /// <summary>
    /// Reloads the active scene but holds activation for 0.5 s of scaled time, so the opening
    /// screen's close runs before the switch.
    /// </summary>
    IEnumerator RestartLevelCoroutine(bool saveData)
    {
        OpeningScreen.Instance.Close();
        if(saveData)
            DataManager.Instance.Save(true);
        ao = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        ao.allowSceneActivation = false;
        yield return new WaitForSeconds(.5f);
        ao.allowSceneActivation = true;
    }

    public void NextLevel(bool saveData)
    {
        StartCoroutine(NextLevelCoroutine(saveData));
    }

    IEnumerator NextLevelCoroutine(bool saveData)
    {
        OpeningScreen.Instance.Close();
        if (saveData)
            DataManager.Instance.Save(true);
        // Depends on the next level being the next scene in build order.
        ao = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
        ao.allowSceneActivation = false;
        yield return new WaitForSeconds(.5f);
        ao.allowSceneActivation = true;
    }

    /// <summary>
    /// Sets the counter step from this skewer's score and adds the score to the total: 400 points
    /// counts up by 8, while 100 points gives 2, which is raised to 3.
    /// </summary>
    public void ScoreSkewer(GameEndSkewer skewer)
    {
        scoreIncrement = Mathf.RoundToInt(skewer.score / 50f);
        if (scoreIncrement < 3)
            scoreIncrement = 3;
        score += skewer.score;
    }

    IEnumerator LoadMenu()
    {
        OpeningScreen.Instance.Close();
        DataManager.Instance.Save(true);
        ao = SceneManager.LoadSceneAsync("Menu");
        ao.allowSceneActivation = false;
        yield return new WaitForSeconds(.5f);
        ao.allowSceneActivation = true;
    }
    IEnumerator LoadMenu(bool saveData)
    {
        OpeningScreen.Instance.Close();
        if(saveData)
            DataManager.Instance.Save(true);
        ao = SceneManager.LoadSceneAsync("Menu");
        ao.allowSceneActivation = false;
        yield return new WaitForSeconds(.5f);
        ao.allowSceneActivation = true;
    }
}
