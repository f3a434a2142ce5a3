/*
 * Matches a skewer's ingredient types against the level's recipes and scores the match.
 * CheckRecipe keeps the highest-value recipe the skewer holds. ScoreRecipe needs that kept recipe:
 * it adds its value through ScoreManager, marks it discovered, pops its text and tells the daily
 * panel. StopScoring hides the text and clears the kept recipe.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameRecipeManager : MonoBehaviour
{
    public static GameRecipeManager Instance;

    public List<Recipe> recipes;

    // Time the scoring phase waits while a recipe is scored
    public float recipeScoringTime;

    Recipe currentRecipe;
    /// <summary>
    /// A counter field that is reset for each recipe ingredient.
    /// </summary>
    int typeCount;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ScoreManager.Instance.recipeScoreText.gameObject.SetActive(false);
    }

    // True when the skewer's types hold one recipe's ingredients, the best such recipe is kept
    public bool CheckRecipe(List<IngredientType> types)
    {
        currentRecipe = null;
        foreach (Recipe recipe in recipes)
        {
            if (!HoldsRecipe(types, recipe))
                continue;

            // The comparison is strict, so among recipes of equal value the first in the list
            // wins.
            if (currentRecipe == null || recipe.value > currentRecipe.value)
            {
                currentRecipe = recipe;
            }
        }
        return currentRecipe != null;
    }

    /// <summary>
    /// Holds when every ingredient appears at least its amount of times; extra ingredients do not
    /// matter. A recipe of 2 tomatoes is held by 3 tomatoes and a meat, and a recipe with no
    /// ingredients is held by any skewer.
    /// </summary>
    bool HoldsRecipe(List<IngredientType> types, Recipe recipe)
    {
        foreach (RecipeAmount recipeAmount in recipe.compoundIngredients)
        {
            typeCount = 0;
            foreach (IngredientType type in types)
            {
                if (type == recipeAmount.ingredient)
                {
                    typeCount++;
                }
            }
            if (typeCount < recipeAmount.amount)
            {
                return false;
            }
        }
        return true;
    }

    public void ScoreRecipe()
    {
        // Needs CheckRecipe to have returned true since the last StopScoring, as it reads
        // currentRecipe.
        ScoreManager.Instance.GainSkewerScore(currentRecipe.value, ScoreManager.Instance.labelDelay / 4);
        currentRecipe.discovered = true;

        ScoreManager.Instance.recipeScoreText.text = currentRecipe.name + " : +" + currentRecipe.value;
        ScoreManager.Instance.recipeScoreText.gameObject.SetActive(true);
        // The text grows from nothing to full size in 0.4 s, slightly overshooting.
        ScoreManager.Instance.recipeScoreText.transform.localScale = Vector3.zero;
        ScoreManager.Instance.recipeScoreText.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack, 1.01f);

        // The daily panel is told only in scenes that have one.
        if (DailyRecipePanel.Instance != null)
        {
            DailyRecipePanel.Instance.CheckRecipe(currentRecipe);
        }
    }

    public void StopScoring()
    {
        ScoreManager.Instance.recipeScoreText.gameObject.SetActive(false);
        currentRecipe = null;
    }
}
