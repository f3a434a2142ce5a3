/*
 * Drives one finger's interaction with the kitchen. Each frame it reads that finger's press, hold
 * and release state, casts a ray onto the ground, and clamps the hit inside kitchenBounds. It then
 * uses that point to grab and drag an ingredient, slide a handle along X, or press buttons. Update
 * calls these steps in a fixed order, so an ingredient under the finger wins over a handle on the
 * same press; a held ingredient blocks handles and buttons, and a held handle blocks buttons. Held
 * state lives in heldIngredient and heldHandle, and a scaled circle plus a line renderer show the
 * current drag.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;

public class InteractionManager : MonoBehaviour
{
    /// <summary>
    /// Ingredient currently dragged by this finger, or null; set by SelectIngredient and cleared by
    /// UnselectIngredient.
    /// </summary>
    private IngredientScript heldIngredient;
    private Handle heldHandle;
    
    /// <summary>
    /// Finger index passed to every InputUtility query, so each instance follows one touch.
    /// </summary>
    public int fingerId;
    public TextMeshPro nameTagDebug;
    public Transform circleTransform;
    public LineRenderer lineRenderer;

    /// <summary>
    /// The circle's authored scale, read in Start; the appear tween grows the circle back to this
    /// value.
    /// </summary>
    private float circleScale;
    private Tween circleTween;
    
    public bool active = true;

    private bool pressed;
    private bool touching;
    /// <summary>
    /// Also written by InteractionManagerManager.Deactivate to force a drop while Update is
    /// skipped.
    /// </summary>
    [HideInInspector] public bool released;
    public float selectionRadius;
    public Vector3 kitchenBounds;
    public LayerMask groundMask;
    public LayerMask ingredientsMask;
    public LayerMask buttonsMask;
    public LayerMask handlesMask;

    //INGREDIENTS
    private Vector3 fingerPos;
    private RaycastHit groundHit;
    
    //HANDLES
    private RaycastHit[] handlesHit;
    private Handle handleCache;
    private Vector3 handleVelocity;
    public float smoothTime;
    private Vector3 handleDesiredPosition;
    private Vector3 handleDampedPosition;

    //BUTTONS
    private RaycastHit[] buttonsHit;
    /// <summary>
    /// Button touched on the previous frame, or null; lets PushButton tell first contact from a
    /// hold and call OnLetGo when contact ends.
    /// </summary>
    private ButtonScript buttonCache;
    
    private RaycastHit[] ingredientsHit;
    private Transform closestIngredient;
    /// <summary>
    /// XZ offset from the finger's ground point to the grabbed ingredient (y holds world Z), kept
    /// so the ingredient doesn't snap under the finger.
    /// </summary>
    private Vector2 offset;
    
    
    private Vector3 ingredientVelocity;
    private Vector3 desiredPosition;
    private Vector3 dampedPosition;
    private Vector3 direction;

    private Vector3 heldIngredientVelocity;
    
    public float heldIngredientHeight;
    public float circleApparitionTime;

    
    private void Start()
    {
        Application.targetFrameRate = 60;
        
        // Stores the authored size before hiding the circle at zero scale.
        circleScale = circleTransform.localScale.x;
        circleTransform.localScale = Vector3.zero;
        
        lineRenderer.enabled = false;
    }

    void Update()
    {
        // While inactive or paused, the input flags keep their last values, so a released flag set
        // by Deactivate isn't overwritten.
        if (!active || GameManager.Instance.paused)
        {
            return;
        }
        
        pressed = InputUtility.Pressed(fingerId);
        touching = InputUtility.Touching(fingerId);
        released = InputUtility.Released(fingerId);
        
        fingerPos = InputUtility.Position(fingerId);
        if (pressed || touching)
        {
            // On a miss, groundHit keeps the previous frame's point.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(fingerPos), out RaycastHit hit, 999f, groundMask.value)) groundHit = hit;

            // The clamp is shifted by offset so the ingredient, not the finger, stays inside the
            // bounds: with kitchenBounds.x 5 and offset.x 1, x is held to [-6, 4], which puts the
            // ingredient in [-5, 5].
            groundHit.point = new Vector3(
                Mathf.Clamp(groundHit.point.x, -kitchenBounds.x - offset.x, kitchenBounds.x - offset.x),
                groundHit.point.y,
                Mathf.Clamp(groundHit.point.z, -kitchenBounds.z - offset.y, kitchenBounds.z - offset.y)
            );
        }
        
        SelectIngredient();
        UnselectIngredient();
        MoveIngredient();
        
        UnselectHandle();
        MoveHandle();

        UpdateLineRenderer();

        PushButton();

        // Runs last, so a handle grabbed this frame starts moving next frame; it also runs after
        // SelectIngredient, so an ingredient under the finger takes priority.
        SelectHandle();
    }

    private void SelectHandle()
    {
        if (heldIngredient != null)
        {
            return;
        }
        
        if (pressed)
        {
            // Sweeps a sphere of selectionRadius straight down, from 5 units above the ground
            // point to the point itself; buttons and ingredients use the same cast.
            handlesHit = Physics.SphereCastAll(groundHit.point + Vector3.up * 5f, selectionRadius, groundHit.point - (groundHit.point + Vector3.up * 5f), (groundHit.point - (groundHit.point + Vector3.up * 5f)).magnitude, handlesMask);
            if (handlesHit.Length < 1)
            {
                return;
            }
            
            // Takes the first hit returned; if its collider has no Handle component, nothing is
            // grabbed.
            handleCache = handlesHit[0].collider.GetComponent<Handle>();
            if (handleCache != null)
            {
                heldHandle = handleCache;
                lineRenderer.enabled = true;
            }
        }
    }
    private void MoveHandle()
    {
        if (heldHandle == null)
        {
            return;
        }

        if (touching || pressed)
        {
            // Only X follows the finger, clamped to the handle's minX..maxX; Y and Z stay where
            // the handle is.
            handleDesiredPosition = new Vector3(Mathf.Clamp(groundHit.point.x, heldHandle.minX, heldHandle.maxX), heldHandle.transform.position.y, heldHandle.transform.position.z);
            handleDampedPosition = Vector3.SmoothDamp(heldHandle.transform.position, handleDesiredPosition, ref handleVelocity, smoothTime);

            heldHandle.transform.position = handleDampedPosition;
        }
    }
    private void UnselectHandle()
    {
        if (heldHandle == null)
        {
            return;
        }

        if (released)
        {
            heldHandle = null;
            lineRenderer.enabled = false;
        }
    }
    
    private void PushButton()
    {
        if (heldIngredient != null || heldHandle != null)
        {
            return;
        }
        
        if (touching)
        {
            buttonsHit = Physics.SphereCastAll(groundHit.point + Vector3.up * 5f, selectionRadius, groundHit.point - (groundHit.point + Vector3.up * 5f), (groundHit.point - (groundHit.point + Vector3.up * 5f)).magnitude, buttonsMask);
            
            for (int i = 0; i < buttonsHit.Length; i++)
            {
                // True only when no button was touched last frame, so the press sounds play once
                // on first contact rather than every frame.
                bool noCache = buttonCache == null;
                buttonCache = buttonsHit[i].collider.GetComponent<ButtonScript>();
                
                // Hold buttons click only if currently Off; Toggle buttons play the sound for the
                // state they are leaving.
                if (buttonCache.buttonMode == ButtonMode.Hold && buttonCache.state == ButtonState.Off && noCache)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.buttonPress);
                }
                else if (buttonCache.buttonMode == ButtonMode.Toggle && noCache)
                {
                    if (buttonCache.state == ButtonState.On)
                    {
                        SoundManager.Instance.PlaySound(SoundManager.Instance.toggleOff);
                    }
                    else
                    {
                        SoundManager.Instance.PlaySound(SoundManager.Instance.toggleOn);
                    }
                }
                
                // pressed is true only on the frame the finger went down, letting the button tell
                // a new press from a held one; the loop ends after the first hit.
                buttonCache.OnPress(pressed);
                break;
            }

            // The finger is still down but has slid off every button, so the cached one is
            // released.
            if (buttonsHit.Length == 0 && buttonCache != null)
            {
                if (buttonCache.buttonMode == ButtonMode.Hold)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.buttonRelease);
                }
                
                buttonCache.OnLetGo();
                buttonCache = null;
            }
        }
        else
        {
            if (buttonCache != null)
            {
                if (buttonCache.buttonMode == ButtonMode.Hold)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.buttonRelease);
                }
                
                buttonCache.OnLetGo();
                buttonCache = null;
            }
        }
    }
    
    private void SelectIngredient()
    {
        // Requires a ground hit so far, since the cast starts from groundHit.point.
        if (pressed && groundHit.collider != null)
        {
            ingredientsHit = Physics.SphereCastAll(groundHit.point + Vector3.up * 5f, selectionRadius, groundHit.point - (groundHit.point + Vector3.up * 5f), (groundHit.point - (groundHit.point + Vector3.up * 5f)).magnitude, ingredientsMask);
            if (ingredientsHit.Length == 0)
            {
                return;
            }
            
            closestIngredient = ingredientsHit[0].transform;
            for (int i = 0; i < ingredientsHit.Length; i++)
            {
                // Picks the hit whose center is nearest a point 2 units above the finger, compared
                // by squared distance.
                if ((ingredientsHit[i].transform.position - (groundHit.point + Vector3.up * 2f)).sqrMagnitude < (closestIngredient.position - (groundHit.point + Vector3.up * 2f)).sqrMagnitude)
                {
                    closestIngredient = ingredientsHit[i].transform;
                }
            }
            

            heldIngredient = closestIngredient.GetComponent<IngredientScript>();
            // Kinematic with collider off so physics and other colliders don't fight the
            // MovePosition drag.
            heldIngredient.rb.isKinematic = true;
            heldIngredient.cCollider.enabled = false;
            offset = new Vector2(heldIngredient.cTransform.position.x, heldIngredient.cTransform.position.z) - new Vector2(groundHit.point.x, groundHit.point.z);

            // A frozen ingredient sitting in a spot resets that spot before being taken.
            if (heldIngredient.frozen)
            {
                if (heldIngredient.currentSpot != null)
                {
                    heldIngredient.currentSpot.ResetIngredient();
                }
            }

            heldIngredient.hugged = false;
            heldIngredient.frozen = false;
            heldIngredient.held = true;
            heldIngredient.charmed = false;

            // Stops the ingredient's own turning tween and behaviour so only this script moves it.
            heldIngredient.turnTween.Kill();
            heldIngredient.StopBehaviour();
            if (heldIngredient.currentSpot != null)
            {
                heldIngredient.currentSpot.currentIngredient = null;
            }
            heldIngredient.currentSpot = null;
            
            SoundManager.Instance.PlaySound(SoundManager.Instance.ingredientCatch);
            
            circleTween?.Kill();
            // Kills any running shrink first, then pops the circle in with an overshoot.
            circleTween = circleTransform.DOScale(circleScale, circleApparitionTime).SetEase(Ease.OutBack);
            nameTagDebug.text = heldIngredient.ingredient.name;
            
            lineRenderer.enabled = true;
        }
    }
    private void MoveIngredient()
    {
        if (heldIngredient == null)
        {
            return;
        }

        if (touching || pressed)
        {
            if (groundHit.collider != null)
            {
                // The circle keeps its own height and sits at finger plus offset, where the
                // ingredient should end up.
                circleTransform.position = new Vector3(groundHit.point.x + offset.x, circleTransform.position.y, groundHit.point.z + offset.y);
            }
            
            desiredPosition = circleTransform.position + Vector3.up * heldIngredientHeight;
            // The ingredient floats heldIngredientHeight above the circle, reached by SmoothDamp
            // over smoothTime; direction is this frame's step.
            dampedPosition = Vector3.SmoothDamp(heldIngredient.rb.position, desiredPosition, ref ingredientVelocity, smoothTime);
            direction = dampedPosition - heldIngredient.rb.position;

            // Cut ingredients outside the Fruit family lie facing the camera, and others stand
            // upright facing it. The step then tilts the ingredient: a 0.02 move in X adds 2
            // degrees about Z, and 0.02 in Z adds 3 degrees about X. The tilt is eased in at 10%
            // per frame.
            heldIngredient.rb.rotation = Quaternion.Slerp(heldIngredient.rb.rotation, (heldIngredient.cut && heldIngredient.ingredient.type.family.name != "Fruit" ? Quaternion.LookRotation(-GameManager.MainCamera.transform.up, -GameManager.MainCamera.transform.forward) : Quaternion.LookRotation(-GameManager.MainCamera.transform.forward, Vector3.up)) * (Quaternion.Euler(direction.z * 150f, 0, direction.x * 100f)), 0.1f);
            heldIngredient.rb.MovePosition(dampedPosition);
        }
    }

    /// <summary>
    /// Public so InteractionManagerManager can drop the ingredient; it acts only when released is
    /// true.
    /// </summary>
    public void UnselectIngredient()
    {
        if (heldIngredient == null)
        {
            return;
        }
        
        if (released)
        {
            heldIngredient.held = false;
            heldIngredient.Stun(false, true);
            heldIngredient.cCollider.enabled = true;
            heldIngredient.rb.isKinematic = false;
            // Clears leftover velocity so the drop starts from rest once physics resumes.
            heldIngredient.rb.velocity = Vector3.zero;
            heldIngredient.rotateTween = heldIngredient.rb.DORotate(new Vector3(0, 180, 0), 0.2f);
            
            heldIngredient.lastWanderTime = Time.time;
            
            heldIngredient = null;

            circleTween?.Kill();
            // Shrinks the circle in half the appear time.
            circleTween = circleTransform.DOScale(0f, circleApparitionTime / 2f).SetEase(Ease.InBack);

            lineRenderer.enabled = false;
        }
    }

    /// <summary>
    /// If both an ingredient and a handle are held, the handle's endpoints are written last and are
    /// the ones shown.
    /// </summary>
    private void UpdateLineRenderer()
    {
        if (heldIngredient != null)
        {
            lineRenderer.SetPosition(0, circleTransform.position);
            lineRenderer.SetPosition(1, heldIngredient.cTransform.position);
        }

        if (heldHandle != null)
        {
            lineRenderer.SetPosition(0, heldHandle.transform.position);
            lineRenderer.SetPosition(1, handleDesiredPosition);
        }
    }

    private void OnDrawGizmos()
    {
        // Marks the last ground point, lifted 0.5 units, with a sphere of the selection radius.
        Gizmos.DrawWireSphere(groundHit.point + Vector3.up * 0.5f, selectionRadius);
    }
}
