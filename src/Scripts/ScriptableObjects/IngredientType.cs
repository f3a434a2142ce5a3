/*
 * Ties a type name to a family, with special amount, special-this-game flag and recipe icon.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Type", menuName = "SkewIt/Type")]
public class IngredientType : ScriptableObject
{
    public TypeName typeName;
    public IngredientFamily family;

    public int specialAmount;
    public bool usingSpecialThisGame;

    public Sprite recipeIcon;
}
