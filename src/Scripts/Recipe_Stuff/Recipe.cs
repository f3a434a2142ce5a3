/*
 * Recipe data asset: ingredient types with amounts, a rank index, an index, a value and a
 * discovered flag.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Recipe", menuName = "SkewIt/Recipe")]
public class Recipe : ScriptableObject
{
    public List<RecipeAmount> compoundIngredients;
    public int rankIndex;
    public int index;
    public int value;
    public bool discovered;

}

[System.Serializable]
public class RecipeAmount
{
    public IngredientType ingredient;
    public int amount;
}
