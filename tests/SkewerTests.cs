/*
 * Runs whole skewers. Ingredients are spawned and stunned in place, and the skip button starts the
 * skewer at once. The tests follow it from Skewering to Scoring, then a tap brings the next
 * skewer. Column builds the line to be skewered. Unconstrained picks an ingredient that the
 * current skewer's constraints allow, so that they cannot void the score.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SkewerTests : Play
{
    // Three ingredients in a column, held still, then the skip button: the skewer comes at once.
    IngredientScript[] Column(string name, bool cut, bool cooked, float x = 0f)
    {
        // Three ingredients at z = −5, 0 and 5, on one x, at counter height 0.5.
        IngredientScript[] column = new[] { -5f, 0f, 5f }.Select(z => Spawn(name, new Vector3(x, 0.5f, z), cut, cooked)).ToArray();
        // A 60 s stun keeps them from moving before the skip.
        foreach (IngredientScript i in column) i.Stun(60f, false, false);
        return column;
    }

    /// <summary>
    /// The first name whose type is not constrained. First throws if all of them are.
    /// </summary>
    string Unconstrained(params string[] names) => names.First(n => !SkewerConstraintManager.Instance.constraintTypes.Contains(Content.ingredients[n].type));

    [Fact]
    public void SkipButtonSkewsTheBestLineAndLiftsTheSkewer()
    {
        StartLevel("Kitchen1");
        Quiet();
        IngredientScript[] column = Column("Chicken", false, false);
        // The tomato sits 5 units off the column's line, so it must not be skewered.
        IngredientScript aside = Spawn("Tomato", new Vector3(-5f, 0.5f, 0f));
        aside.Stun(60f, false, false);
        Host.Wait(1f);
        float timeLeft = SkewerUIManager.Instance.timeLeft;
        Press("SkipButton");
        // Skipping turns the time left, rounded, into the bonus.
        Assert.Equal(Mathf.RoundToInt(timeLeft), SkewerUIManager.Instance.currentBonusAmount);
        Assert.Equal(SkewerState.Skewering, SkewerManager.Instance.state);
        Assert.False(SpawnManager.Instance.canSpawn);
        float angle = SkewerManager.Instance.skewerPivot.localEulerAngles.y;
        // About 180° around y, the line along z that the column lies on.
        Assert.InRange(angle, 170f, 190f);
        // Waits for the delay, the skewer's travel and the pause before it goes out, plus half a
        // second.
        Host.Wait(SkewerManager.Instance.delay + SkewerManager.Instance.skewerSpeed + SkewerManager.Instance.delayBeforeOut + 0.5f);
        // The skewered ingredients are listed from the highest z to the lowest.
        Assert.Equal(column.OrderByDescending(i => i.cTransform.position.z), SkewerManager.Instance.skeweredIngredients);
        Assert.DoesNotContain(aside, SkewerManager.Instance.skeweredIngredients);
        Assert.Equal(SkewerState.Scoring, SkewerManager.Instance.state);
        Assert.True(Vector3.Distance(SkewerManager.Instance.skewerPivot.position, SkewerManager.Instance.elevationPoint.position) < 0.1f);
        Assert.All(column, i => Assert.Same(SkewerManager.Instance.realSkewer, i.cTransform.parent));
        Assert.False(Find<InteractionManager>().active);
        NoErrors();
    }

    [Fact]
    public void ScoringStreakRecipeStampAndNextSkewer()
    {
        StartLevel("Kitchen1");
        Quiet();
        string name = Unconstrained("Chicken", "Salmon");
        Column(name, true, true);
        Host.Wait(0.5f);
        Press("SkipButton");
        Host.Wait(12f);
        // The chosen name is chicken only if its type is unconstrained. Three chickens also earn
        // the first daily recipe's value, while salmon earns no recipe.
        int recipe = name == "Chicken" ? Content.firstDailyRecipe.value : 0;
        // Three cut and cooked ingredients score the streak steps 10, 20 and 30.
        Assert.Equal(10 + 20 + 30 + recipe, ScoreManager.Instance.skewerScore);
        Assert.Equal(10 + 20 + 30 + recipe, ScoreManager.Instance.score);
        Assert.Equal(ScoreManager.Instance.score, ScoreManager.Instance.bestScore);
        Assert.True(ScoreManager.Instance.rankStamp.gameObject.activeSelf);
        // The stamp's sprite index is the y of the last threshold whose x is below the skewer's
        // score.
        int stamp = ScoreManager.Instance.stampScoreThresholds.Last(t => ScoreManager.Instance.skewerScore > t.x).y;
        Assert.Equal(ScoreManager.Instance.rankStampSprites[stamp], ScoreManager.Instance.rankStamp.sprite);
        Assert.Equal(Color.white, ScoreManager.Instance.starOne.color);
        Assert.True(ScoreManager.Instance.tapToContinue.activeSelf);
        Assert.Single(GameEndManager.Instance.skewers);

        // A tap anywhere, here at the origin, goes on to the next skewer.
        Tap(new Vector3(0, 0, 0));
        Host.Wait(2f);
        Assert.Equal(1, SkewerUIManager.Instance.currentSkewer);
        Assert.True(SkewerUIManager.Instance.counting);
        Assert.True(Find<InteractionManager>().active);
        Assert.True(SpawnManager.Instance.canSpawn);
        Assert.Equal(SkewerState.Null, SkewerManager.Instance.state);
        // The finished skewer is now one of the displayed skewers.
        Assert.Equal(1, SkewerDisplayManager.Instance.displayedSkewers);
        NoErrors();
    }
}
