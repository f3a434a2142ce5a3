using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : Play
{
    static TutorialManager Tuto => TutorialManager.Instance;
    static readonly Vector3 blank = new Vector3(0f, 0f, 8f);   // a free spot of the counter: a tap there closes a panel

    /// <summary>
    /// Half a second for the panel to close before the next input.
    /// </summary>
    static void ClosePanel() { Tap(blank); Host.Wait(0.5f); }

    static IngredientScript First(System.Func<IngredientScript, bool> which) => GameManager.Instance.ingredients.First(which);

    // Cut on the cutting plate, then cooked on the hot plate with its button held by a second finger.
    static void CutAndCook(IngredientScript ingredient)
    {
        Drag(ingredient.cTransform.position, Kitchen.cuttingPlate);
        Hold(Kitchen.cuttingPlateButton, 0.3f);
        Host.Wait(1.5f);
        // Looked up again from the list after the cut; with several cut and uncooked pieces, the
        // first is taken.
        IngredientScript cut = First(i => i.cut && !i.cooked);
        // Pressed before the drag so the plate is already on when the piece lands; it is released
        // after 2 s of cooking.
        Host.Down(1, OnScreen(Kitchen.hotPlateButton));
        Drag(cut.cTransform.position, Kitchen.hotPlate);
        Host.Wait(2f);
        Host.Up(1);
    }

    // From the start to the chicken cut, step 3, whose panel is up.
    void ToTheCut()
    {
        StartLevel("Tutorial1");
        Assert.Equal(0, Tuto.baseStepIndex);
        Assert.True(Tuto.baseTutorialPanels[0].activeSelf);

        ClosePanel();
        Press("Continue");
        Host.Wait(1f);
        Assert.Equal(1, Tuto.baseStepIndex);
        Assert.True(Tuto.tutorialTrigger1.activeSelf);

        ClosePanel();
        // Index 0 is the tutorial chicken throughout these steps.
        Drag(GameManager.Instance.ingredients[0].cTransform.position, Kitchen.tutorialTrigger);
        Host.Wait(0.5f);
        Assert.True(Tuto.triggerEntered);
        Assert.Equal(2, Tuto.baseStepIndex);
        Assert.False(Tuto.tutorialTrigger1.activeSelf);

        ClosePanel();
        Drag(GameManager.Instance.ingredients[0].cTransform.position, Kitchen.cuttingPlate);
        Hold(Kitchen.cuttingPlateButton, 0.3f);
        Host.Wait(1.5f);
        Assert.Equal(3, Tuto.baseStepIndex);          // cut
    }

    [Fact]
    public void BaseTutorialLeadsToTheForcedSkewer()
    {
        ToTheCut();
        ClosePanel();
        Drag(GameManager.Instance.ingredients[0].cTransform.position, Kitchen.hotPlate);
        Host.Wait(0.3f);
        Assert.Equal(4, Tuto.baseStepIndex);          // on the hot plate (TutorialOverlapChecker), not yet on

        ClosePanel();
        Host.Down(1, OnScreen(Kitchen.hotPlateButton));
        Host.Wait(0.3f);
        Assert.Equal(5, Tuto.baseStepIndex);          // the hot plate is on
        ClosePanel();
        Drag(GameManager.Instance.ingredients[0].cTransform.position, Kitchen.hotPlate);
        Host.Wait(2f);
        Host.Up(1);
        Assert.True(GameManager.Instance.ingredients[0].cooked);
        Assert.Equal(6, Tuto.baseStepIndex);

        // Congratulations, then two chickens dropped, then the timer shown.
        for (int i = 0; i < 4; i++) { ClosePanel(); Host.Wait(1f); }
        Assert.Equal(10, Tuto.baseStepIndex);
        // The cooked chicken plus the two that were dropped.
        Assert.Equal(3, GameManager.Instance.ingredients.Count);
        Assert.True(SkewerUIManager.Instance.counting);

        ClosePanel();
        // The uncut chickens are listed first, since CutAndCook picks from that same list while
        // the loop runs.
        foreach (IngredientScript chicken in GameManager.Instance.ingredients.Where(i => !i.cut).ToList()) CutAndCook(chicken);
        Assert.True(Tuto.canSkew);
        Assert.Equal(11, Tuto.baseStepIndex);
        Host.Wait(5f);
        Assert.Equal(SkewerState.Scoring, SkewerManager.Instance.state);
        // Checked to one decimal: the forced angle.
        Assert.Equal(180f, SkewerManager.Instance.skewerPivot.localEulerAngles.y, 1);
        Assert.True(Tuto.helpSlots.activeSelf);       // only the forced-angle skew shows them
        NoErrors();
    }

    // A chicken found cooked as step 3 sees it on the plate, or as step 4 sees the plate on: one step on, with its panel.
    [Fact]
    public void CookedChickenGoesOnOneStepWithItsPanel()
    {
        ToTheCut();
        ClosePanel();
        IngredientScript chicken = GameManager.Instance.ingredients[0];
        chicken.cTransform.position = Kitchen.hotPlate;
        // One frame so the overlap with the plate registers before cooking.
        Host.Wait(1 / 60f);
        // Cooking at once skips both step 4 and step 5.
        chicken.OnCookImmediate();
        Host.Wait(0.5f);
        Assert.Equal(6, Tuto.baseStepIndex);
        Assert.True(Tuto.baseTutorialPanels[6].activeSelf);

        // A fresh start: the level is loaded again for the second case.
        ToTheCut();
        ClosePanel();
        chicken = GameManager.Instance.ingredients[0];
        Drag(chicken.cTransform.position, Kitchen.hotPlate);
        Host.Wait(1f);
        Assert.Equal(4, Tuto.baseStepIndex);
        chicken.OnCookImmediate();
        Host.Down(1, OnScreen(Kitchen.hotPlateButton));   // closes the panel and turns the plate on
        Host.Wait(0.5f);
        Assert.Equal(6, Tuto.baseStepIndex);
        Assert.True(Tuto.baseTutorialPanels[6].activeSelf);
        NoErrors();
    }

    [Fact]
    public void TimerTutorialForcesConstraintsAndSkipsForABonus()
    {
        StartLevel("Tutorial2");
        Assert.Equal(0, Tuto.timerStepIndex);
        Assert.Empty(SkewerConstraintManager.Instance.constraintTypes);   // forced: none on the first skewer
        Assert.False(SkewerUIManager.Instance.counting);
        Assert.False(SkipButton.Instance.usable);

        ClosePanel();
        Press("Continue");
        Host.Wait(1f);
        Assert.Equal(1, Tuto.timerStepIndex);
        Assert.True(SkewerUIManager.Instance.counting);

        // The first skewer comes at the countdown's end; a tap after its scoring brings the second.
        ClosePanel();
        // The countdown of level 1 plus 8 s for the automatic skewer and its scoring.
        Host.Wait(Content.levels[1].levelTime + 8f);
        Assert.True(ScoreManager.Instance.waitingToStop);
        Tap(blank);
        Host.Wait(1.5f);
        Assert.Equal(1, SkewerUIManager.Instance.currentSkewer);
        // The second skewer forbids beef alone.
        Assert.Equal(new[] { Content.ingredients["Beef"].type }, SkewerConstraintManager.Instance.constraintTypes);
        Assert.Equal(2, Tuto.timerStepIndex);
        Assert.True(SkipButton.Instance.usable);

        // Skipped at once: the time left is the bonus; the skewer holds the forbidden beef and is void.
        Quiet();
        // Placed at the centre so the skewer's line goes through it.
        IngredientScript beef = Spawn("Beef", new Vector3(0f, 0.6f, 0f));
        Host.Wait(0.1f);
        float left = SkewerUIManager.Instance.timeLeft;
        Press("SkipButton");
        Assert.Equal(Mathf.RoundToInt(left), SkewerUIManager.Instance.currentBonusAmount);
        // Skipped just after the countdown began, so most of the time is left.
        Assert.True(SkewerUIManager.Instance.currentBonusAmount > 30);
        Assert.Equal(SkewerState.Skewering, SkewerManager.Instance.state);
        Host.Wait(6f);
        Assert.Contains(beef, SkewerManager.Instance.skeweredIngredients);
        Assert.True(ScoreManager.Instance.invalidSkewer.activeSelf);
        // A skewer with a forbidden type scores nothing, whatever the streak.
        Assert.Equal(0, ScoreManager.Instance.skewerScore);

        // As that skewer goes out, the bonus multiplier is presented.
        Host.Wait(2f);
        Assert.True(ScoreManager.Instance.waitingToStop);
        Tap(blank);
        Host.Wait(1f);
        // The tap moves on two steps, from 2 to 4.
        Assert.Equal(4, Tuto.timerStepIndex);
        NoErrors();
    }

    [Fact]
    public void RecipeTutorialPresentsTheDailyRecipeThenTheFridge()
    {
        StartLevel("Tutorial3");
        Transform fridge = Tuto.fridge.transform;
        Assert.Equal(0, Tuto.recipeStepIndex);
        // The fridge starts off screen and comes in at step 3.
        Assert.Equal(Tuto.fridgeHiddenPos, fridge.position.x);
        Assert.True(SkipButton.Instance.usable);

        ClosePanel();
        Press("Continue");
        Host.Wait(1f);
        Assert.Equal(1, Tuto.recipeStepIndex);

        // Opening the daily recipe goes on to the next step.
        ClosePanel();
        Press("DailyRecipeToggle");
        Host.Wait(1f);
        Assert.Equal(2, Tuto.recipeStepIndex);

        // After the next skewer, the fridge comes in.
        ClosePanel();
        Press("SkipButton");
        Host.Wait(6f);
        Assert.True(ScoreManager.Instance.waitingToStop);
        Tap(blank);
        Host.Wait(2f);
        Assert.Equal(3, Tuto.recipeStepIndex);
        // Compared to two decimals, as it slides into place.
        Assert.Equal(Tuto.fridgeShownPos, fridge.position.x, 2);
        NoErrors();
    }

    [Fact]
    public void DailyRecipeIsShownTogglesAndIsAccomplishedByASkewer()
    {
        StartLevel("Kitchen1");
        DailyRecipePanel panel = DailyRecipePanel.Instance;
        RectTransform rt = panel.GetComponent<RectTransform>();

        // The day's recipe, from the save the menu wrote: the first one, two chickens.
        Assert.Same(Content.firstDailyRecipe, panel.currentRecipe);
        Assert.Equal("Chicken Duo", panel.nameText.text);
        IngredientIconUI icon = Assert.Single(DailyRecipeSkewer.Instance.icons);
        Assert.Same(Content.ingredients["Chicken"].type.recipeIcon, icon.image.sprite);
        Assert.Equal("x2", icon.amountText.text);
        Assert.Equal(panel.closedPosition, rt.anchoredPosition);

        Press("DailyRecipeToggle");
        Host.Wait(0.6f);
        Assert.Equal(panel.openPosition, rt.anchoredPosition);
        Press("DailyRecipeToggle");
        Host.Wait(0.6f);
        Assert.Equal(panel.closedPosition, rt.anchoredPosition);

        // A skewer through two cooked and cut chickens.
        Quiet();
        IngredientScript[] chickens = { Spawn("Chicken", new Vector3(0f, 0.6f, 2f), true, true), Spawn("Chicken", new Vector3(0f, 0.6f, -2f), true, true) };
        Host.Wait(0.1f);
        Press("SkipButton");
        Host.Wait(6f);
        Assert.Equal(chickens.Length, SkewerManager.Instance.skeweredIngredients.Count);
        // The text holds the recipe's name and value.
        Assert.Equal("Chicken Duo : +60", ScoreManager.Instance.recipeScoreText.text);
        // Two cooked and cut chickens give the first two streak scores, plus the recipe.
        Assert.Equal(Content.settings.streakScores[0] + Content.settings.streakScores[1] + Content.firstDailyRecipe.value, ScoreManager.Instance.skewerScore);
        Assert.True(panel.dailyRecipeAccomplished);
        Assert.True(panel.firstDailyRecipeAccomplished);
        Assert.True(panel.accomplishedOverlay.activeSelf);
        Press("DailyRecipeToggle");
        Host.Wait(0.6f);
        Assert.Equal(panel.openPosition, rt.anchoredPosition);
        NoErrors();
    }

    // The rule the recipes rest on: each of a recipe's types at least its amount, in any order; the best one kept.
    [Fact]
    public void RecipeNeedsEachTypeAtLeastItsAmount()
    {
        StartLevel("Kitchen1");
        GameRecipeManager recipes = GameRecipeManager.Instance;
        IngredientType[] T(params string[] names) => System.Array.ConvertAll(names, n => Content.ingredients[n].type);

        // One chicken falls short of the two the recipe needs.
        Assert.False(recipes.CheckRecipe(T("Chicken").ToList()));
        // Extra types and order don't matter: two chickens with a tomato between still match.
        Assert.True(recipes.CheckRecipe(T("Chicken", "Tomato", "Chicken").ToList()));
        Assert.False(recipes.CheckRecipe(T("Beef", "Artichoke", "Fig").ToList()));     // Royal wants two beefs
        Assert.True(recipes.CheckRecipe(T("Carrot", "Beef", "Tomato", "Salmon").ToList()));
        // Scores the best recipe found by the last check.
        recipes.ScoreRecipe();
        Assert.Equal("Surf and Turf : +120", ScoreManager.Instance.recipeScoreText.text);   // over Garden's 80
        NoErrors();
    }

    [Fact]
    public void CrushedAndBurntChickensAreDisclaimedAndReplaced()
    {
        StartLevel("Tutorial1");
        ClosePanel();
        IngredientScript cut = Spawn("Chicken", new Vector3(3, 0.5f, 0), cut: true);
        Host.Wait(0.2f);
        int count = GameManager.Instance.ingredients.Count;
        // Cutting a piece already cut crushes it and still returns true.
        Assert.True(cut.OnCut());
        Host.Wait(0.5f);
        Assert.True(Tuto.crushedPanel.activeSelf);
        // The crushed chicken is replaced by a cut one, so the count stays the same.
        Assert.Equal(count, GameManager.Instance.ingredients.Count);
        Assert.Contains(GameManager.Instance.ingredients, i => i.cut && i.ingredient.name == "Chicken");

        ClosePanel();
        IngredientScript cooked = Spawn("Chicken", new Vector3(-3, 0.5f, 0), cooked: true);
        Host.Wait(0.2f);
        // Cooking a piece already cooked burns it and returns false.
        Assert.True(cooked.OnCookImmediate() == false);
        Host.Wait(0.5f);
        // Unity's == reports a destroyed object as null.
        Assert.True(cooked == null);
        Assert.True(Tuto.burntPanel.activeSelf);
        Assert.Contains(GameManager.Instance.ingredients, i => i.cooked && !i.cut && i.ingredient.name == "Chicken");
        // The burnt panel closes by itself within these 3 s.
        Host.Wait(3f);
        Assert.False(Tuto.burntPanel.activeSelf);
        NoErrors();
    }
}
