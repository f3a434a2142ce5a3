/*
 * UI canvas counterpart: the same icon and "x"+amount text, on an Image and TextMeshProUGUI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IngredientIconUI : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI amountText;

    public void SetAmount(RecipeAmount recipeAmount)
    {
        image.sprite = recipeAmount.ingredient.recipeIcon;
        amountText.text = "x" + recipeAmount.amount;
    }
}
