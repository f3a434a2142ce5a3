/*
 * Holds shape points, hidden in the inspector, and a handle radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShapeCreator : MonoBehaviour
{
    [HideInInspector]
    public List<Vector3> points = new List<Vector3>();

    public float handleRadius = .5f;
}
