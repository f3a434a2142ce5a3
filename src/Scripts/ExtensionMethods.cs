/*
 * Projects a Vector3 onto the XZ plane by dropping y.
 */
using UnityEngine;

public static class ExtensionMethods
{
    public static Vector2 ToXZ(this Vector3 v3)
    {
        return new Vector2(v3.x, v3.z);
    }
}
