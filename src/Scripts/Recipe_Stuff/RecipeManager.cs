/*
 * Sorts the recipes into ranks by value and picks a random daily recipe; Awake publishes the
 * single Instance that other scripts use.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecipeManager : MonoBehaviour
{
    public static RecipeManager Instance;

    public List<Recipe> recipes;
    public List<RecipeRank> recipeRanks;

    void Awake()
    {
        Instance = this;
    }

    // Called once the save is loaded: ranks the recipes and builds the book
    public void InitializeRecipes()
    {
        foreach (RecipeRank rank in recipeRanks)
        {
            // Each rank's list is emptied first, so a second call does not add its recipes twice.
            rank.recipes = new List<Recipe>();
        }

        foreach (Recipe recipe in recipes)
        {
            RecipeRank recipeRank = null;
            foreach (RecipeRank rank in recipeRanks)
            {
                // Ranks are scanned in list order and the last one the recipe reaches wins. With
                // ranks 0, 10 and 20, a recipe worth 15 lands in rank 10; a recipe below every
                // rank joins none.
                if (recipe.value >= rank.value)
                {
                    recipeRank = rank;
                }
            }
            if (recipeRank != null)
            {
                recipeRank.recipes.Add(recipe);
            }
        }

        RecipePage.Instance.InitializePage();
    }

    public Recipe ChooseDailyRecipe()
    {
        return recipes[Random.Range(0, recipes.Count)];
    }
}
