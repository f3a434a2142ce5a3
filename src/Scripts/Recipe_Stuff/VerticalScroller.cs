/*
 * Drags the object vertically while a touch is held that began inside the scroll area and over no
 * collider. After release, the last per-frame movement keeps coasting and fades out. Both phases
 * clamp Y between minY and maxY and ease toward the target with SmoothDamp, sharing one damping
 * velocity.
 */
using DG.Tweening;
using UnityEngine;

public class VerticalScroller : MonoBehaviour
{
    public float scrollMaxY;
    public float scrollMaxX;
    public float scrollMinX;
    Vector3 lastTouchPos;
    Vector3 lastMove;

    public float minY;
    public float maxY;

    bool scrolling;
    bool decaying;

    Vector3 move;
    Vector3 newPos;
    Vector3 reference;

    public float scrollSpeed;
    public float smoothSpeed;
    public float decayingMultiplier;

    public Vector3 worldPoint;

    // Update is called once per frame
    void Update()
    {

        if (InputUtility.Pressed(0))
        {

            worldPoint = Camera.main.ScreenToWorldPoint(InputUtility.Position(0));


            // Only presses below scrollMaxY and between the X limits can start a drag; a raycast
            // hit on any collider leaves the press to that object.
            if (worldPoint.y < scrollMaxY && worldPoint.x > scrollMinX && worldPoint.x < scrollMaxX)
            {
                RaycastHit hit;

                Physics.Raycast(Camera.main.ScreenPointToRay(InputUtility.Position(0)), out hit);

                if (hit.collider == null)
                {
                    lastTouchPos = InputUtility.Position(0);
                    scrolling = true;
                    lastMove = Vector3.zero;
                    // The start and current touch positions are equal here, so this move is zero.
                    move = new Vector3(0, (InputUtility.Position(0).y - lastTouchPos.y) * (scrollSpeed * Time.deltaTime), 0);
                }

            }
        }


        if (InputUtility.Released(0))
        {
            scrolling = false;

            decaying = true;

        }

        if (scrolling)
        {
            newPos = transform.position;


            move = new Vector3(0, (InputUtility.Position(0).y - lastTouchPos.y) * (scrollSpeed * Time.deltaTime), 0);

            newPos += move;

            lastMove = move;

            if (newPos.y > maxY)
            {
                newPos.y = maxY;
            }

            if (newPos.y < minY)
            {
                newPos.y = minY;
            }

            transform.position = Vector3.SmoothDamp(transform.position, newPos, ref reference, smoothSpeed);

            lastTouchPos = InputUtility.Position(0);

        }

        if (decaying)
        {
            newPos = transform.position + lastMove;

            if (newPos.y > maxY)
            {
                newPos.y = maxY;
            }

            if (newPos.y < minY)
            {
                newPos.y = minY;
            }
            transform.position = Vector3.SmoothDamp(transform.position, newPos, ref reference, smoothSpeed);
            // Each frame shrinks the coasting step, so a multiplier of 0.9 turns 0.1 into 0.09;
            // once the step reaches 0.001 or less, coasting stops.
            lastMove *= decayingMultiplier;


            if (Mathf.Abs(lastMove.y) <= 0.001f)
            {
                decaying = false;
            }


        }
    }


}
