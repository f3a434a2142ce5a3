/*
 * Wraps an ingredient list that LevelData.Init copies into its pick pool.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "IngredientList", menuName = "SkewIt/Ingredient List")]
public class IngredientList : ScriptableObject
{
    public List<Ingredient> list = new List<Ingredient>();
}
