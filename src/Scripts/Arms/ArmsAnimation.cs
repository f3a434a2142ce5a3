/*
 * Holds x, y and z curves for each arm and a playback speed. Evaluate samples the chosen side's
 * three curves at one time. ArmsRenderer adds that vector to the hand's rest position.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New ArmsAnimation", menuName = "SkewIt/Animations/ArmsAnimation")]
public class ArmsAnimation : ScriptableObject
{
    public ArmAnimation leftArmAnimation;
    public ArmAnimation rightArmAnimation;
    /// <summary>
    /// ArmsRenderer.PlayAnimation copies this as the multiplier on Time.time.
    /// </summary>
    public float speed = 1;

    public Vector3 Evaluate(ArmSide side, float time)
    {
        switch(side)
        {
            case ArmSide.Left:
                return new Vector3(leftArmAnimation.xCurve.Evaluate(time), leftArmAnimation.yCurve.Evaluate(time), leftArmAnimation.zCurve.Evaluate(time));
            case ArmSide.Right:
                return new Vector3(rightArmAnimation.xCurve.Evaluate(time), rightArmAnimation.yCurve.Evaluate(time), rightArmAnimation.zCurve.Evaluate(time));
            default:
                return Vector3.zero;
        }
    }
}
