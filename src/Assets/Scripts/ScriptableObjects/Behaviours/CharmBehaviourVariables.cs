/*
 * Per-ingredient charm state: the ingredient chosen as target.
 */
using UnityEngine;

public class CharmBehaviourVariables : BehaviourVariables {
    public IngredientScript ingredientToCharm;
}
