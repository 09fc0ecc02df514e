// Stand-in for the on-screen joystick asset (Joystick, FixedJoystick): Horizontal and Vertical come
// from the pointer's place against the joystick's rectangle, each within -1..1, and go back to
// zero on pointer up.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    Vector2 input;

    public float Horizontal { get { return input.x; } }
    public float Vertical { get { return input.y; } }

    public virtual void OnPointerDown(PointerEventData eventData) { OnDrag(eventData); }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransform rect = GetComponent<RectTransform>();
        Vector2 offset = eventData.position - (Vector2)rect.position;
        input = new Vector2(offset.x / (rect.sizeDelta.x / 2), offset.y / (rect.sizeDelta.y / 2));
        if (input.magnitude > 1) input = input * (1 / input.magnitude);
    }

    /// <summary>Also called with null, to let go of the stick.</summary>
    public virtual void OnPointerUp(PointerEventData eventData) { input = new Vector2(0, 0); }
}

public class FixedJoystick : Joystick { }
