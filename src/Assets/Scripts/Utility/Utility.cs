/*
 * Damps a rotation toward a target by smoothing each quaternion component separately with
 * Mathf.SmoothDamp. The result is then renormalized, and the velocity is carried between calls in
 * the ref quaternion.
 */
using UnityEngine;

public static class Utility
{
    // Smooth damps a rotation, keeping its velocity in the ref Quaternion
    public static Quaternion SmoothDampQuaternion(Quaternion current, Quaternion target, ref Quaternion velocity, float smoothTime)
    {
        // Take the target on the same hemisphere as the current rotation
        float sign = Quaternion.Dot(current, target) > 0f ? 1f : -1f;
        // Negating all four components gives the same rotation and keeps the damping on the
        // shorter path.
        target.x *= sign;
        target.y *= sign;
        target.z *= sign;
        target.w *= sign;

        float velocityX = velocity.x;
        float velocityY = velocity.y;
        float velocityZ = velocity.z;
        float velocityW = velocity.w;

        Quaternion result = new Quaternion(
            Mathf.SmoothDamp(current.x, target.x, ref velocityX, smoothTime),
            Mathf.SmoothDamp(current.y, target.y, ref velocityY, smoothTime),
            Mathf.SmoothDamp(current.z, target.z, ref velocityZ, smoothTime),
            Mathf.SmoothDamp(current.w, target.w, ref velocityW, smoothTime));

        // Damping each component on its own leaves a non-unit quaternion; dividing by its length
        // makes it a unit rotation again.
        float magnitude = Mathf.Sqrt(Quaternion.Dot(result, result));
        result.x /= magnitude;
        result.y /= magnitude;
        result.z /= magnitude;
        result.w /= magnitude;

        // Keep the velocity orthogonal to the result
        velocity = new Quaternion(velocityX, velocityY, velocityZ, velocityW);
        // Removes the part of the velocity that points along the result, so the velocity only
        // turns the rotation.
        float projection = Quaternion.Dot(velocity, result);
        velocity.x -= projection * result.x;
        velocity.y -= projection * result.y;
        velocity.z -= projection * result.z;
        velocity.w -= projection * result.w;

        return result;
    }
}
