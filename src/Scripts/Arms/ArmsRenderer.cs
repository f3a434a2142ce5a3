/*
 * Draws two hanging arms as curved lines, with a hand mesh at each end. Start creates both
 * LineRenderers and sizes one point buffer that both arms share. Each LateUpdate builds each hand
 * target in local space from an attach point, the arm length and a blend between the previous and
 * current ArmsAnimation. RenderArm then lays a sagging quadratic Bezier from shoulder to hand into
 * the buffer. PlayAnimation swaps clips and restarts the blend timer that LateUpdate reads.
 */
using UnityEngine;

public class ArmsRenderer : MonoBehaviour
{
    // Set Variables in Inspector
    public Material lineMaterial = default;
    public Mesh handMesh = default;
    public Vector3 handScale = default;
    public float lineWidth = default;
    public float gravity = default;
    [Range(3, 20)] public int pointCount = default;
    public float armLength;
    public LayerMask collisionMask;
    public float animationBlendTime = 1;
    public float animationSpeed = 1;
    public float lastAnimationSpeed = 1;
    [HideInInspector] public bool active = true;

    // Set in Script
    [HideInInspector] public LineRenderer lineRendererLeft = default;
    [HideInInspector] public LineRenderer lineRendererRight = default;
    [HideInInspector] public Transform cTransform;
    [HideInInspector] public Vector3 leftArmAttachPoint;
    [HideInInspector] public Vector3 rightArmAttachPoint;
    public ArmsAnimation lastAnimation;
    public ArmsAnimation currentAnimation;
    public float animationOffset;
    public float animationStartTime;

    // Obtain once and cache
    GameObject gameObjectCache;
    /// <summary>
    /// Sized once in Start to pointCount + 1, so changing pointCount later does not resize it. Each
    /// RenderArm call overwrites it fully before passing it to a LineRenderer.
    /// </summary>
    Vector3[] positionsCache;
    RaycastHit hitInfo;
    float bendValue;
    float lastAnimationOffset;

    // ================= Initialize

    void Start()
    {
        positionsCache = new Vector3[pointCount + 1];

        cTransform = transform;

        if (GetComponentInChildren<LineRenderer>() != null) // If we allred generated line renderers in the editor, don't
            return;                                        // Create new line renderers

        gameObjectCache = new GameObject("LeftArm");
        gameObjectCache.transform.parent = cTransform;
        gameObjectCache.layer = 10; // UI so that it does not take shadows
        lineRendererLeft = gameObjectCache.AddComponent<LineRenderer>();
        lineRendererLeft.material = lineMaterial;
        lineRendererLeft.positionCount = pointCount + 1;

        gameObjectCache = new GameObject("RightArm");
        gameObjectCache.transform.parent = cTransform;
        gameObjectCache.layer = 10; // UI so that it does not take shadows
        lineRendererRight = gameObjectCache.AddComponent<LineRenderer>();
        lineRendererRight.material = lineMaterial;
        lineRendererRight.positionCount = pointCount + 1;

        lineRendererLeft.startWidth = lineWidth;
        lineRendererLeft.endWidth = lineWidth;

        lineRendererRight.startWidth = lineWidth;
        lineRendererRight.endWidth = lineWidth;
    }

    // ================= Arms Control

    void LateUpdate()
    {
        // currentAnimation is evaluated without a null check, so it must be set before this runs
        // while active. A null lastAnimation blends from a zero offset.
        if (!active)
            return;

        // Clamped from 0 to 1 over animationBlendTime. With start 10, blend time 1 and Time.time
        // 10.25, the result is 0.25, so each hand sits a quarter of the way from the old clip's
        // offset to the new one. Each target is the attach point, pushed armLength left or right,
        // plus that offset, then converted by TransformPoint.
        float blendCoefficient = Mathf.InverseLerp(animationStartTime, animationStartTime + animationBlendTime, Time.time);

        // Left Arm
        RenderArm(lineRendererLeft, cTransform.TransformPoint(leftArmAttachPoint),
            cTransform.TransformPoint(leftArmAttachPoint + Vector3.left * armLength + Vector3.Lerp(lastAnimation == null ? Vector3.zero : lastAnimation.Evaluate(ArmSide.Left, (Time.time * lastAnimationSpeed) + lastAnimationOffset), currentAnimation.Evaluate(ArmSide.Left, (Time.time * animationSpeed) + animationOffset), blendCoefficient)));

        // Right Arm
        RenderArm(lineRendererRight, cTransform.TransformPoint(rightArmAttachPoint),
            cTransform.TransformPoint(rightArmAttachPoint + Vector3.right * armLength + Vector3.Lerp(lastAnimation == null ? Vector3.zero : lastAnimation.Evaluate(ArmSide.Right, (Time.time * lastAnimationSpeed) + lastAnimationOffset), currentAnimation.Evaluate(ArmSide.Right, (Time.time * animationSpeed) + animationOffset), blendCoefficient)));
    }

    // ================= Render an arm 

    public void RenderArm(LineRenderer lineRenderer, Vector3 startPoint, Vector3 endPoint)
    {
        // The hand is queued with Graphics.DrawMesh for one frame only, so it must be drawn again
        // every LateUpdate.
        positionsCache[0] = startPoint;
        bendValue = 0;
        
        // Hand
        Graphics.DrawMesh(handMesh, Matrix4x4.TRS(endPoint, Quaternion.identity, handScale), lineMaterial, 10);

        // Arm
        Vector3 centerPoint = (endPoint + startPoint) * 0.5f + Vector3.down * gravity - cTransform.forward * bendValue;

        // Point 0 is the shoulder and t = i / pointCount reaches 1 at the last point, which lands
        // on endPoint. The control point is the midpoint lowered by gravity, and the curve only
        // sags half that: shoulder (0,0,0), hand (2,0,0) and gravity 0.5 put the middle point at
        // (1,-0.25,0).
        for (int i = 1; i < pointCount + 1; i++)
        {
            float t = i / (float)pointCount;
            positionsCache[i] = CalculateQuadraticBezierPoint(t, startPoint, centerPoint, endPoint);
        }

        lineRenderer.SetPositions(positionsCache);
    }

    // ================= Arms Animation 

    public void PlayAnimation(ArmsAnimation anim)
    {
        // The speeds shift on every call, even when anim is already current. Only a different clip
        // records the old clip and offset and restarts the blend.
        lastAnimationSpeed = animationSpeed;
        animationSpeed = anim.speed;

        if (anim == currentAnimation) return;
        lastAnimation = currentAnimation;
        lastAnimationOffset = animationOffset;
        // The new clip samples at Time.time * speed - switchTime. With speed 1 it starts at 0 at
        // the switch.
        animationOffset = -Time.time;
        currentAnimation = anim;

        animationStartTime = Time.time;
    }

    #region ======================================================= Bezier Curve Calculations ====

    Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        // (1-t)^2 p0 + 2(1-t)t p1 + t^2 p2 returns p0 at t = 0 and p2 at t = 1, and bends toward
        // p1 in between.
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        Vector3 p = uu * p0;
        p += 2 * u * t * p1;
        p += tt * p2;
        return p;
    }

    #endregion
}
