/*
 * Draws a line every frame from this object to attachPoint, which is given in attachedTransform's
 * local space, and marks that point in the editor when the object is selected.
 */
using UnityEngine;

public class HandScript : MonoBehaviour
{
    LineRenderer lineRenderer;

    public Transform attachedTransform;

    public Vector3 attachPoint;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    
    void Update()
    {
        lineRenderer.SetPosition(0, transform.position);
        // TransformPoint converts attachPoint to world space, so the line end follows the attached
        // object.
        lineRenderer.SetPosition(1, attachedTransform.TransformPoint(attachPoint));
    }

    private void OnDrawGizmosSelected()
    {
        if(attachedTransform == null)
        {
            return;
        }
        Gizmos.DrawWireSphere(attachedTransform.TransformPoint(attachPoint), 0.05f);
    }
}
