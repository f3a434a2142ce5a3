/*
 * Each frame counts the colliders on ingredientsMask inside an axis-aligned box centred here; base
 * step 3 reads count.
 */
using UnityEngine;


public class TutorialOverlapChecker : MonoBehaviour
{
    public Vector3 overlapDimensions;
    public int count;
    public Collider[] ingredientsHit;
    public LayerMask ingredientsMask;

    
    void Update()
    {

        // OverlapBox takes half extents, so overlapDimensions is the box's full size.
        ingredientsHit = Physics.OverlapBox(transform.position, (overlapDimensions / 2), Quaternion.identity, ingredientsMask.value);
        count = ingredientsHit.Length;
    }
}
