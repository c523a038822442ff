/*
 * On-screen joystick knob. Pointer events recolour the knob and start or end a drag. While
 * dragging, LateUpdate moves the knob under the mouse, clamps it inside the bounds circle and
 * exposes its offset as Axis, with length 0 to 1. Releasing resets the knob and the axis to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class UIJoystick : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public Vector2 Axis
    {
        get
        {
            return axis;
        }
    }

    private Color 
        defaultColor = new Color(1f, 1f, 1f, 0.5f), 
        enterColor = Color.green,
        downColor = Color.cyan;

    private bool
        hover = false,
        drag = false;

    private Vector2
        mouseOffset = Vector2.zero,
        defaultPosition = Vector2.zero,
        axis = Vector2.zero;

    private RectTransform
        rect,
        boundsRect;

    private Image image;

    private float
        boundsRadius,
        stickRadius;
    public void OnPointerDown(PointerEventData eventData)
    {
        image.color = downColor;
        // The offset between pointer and knob is stored so that grabbing off-centre does not make
        // the knob jump under the cursor.
        mouseOffset = eventData.position - rect.anchoredPosition;
        drag = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // While dragging, the down colour stays even after the pointer leaves.
        if (!drag)
        {
            image.color = enterColor;
        }
        hover = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!drag)
        {
            image.color = defaultColor;
        }
        hover = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // On release, the colour reflects whether the pointer is still over the knob.
        if (hover)
        {
            image.color = enterColor;
        }
        else
        {
            image.color = defaultColor;
        }

        // The knob snaps back to defaultPosition, which is zero, and the axis is cleared.
        rect.anchoredPosition = defaultPosition;
        mouseOffset = Vector2.zero;
        axis = Vector2.zero;

        drag = false;
    }    

    private void Awake()
    {
        image = GetComponent<Image>();
        rect = GetComponent<RectTransform>();
        // The bounds come from the grandparent, and the explicit cast throws if that is not a
        // RectTransform.
        boundsRect = (RectTransform)rect.parent.parent;

        // Both radii use scaled width only, treating both images as circles. Knob travel is
        // boundsRadius - stickRadius.
        stickRadius = (rect.sizeDelta.x * rect.localScale.x) / 2f;
        boundsRadius = (boundsRect.sizeDelta.x * boundsRect.localScale.x) / 2f;
    }

    private void Update()
    {
    }

    private void LateUpdate()
    {
        if (drag)
        {
            // Follows Input.mousePosition rather than the event data.
            rect.anchoredPosition = (Vector2)Input.mousePosition - mouseOffset;

            Vector2 pos = rect.localPosition.normalized;
            // The direction is taken before clamping. Past the limit, the knob is pulled back onto
            // the travel circle along that direction.
            if (rect.localPosition.magnitude > boundsRadius - stickRadius)
            {
                rect.localPosition = pos * (boundsRadius - stickRadius);
            }

            float mag = rect.localPosition.magnitude;

            if (mag > 0)
            {
                // Axis is the direction scaled by the fraction of travel used. With bounds radius
                // 100 and stick radius 25 the travel is 75, so a knob 30 units out gives length
                // 0.4.
                axis = pos * (mag / (boundsRadius - stickRadius));
            }
            else
            {
                axis = Vector2.zero;
            }
        }
    }
}
