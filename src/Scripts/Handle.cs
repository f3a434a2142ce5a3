/*
 * Stores an x range for a handle; the fridge door and particle scripts compare the handle's world
 * x with minX.
 */
using DG.Tweening;
using UnityEngine;

public class Handle : MonoBehaviour
{
    public float maxX;
    public float minX;
}
