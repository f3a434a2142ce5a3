using UnityEngine;

public class IngredientIntroductionManager : MonoBehaviour
{
    public static IngredientIntroductionManager Instance;

    // Saved and loaded with the game by the DataManager
    public int[] ingredientsIntroduced;

    void Awake()
    {
        // The last one to wake becomes Instance, replacing any earlier one.
        Instance = this;
    }
}
