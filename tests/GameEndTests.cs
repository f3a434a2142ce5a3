/*
 * Plays Kitchen1 to its end through the stub host and checks the end screen's scores, skip bonus,
 * stars and buttons, that a first end's stars and best score reach the menu, and that pause stops
 * the timer while the mute, restart, retry, next level and menu buttons leave the expected muted
 * flag in data.json. PlayAllSkewers drives each skewer the same way: no spawning, three stunned
 * ingredients of an allowed type, a skip, a wait for the scoring and a tap to go on.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameEndTests : Play
{
    // Every skewer of the level, each skipped at once, scored, and tapped through.
    void PlayAllSkewers()
    {
        Quiet();
        for (int s = 0; s < SpawnManager.Instance.levelData.skewerAmount; s++)
        {
            SpawnManager.Instance.canSpawn = false;
            // Picks the first of Chicken, Salmon and Fig whose type the current constraints don't
            // forbid; First throws InvalidOperationException if all three are forbidden.
            string name = new[] { "Chicken", "Salmon", "Fig" }.First(n => !SkewerConstraintManager.Instance.constraintTypes.Contains(Content.ingredients[n].type));
            foreach (float z in new[] { -5f, 0f, 5f }) Spawn(name, new Vector3(0, 0.5f, z), true, true).Stun(60f, false, false);
            Host.Wait(0.5f);
            Press("SkipButton");
            Host.Wait(12f);
            Tap(Vector3.zero);
            Host.Wait(2f);
        }
    }

    [Fact]
    public void EndShowsEachSkewerTheBonusStarsAndButtons()
    {
        StartLevel("Kitchen1");
        PlayAllSkewers();
        Host.Wait(30f);
        GameEndManager end = GameEndManager.Instance;
        Assert.True(end.gameEnding);
        Assert.False(SpawnManager.Instance.enabled);
        Assert.Equal(3, end.skewers.Count);
        Assert.Equal(3, SkewerDisplayManager.Instance.displayedSkewers);
        int bonus = SkewerUIManager.Instance.currentBonusAmount;
        // SkewerUIManager.SkipTime adds Mathf.RoundToInt of the time left to this amount, e.g.
        // 29.6 seconds left adds 30; the test expects the skips to have left it above 0.
        Assert.True(bonus > 0);
        // The final score is every skewer's score plus the bonus, e.g. 90, 80 and 70 with a bonus
        // of 85 make 325.
        Assert.Equal(end.skewers.Sum(s => s.score) + bonus, end.score);
        Assert.Equal(end.score, end.shownScore);
        Assert.Equal("SKIPPED TIME BONUS : +" + bonus, end.endMultiplierText.text);
        // 300 or more expects 3 stars, 150 to 299 expects 2, 50 to 149 expects 1 and below 50
        // none; a score of 200 expects 2.
        int stars = end.score >= 300 ? 3 : end.score >= 150 ? 2 : end.score >= 50 ? 1 : 0;
        Assert.Equal(stars, end.levelCompletions[3]);
        Assert.Equal(end.unlockedStarColor, end.starOne.color);
        Assert.True(end.newBest.activeSelf);
        Assert.True(end.backToMenuButton.activeSelf && end.retryButton.activeSelf && end.nextButton.activeSelf);
        NoErrors();
    }

    // A level started by name on a new save: its first end records its stars, and the menu keeps them and its best.
    [Fact]
    public void FirstEndWithoutASaveRecordsStarsThatTheMenuKeeps()
    {
        Host.Load("Kitchen1");
        Host.Wait(1f);
        PlayAllSkewers();
        Host.Wait(30f);
        GameEndManager end = GameEndManager.Instance;
        int stars = end.score >= 300 ? 3 : end.score >= 150 ? 2 : end.score >= 50 ? 1 : 0;
        Assert.True(stars > 0);
        Assert.Equal(stars, end.levelCompletions[3]);
        Assert.Equal(end.unlockedStarColor, end.starOne.color);
        int best = ScoreManager.Instance.bestScore;
        Assert.True(best > 0);
        Press("backToMenuButton");
        Host.Wait(2f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(stars, MenuManager.Instance.levelCompletions[3]);
        Assert.Equal(best, MenuManager.Instance.bestScores[3]);
        NoErrors();
    }

    [Fact]
    public void PauseMuteRestartNextLevelAndMenu()
    {
        StartLevel("Kitchen1");
        Press("Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameManager.Instance.pauseMenu.activeSelf);
        // With timeScale 0 the stub's Time.deltaTime is 0, so SkewerUIManager.Update subtracts
        // nothing and timeLeft must match exactly a second later.
        Vector3 skewerTime = new Vector3(SkewerUIManager.Instance.timeLeft, 0, 0);
        Host.Wait(1f);
        Assert.Equal(skewerTime.x, SkewerUIManager.Instance.timeLeft);
        Press("Resume");
        Assert.Equal(1f, Time.timeScale);

        Press("Pause");
        Press("Mute");
        Assert.All(FindAll<AudioSource>(), a => Assert.True(a.mute));

        string save = Path.Combine(data, "data.json");
        // Matches the exact text "muted": true with one space after the colon, so it depends on
        // how data.json is written.
        bool SavedMuted() => File.ReadAllText(save).Contains("\"muted\": true");
        Press("Restart");
        Host.Wait(1f);
        Assert.Equal("Kitchen1", SceneManager.GetActiveScene().name);
        Assert.False(SavedMuted());
        Assert.False(GameManager.Instance.muted);

        // The end screen's buttons, once it shows them
        void EndThenPress(string button) { GameEndManager.Instance.EndGame(); Host.Wait(10f); Press(button); Host.Wait(1f); }
        Host.Wait(1f);
        EndThenPress("retryButton");
        Assert.Equal("Kitchen1", SceneManager.GetActiveScene().name);
        Assert.Equal(0, SkewerUIManager.Instance.currentSkewer);
        Press("Pause");
        Press("Mute");
        Press("Resume");
        EndThenPress("nextButton");
        Assert.Equal("Kitchen2", SceneManager.GetActiveScene().name);
        Assert.True(SavedMuted());
        Assert.True(GameManager.Instance.muted);

        Press("Pause");
        Press("Mute");
        Press("Menu");
        Host.Wait(1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(SavedMuted());

        MenuManager.Instance.LoadLevel("Kitchen3");
        Host.Wait(1.5f);
        Press("Pause");
        Press("Mute");
        Press("Resume");
        EndThenPress("backToMenuButton");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.False(SavedMuted());
        NoErrors();
    }
}
