/*
 * Base asset for passive behaviours; its per-update hook does nothing here.
 */
using UnityEngine;

public class PassiveBehaviour : ScriptableObject
{
    public virtual void OnBehaviourUpdate(IngredientScript ingredient)
    {

    }
}
