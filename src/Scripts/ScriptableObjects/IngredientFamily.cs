/*
 * Family numbers: skewer vertical offset, and cooking and burning times split by cut state.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Family", menuName = "SkewIt/Family")]
public class IngredientFamily : ScriptableObject
{
    public float skewerVerticalOffset;
    public float uncutCookingTime;
    public float cutCookingTime;

    public float uncutBurningTime;
    public float cutBurningTime;
}
