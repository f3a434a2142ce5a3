/*
 * Each frame, smooth-damps the door's local Y toward openY while the handle's world x is past minX
 * + 0.2, and toward closedY otherwise; with minX at 1, the door opens once the handle passes x
 * 1.2.
 */
using DG.Tweening;
using UnityEngine;

public class FridgeDoorScript : MonoBehaviour
{
    public Handle handle;
    public float openY;
    public float closedY;

    /// <summary>
    /// Both SmoothDamp targets share this value, so reversing direction carries the current speed
    /// over.
    /// </summary>
    float velocity;

    private void Update()
    {
        if(handle.transform.position.x > handle.minX + 0.2f)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, Mathf.SmoothDamp(transform.localPosition.y, openY, ref velocity, 0.2f), transform.localPosition.z);
        }
        else
        {
            transform.localPosition = new Vector3(transform.localPosition.x, Mathf.SmoothDamp(transform.localPosition.y, closedY, ref velocity, 0.2f), transform.localPosition.z);
        }
    }
}
