using UnityEngine;

public class SkewerUIManager : MonoBehaviour
{
    public static SkewerUIManager Instance;

    // Index of the current skewer of the level
    public int currentSkewer;

    // Time left before the skewer comes
    public float timeLeft;
    public bool counting;
    public float countdownSpeed = 1;

    // Points won by skipping time
    public int currentBonusAmount;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The base and timer tutorials start the first skewer themselves
        if (TutorialManager.Instance != null && (TutorialManager.Instance.baseTutorialEnabled || TutorialManager.Instance.timerTutorialEnabled))
            return;

        StartSkewer();
    }

    void Update()
    {
        if (!counting)
            return;

        timeLeft -= Time.deltaTime * countdownSpeed;
        if (timeLeft <= 0)
        {
            timeLeft = 0;
            Skew();
        }
    }

    public void StartSkewer()
    {
        timeLeft = SpawnManager.Instance.levelData.levelTime;
        countdownSpeed = 1;
        counting = true;
        ScoreManager.Instance.willEndGame = currentSkewer >= SpawnManager.Instance.levelData.skewerAmount - 1;
    }

    // Called after a skewer's scoring
    public void NewSkewer()
    {
        currentSkewer++;

        SkewerCounter.Instance.Show();
        InteractionManagerManager.Instance.Reactivate();
        SpawnManager.Instance.ResumeSpawning();
        SkewerConstraintManager.Instance.DrawConstraints();

        StartSkewer();
    }

    // Skews now, the time left is won as a bonus
    public void SkipTime()
    {
        if (!counting)
            return;

        currentBonusAmount += Mathf.RoundToInt(timeLeft);
        timeLeft = 0;
        Skew();
    }

    void Skew()
    {
        // The base tutorial holds the skewer back until the ingredients are ready
        if (TutorialManager.Instance != null && TutorialManager.Instance.baseTutorialOngoing && !TutorialManager.Instance.canSkew)
            return;

        // Wait for the last skewer to be gone
        if (SkewerManager.Instance.state != SkewerState.Null || GameEndManager.Instance.gameEnding)
            return;

        counting = false;

        if (TutorialManager.Instance != null && TutorialManager.Instance.willForceAngle)
            SkewerManager.Instance.Skew(TutorialManager.Instance.forcedAngle);
        else
            SkewerManager.Instance.Skew();
    }
}
