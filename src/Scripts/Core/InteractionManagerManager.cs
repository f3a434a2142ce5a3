/*
 * Holds a static instance and a list of per-finger InteractionManagers so they can be switched off
 * and on together. Deactivate also forces a release, so any held ingredient is dropped at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractionManagerManager : MonoBehaviour
{
    public static InteractionManagerManager Instance;
    public List<InteractionManager> interactionManagers = new List<InteractionManager>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        
    }

    public void Deactivate()
    {
        for (int i = 0; i < interactionManagers.Count; i++)
        {
            interactionManagers[i].active = false;
            // Set before UnselectIngredient, which only drops when released is true.
            interactionManagers[i].released = true;
            
            interactionManagers[i].UnselectIngredient();
        }
    }

    public void Reactivate()
    {
        for (int i = 0; i < interactionManagers.Count; i++)
        {
            interactionManagers[i].active = true;
        }
    }
}
