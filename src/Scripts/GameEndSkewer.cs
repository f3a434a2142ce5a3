/*
 * Shows a finished skewer on the game end screen as one row of icons. Create counts each
 * ingredient type and clones the template icon once per type with its amount. It sizes each icon's
 * image by family from GameEndManager and spaces the row evenly around the template's position.
 * Hide moves the skewer to GameEndManager's hidden y.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameEndSkewer : MonoBehaviour
{
    public IngredientIconUI icon;
    public List<IngredientIconUI> icons;
    public GameObject newIcon;
    private RectTransform iconsCenterPoint;
    public Transform iconsParent;
    private Vector2 firstPos;
    public float totalDistance;

    public int score;

    public void Create(List<IngredientType> compoundIngredients)
    {
        // Each type once, with its amount on the skewer
        List<RecipeAmount> amounts = new List<RecipeAmount>();
        // Types are counted in first-seen order: [A, B, A] gives A: 2, then B: 1.
        foreach (IngredientType type in compoundIngredients)
        {
            RecipeAmount typeAmount = amounts.Find(x => x.ingredient == type);
            if (typeAmount == null)
            {
                typeAmount = new RecipeAmount();
                typeAmount.ingredient = type;
                amounts.Add(typeAmount);
            }
            typeAmount.amount++;
        }

        icons = new List<IngredientIconUI>();
        iconsCenterPoint = icon.GetComponent<RectTransform>();

        int i = 0;
        foreach (RecipeAmount amount in amounts)
        {
            // Each clone is activated, because the template may be inactive from an earlier
            // Create.
            newIcon = Instantiate(icon.gameObject, iconsParent);
            newIcon.SetActive(true);
            icons.Add(newIcon.GetComponent<IngredientIconUI>());
            icons[i].SetAmount(amount);

            // Any family that is neither meat nor veggie gets the fruit size.
            if (amount.ingredient.family == GameEndManager.Instance.meatFamily)
            {
                icons[i].image.GetComponent<RectTransform>().sizeDelta = GameEndManager.Instance.meatSize;
            }
            else if (amount.ingredient.family == GameEndManager.Instance.veggieFamily)
            {
                icons[i].image.GetComponent<RectTransform>().sizeDelta = GameEndManager.Instance.veggieSize;
            }
            else
            {
                icons[i].image.GetComponent<RectTransform>().sizeDelta = GameEndManager.Instance.fruitSize;
            }
            ++i;
        }

        // With iconDistance 90 and three types, the row is 180 wide and the icons sit at -90, 0
        // and +90 from the template. With no types it is -90 wide and no icons are placed.
        totalDistance = GameEndManager.Instance.iconDistance * (amounts.Count - 1);
        firstPos = iconsCenterPoint.anchoredPosition - new Vector2(totalDistance / 2, 0);

        i = 0;
        foreach (IngredientIconUI iconUI in icons)
        {
            iconUI.GetComponent<RectTransform>().anchoredPosition = firstPos + new Vector2(GameEndManager.Instance.iconDistance * i, 0);
            ++i;
        }

        // The template is hidden last, leaving only the clones.
        icon.gameObject.SetActive(false);
    }

    public void Hide()
    {
        RectTransform rt = GetComponent<RectTransform>();
        // Only y moves; the skewer keeps its x.
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, GameEndManager.Instance.skewerHiddenY);
    }
}
