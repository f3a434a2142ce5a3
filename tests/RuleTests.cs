/*
 * Checks game rules through their methods and counted frames: cooking and burning times for whole
 * and cut pieces, how maluses break the scoring streak, and how a level's stored completion only
 * grows with the star thresholds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : Play
{
    [Fact]
    public void CookingAndBurningTimesDependOnTheCut()
    {
        StartLevel("Kitchen1");
        Quiet();
        IngredientScript whole = Spawn("Chicken", new Vector3(-3, 0.5f, -3));
        IngredientScript cut = Spawn("Chicken", new Vector3(3, 0.5f, -3), cut: true);
        float start = Time.time, wholeCooked = 0f, cutCooked = 0f, cutBurnt = 0f;
        // Runs at most 12 s of frames, 60 × 12, and stops as soon as the cut chicken has burnt.
        for (int frame = 0; frame < 60 * 12 && cutBurnt == 0f; frame++)
        {
            Engine.Frame();
            // Each frame calls OnCook on the whole chicken until it is cooked and records the time
            // since start.
            if (whole != null && !whole.cooked) { whole.OnCook(); if (whole.cooked) wholeCooked = Time.time - start; }
            // The cut chicken is destroyed when it burns, so the first frame it reads null gives
            // the burning time.
            if (cut == null) { cutBurnt = Time.time - start; continue; }
            bool wasCooked = cut.cooked;
            // OnCook must return the cooked state from before this call.
            Assert.Equal(wasCooked, cut.OnCook());
            if (!wasCooked && cut.cooked) cutCooked = Time.time - start;
        }
        Assert.InRange(wholeCooked, Content.meat.uncutCookingTime - 0.05f, Content.meat.uncutCookingTime + 0.05f);
        Assert.InRange(cutCooked, Content.meat.cutCookingTime - 0.05f, Content.meat.cutCookingTime + 0.05f);
        // Burning is timed from the moment the piece was cooked, with 0.1 s of slack above.
        Assert.InRange(cutBurnt, cutCooked + Content.meat.cutBurningTime - 0.05f, cutCooked + Content.meat.cutBurningTime + 0.1f);
        Assert.DoesNotContain(GameManager.Instance.ingredients, i => i.cut);
        NoErrors();
    }

    [Fact]
    public void UncutAndUncookedMalusesBreakTheStreak()
    {
        StartLevel("Kitchen1");
        Quiet();
        // Each name is the first of two whose type the current constraints allow, so no ingredient
        // voids the skewer.
        string uncut = new[] { "Beef", "Artichoke" }.First(n => !SkewerConstraintManager.Instance.constraintTypes.Contains(Content.ingredients[n].type));
        string plain = new[] { "Salmon", "Fig" }.First(n => !SkewerConstraintManager.Instance.constraintTypes.Contains(Content.ingredients[n].type));
        Assert.DoesNotContain(Content.ingredients["Chicken"].type, SkewerConstraintManager.Instance.constraintTypes);
        // Four stunned ingredients in a line along z, each with a different mix of cut and cooked.
        Spawn(uncut, new Vector3(0, 0.5f, 5), cut: false, cooked: true).Stun(60f, false, false);
        Spawn("Chicken", new Vector3(0, 0.5f, 2), cut: true, cooked: false).Stun(60f, false, false);
        Spawn(plain, new Vector3(0, 0.5f, -1), cut: true, cooked: true).Stun(60f, false, false);
        Spawn(plain, new Vector3(0, 0.5f, -4), cut: false, cooked: false).Stun(60f, false, false);
        Host.Wait(0.5f);
        Press("SkipButton");
        // 14 s lets the skip's skewer finish and be scored.
        Host.Wait(14f);
        // A malus resets the streak; the next ingredient counts as its second step
        Assert.Equal(-Content.settings.uncutMalus - Content.settings.uncookedMalus + Content.settings.streakScores[1] + Content.settings.streakScores[2], ScoreManager.Instance.skewerScore);
        NoErrors();
    }

    [Fact]
    public void CompletionOnlyGrowsWithTheStarThresholds()
    {
        StartLevel("Kitchen1");
        GameEndManager end = GameEndManager.Instance;
        LevelData level = SpawnManager.Instance.levelData;
        (int before, int shown, int after)[] cases =
        {
            (0, level.oneStarScore - 1, 0), (0, level.oneStarScore, 1), (0, level.twoStarScore, 2), (0, level.threeStarScore, 3),
            (1, level.oneStarScore - 1, 1), (1, level.twoStarScore, 2), (2, level.oneStarScore, 2), (2, level.threeStarScore, 3), (3, 0, 3),
        };
        foreach ((int before, int shown, int after) c in cases)
        {
            end.levelCompletions[level.levelIndex] = c.before;
            end.shownScore = c.shown;
            end.UpdateCompletion();
            Assert.Equal(c.after, end.levelCompletions[level.levelIndex]);
        }
        // An empty completions array is grown to 1000 entries. The shown score left by the last
        // case is 0, so this level's entry stays at 0.
        end.levelCompletions = new int[0];
        end.UpdateCompletion();
        Assert.Equal(1000, end.levelCompletions.Length);
        Assert.Equal(0, end.levelCompletions[level.levelIndex]);
    }
}
