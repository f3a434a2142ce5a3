/*
 * Shows an ingredient's recipe icon on a SpriteRenderer and its amount as "x" plus the count, e.g.
 * x3.
 */
using UnityEngine;
using TMPro;

public class IngredientIcon : MonoBehaviour
{
    public SpriteRenderer SR;
    public TextMeshPro amountText;

    public void SetAmount(RecipeAmount recipeAmount)
    {
        SR.sprite = recipeAmount.ingredient.recipeIcon;
        amountText.text = "x" + recipeAmount.amount;
    }
}
