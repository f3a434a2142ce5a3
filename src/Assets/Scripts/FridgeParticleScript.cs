/*
 * Plays the open-fridge particles once each time the handle's x crosses upward past minX + 0.05,
 * by sampling x in Update and comparing it in LateUpdate of the same frame.
 */
using DG.Tweening;
using UnityEngine;

public class FridgeParticleScript : MonoBehaviour
{
    public ParticleSystem openFridgePsys;
    public Handle handle;

    float handleLastX;

    private void Update()
    {
        handleLastX = handle.transform.position.x;
    }

    private void LateUpdate()
    {
        if(handleLastX < handle.minX + 0.05f && handle.transform.position.x > handle.minX + 0.05f)
        {
            openFridgePsys.Play();
        }
    }
}
