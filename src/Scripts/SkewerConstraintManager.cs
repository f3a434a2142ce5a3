using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkewerConstraintManager : MonoBehaviour
{
    public static SkewerConstraintManager Instance;

    // The displays of the constraints, one per constraint, each with its icon
    public List<GameObject> constraints = new List<GameObject>();
    public List<Image> constraintIcons = new List<Image>();

    // The ingredient types the current skewer must not hold
    public List<IngredientType> constraintTypes = new List<IngredientType>();

    List<IngredientType> levelTypes = new List<IngredientType>();
    IngredientType pickedType;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        DrawConstraints();
    }

    // Draws the constraints of the current skewer
    public void DrawConstraints()
    {
        constraintTypes.Clear();

        if (TutorialManager.Instance != null && TutorialManager.Instance.forcesConstraints)
        {
            // One forced constraint per skewer, an index in the tutorial's ingredient list
            int skewerIndex = SkewerUIManager.Instance.currentSkewer;
            if (skewerIndex < TutorialManager.Instance.forcedConstraints.Length && TutorialManager.Instance.forcedConstraints[skewerIndex] >= 0)
            {
                constraintTypes.Add(TutorialManager.Instance.ingredientList.list[TutorialManager.Instance.forcedConstraints[skewerIndex]].type);
            }
        }
        else
        {
            levelTypes.Clear();
            foreach (Ingredient ingredient in SpawnManager.Instance.levelData.allIngredients.list)
            {
                if (!levelTypes.Contains(ingredient.type))
                {
                    levelTypes.Add(ingredient.type);
                }
            }

            // Always leave at least one type the skewer can hold
            while (constraintTypes.Count < constraints.Count && levelTypes.Count > 1)
            {
                pickedType = levelTypes[Random.Range(0, levelTypes.Count)];
                levelTypes.Remove(pickedType);
                constraintTypes.Add(pickedType);
            }
        }

        for (int i = 0; i < constraints.Count; i++)
        {
            if (i < constraintTypes.Count)
            {
                constraintIcons[i].sprite = constraintTypes[i].recipeIcon;
                constraints[i].SetActive(true);
            }
            else
            {
                constraints[i].SetActive(false);
            }
        }
    }
}
