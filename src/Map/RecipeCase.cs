/*
 * Fills one recipe card with the recipe's name, point value, discovered mark and one ingredient
 * icon per compound ingredient. The icons are cloned from a template and spaced evenly around a
 * center point.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class RecipeCase : MonoBehaviour {

    public TextMeshPro recipeNameText;
    public TextMeshPro recipeValueText;

    public Transform iconsCenterPoint;

    public GameObject discoveredSprite;

    public IngredientIcon icon;
    List<GameObject> icons;

    public Recipe recipe;

    GameObject newIcon;

    float totalDistance;
    Vector3 firstPos;

    public void Initialize(Recipe _recipe) {
        recipe = _recipe;
        recipeNameText.text = recipe.name;
        // Every rank whose threshold the value reaches overwrites rankIndex, so the last
        // qualifying rank in list order wins; if no rank qualifies, the value text is never set.
        foreach (RecipeRank rank in RecipeManager.Instance.recipeRanks) {
            if (recipe.value >= rank.value) {
                recipe.rankIndex = rank.index;
                recipeValueText.text = recipe.value.ToString() + " POINTS";
            }
        }
        if (recipe.discovered) {
            discoveredSprite.SetActive(true);
        }else {
            discoveredSprite.SetActive(false);
        }

        int index = 0;
        icons = new List<GameObject>();
        foreach (RecipeAmount ra in recipe.compoundIngredients) {
            newIcon = Instantiate(icon.gameObject, iconsCenterPoint);
            newIcon.GetComponent<IngredientIcon>().SetAmount(ra);
            icons.Add(newIcon);
            index += 1;
        }
        // The icons span iconDistance times the gaps between them, centered on the point: 3 icons
        // at distance 1 span 2 units and sit at -1, 0 and +1.
        totalDistance = RecipePage.Instance.iconDistance * (_recipe.compoundIngredients.Count - 1);
        firstPos = iconsCenterPoint.transform.position - new Vector3(totalDistance / 2, 0, 0);

        index = 0;
        foreach (GameObject g in  icons) {
            g.transform.position = firstPos + new Vector3(RecipePage.Instance.iconDistance*index, 0, 0);
            index += 1;
            g.gameObject.SetActive(true);
        }

        // The template icon is hidden after cloning, while the clones were activated above.
        icon.gameObject.SetActive(false);
    }
}
