/*
 * Three curves, x, y and z, shown in the Inspector as serializable.
 */
using UnityEngine;

[System.Serializable]
public class ArmAnimation
{
    public AnimationCurve xCurve;
    public AnimationCurve yCurve;
    public AnimationCurve zCurve;
}
