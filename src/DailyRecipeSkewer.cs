/*
 * Lays out one icon per recipe ingredient in a row centred on the template icon. Each RecipeAmount
 * clones the template under iconsParent, and the clone's image is sized by the ingredient's family
 * using the sizes on DailyRecipePanel. The clones are then spaced iconDistance apart, and the
 * template is hidden.
 */
using System.Collections.Generic;
using UnityEngine;


public class DailyRecipeSkewer : MonoBehaviour
{

    #region Singleton

    public static DailyRecipeSkewer Instance;

    #endregion

    public IngredientIconUI icon;
    public List<IngredientIconUI> icons;
    public GameObject newIcon;
    private RectTransform iconsCenterPoint;
    public Transform iconsParent;
    private Vector2 firstPos;
    public float totalDistance;

    public int score;

    private RectTransform rt;
    

    void Awake()
    {
        Instance = this;
        rt = GetComponent<RectTransform>();
    }

    public void Create(List<RecipeAmount> compoundIngredients)
    {
        icons = new List<IngredientIconUI>();
        // The template icon's anchored position serves as the centre of the row.
        iconsCenterPoint = icon.GetComponent<RectTransform>();

        int i = 0;
        foreach (RecipeAmount amount in compoundIngredients)
        {
            newIcon = Instantiate(icon.gameObject, iconsParent);
            icons.Add(newIcon.GetComponent<IngredientIconUI>());
            icons[i].SetAmount(amount);

            // Meat and veggie families get their own sizes; any other family gets fruitSize.
            if (amount.ingredient.family == DailyRecipePanel.Instance.meatFamily)
            { 
                icons[i].image.GetComponent<RectTransform>().sizeDelta = DailyRecipePanel.Instance.meatSize;
            }
            else if (amount.ingredient.family == DailyRecipePanel.Instance.veggieFamily)
            {
                icons[i].image.GetComponent<RectTransform>().sizeDelta = DailyRecipePanel.Instance.veggieSize;
            }
            else
            {
                icons[i].image.GetComponent<RectTransform>().sizeDelta = DailyRecipePanel.Instance.fruitSize;
            }
            ++i;
        }

        // For example, 3 ingredients with iconDistance 50 give a totalDistance of 100, so the
        // icons sit at centre minus 50, centre, and centre plus 50.
        totalDistance = DailyRecipePanel.Instance.iconDistance * (compoundIngredients.Count - 1);
        firstPos = iconsCenterPoint.anchoredPosition - new Vector2(totalDistance / 2, 0);


        i = 0;
        foreach (IngredientIconUI newIcon in icons)
        {
            newIcon.GetComponent<RectTransform>().anchoredPosition = firstPos + new Vector2(DailyRecipePanel.Instance.iconDistance * i, 0); 
            ++i;
        }

        // The template is hidden after cloning so only the positioned copies show.
        icon.gameObject.SetActive(false);
    }
}
