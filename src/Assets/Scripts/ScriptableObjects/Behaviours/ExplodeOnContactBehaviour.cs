/*
 * Each update, makes every other registered ingredient whose transform lies strictly closer than
 * distance to this ingredient explode. Entries without a transform and the ingredient itself are
 * skipped. Squared lengths are compared to avoid a square root, so distance 1.5 triggers below
 * 2.25.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New ExplodeOnContactBehaviour", menuName = "SkewIt/Behaviours/ExplodeOnContactBehaviour")]
public class ExplodeOnContactBehaviour : PassiveBehaviour
{
    public float distance;
    public override void OnBehaviourUpdate(IngredientScript ingredient)
    {
        base.OnBehaviourUpdate(ingredient);
        for (int i = 0; i < GameManager.Instance.ingredients.Count; i++)
        {
            if(GameManager.Instance.ingredients[i].cTransform == null || GameManager.Instance.ingredients[i] == ingredient)
            {
                continue;
            }
            if ((GameManager.Instance.ingredients[i].cTransform.position - ingredient.cTransform.position).sqrMagnitude >= distance * distance)
            {
                continue;
            }
            GameManager.Instance.ingredients[i].Explode();
        }
    }
}
