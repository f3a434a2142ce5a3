/*
 * Places each skewer it is handed at the next display slot in order, turned 90 degrees about Y;
 * the count goes up with each call, so the slots fill one by one.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SkewerDisplayManager : MonoBehaviour
{
    public static SkewerDisplayManager Instance;

    public List<Transform> displays = new List<Transform>();

    public Transform endTransform;

    public int displayedSkewers;

    private void Awake()
    {
        Instance = this;
    }
    public void DisplaySkewer(Transform _skewer)
    { 
        _skewer.position = displays[displayedSkewers].position;
        _skewer.eulerAngles = new Vector3(0, 90, 0);
        displayedSkewers++;

        
    }
}
