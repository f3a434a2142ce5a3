/*
 * Holds one rank's recipes, its created cases and its vertical offset on the recipe page.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecipeRank : MonoBehaviour
{
    public int index;
    public string rankLetter;
    public int value;
    public float distance;
    public List<Recipe> recipes;
    public List<RecipeCase> recipeCases;
}
