/*
 * A pressable button with three modes. Hold stays on while something on triggerCheckMask overlaps
 * triggerCheck, Toggle flips on each real press, and Impulse forwards every trigger entry to
 * OnPress. Start registers it with GameManager. Update eases the visual cap toward its height and
 * releases a held button once the overlap box is empty. Each state change here also swaps the
 * material.
 */
using UnityEngine;

public class ButtonScript : MonoBehaviour
{
    public ButtonMode buttonMode;
    public ButtonState state;
    public Material offMaterial;
    public Material onMaterial;
    public MeshRenderer buttonRenderer;
    public Transform visualTransform;
    [Range(0,1)]public float visualDampingValue;
    public Collider triggerCheck;
    public LayerMask triggerCheckMask;

    Transform cTransform;
    float buttonYVelocity;

    void Start()
    {
        cTransform = transform;
        GameManager.Instance.activablePositions.Add(cTransform);
    }

    public virtual void Update()
    {
        switch (state)
        {
            case ButtonState.Off:
                // Unscaled delta time keeps the cap moving while time is scaled to zero. Off aims
                // at local y 0.404 and On at 0.1.
                visualTransform.localPosition = new Vector3(visualTransform.localPosition.x, Mathf.SmoothDamp(visualTransform.localPosition.y, .404f, ref buttonYVelocity, visualDampingValue, 999, Time.unscaledDeltaTime), visualTransform.localPosition.z);
                break;
            case ButtonState.On:
                visualTransform.localPosition = new Vector3(visualTransform.localPosition.x, Mathf.SmoothDamp(visualTransform.localPosition.y, .1f, ref buttonYVelocity, visualDampingValue, 999, Time.unscaledDeltaTime), visualTransform.localPosition.z);
                break;
        }

        if(state == ButtonState.On && buttonMode == ButtonMode.Hold)
        {
            // Uses the trigger's world bounds, rotated by the button's rotation.
            if(!Physics.CheckBox(triggerCheck.bounds.center, triggerCheck.bounds.extents,transform.rotation, triggerCheckMask.value))
            {
                this.OnLetGo();
            }
        }
    }

    public virtual void OnPress(bool pressed)
    {
        if (GameEndManager.Instance.gameEnding) return;

        // Hold turns on whatever pressed says. Toggle flips only when pressed is true.
        if (buttonMode == ButtonMode.Hold && state == ButtonState.Off)
        {
            buttonRenderer.sharedMaterial = onMaterial;
            state = ButtonState.On;
        }

        if(buttonMode == ButtonMode.Toggle & pressed)
        {
            if(state == ButtonState.Off)
            {
                buttonRenderer.sharedMaterial = onMaterial;
                state = ButtonState.On;
            }
            else if(state == ButtonState.On)
            {
                buttonRenderer.sharedMaterial = offMaterial;
                state = ButtonState.Off;
            }
        }
    }

    public virtual void OnLetGo()
    {
        if (buttonMode == ButtonMode.Hold && state == ButtonState.On)
        {
            buttonRenderer.sharedMaterial = offMaterial;
            state = ButtonState.Off;
        }
    }

    public virtual void OnTriggerEnter(Collider collider)
    {
        // In other modes, only an Off button is pressed, so entering an on Toggle leaves it on.
        if(buttonMode == ButtonMode.Impulse)
        {
            OnPress(true);
        }
        else
        {
            if(state == ButtonState.Off)
                OnPress(true);
        }
    }
}
