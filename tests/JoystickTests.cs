/*
 * Checks UIJoystick on a hand-built hierarchy: a 200 by 200 bounds rect, an empty holder, and a 50
 * by 50 stick with an Image. Pointer events are called directly, while the dragged position comes
 * from the mouse state set before each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class JoystickTests
{
    static UIJoystick Joystick()
    {
        PlayerLoop.NewScene();
        GameObject bounds = new GameObject("bounds", typeof(RectTransform));
        ((RectTransform)bounds.transform).sizeDelta = new Vector2(200, 200);
        GameObject holder = new GameObject("holder", typeof(RectTransform));
        holder.transform.SetParent(bounds.transform);
        GameObject stick = new GameObject("stick", typeof(RectTransform));
        stick.transform.SetParent(holder.transform);
        ((RectTransform)stick.transform).sizeDelta = new Vector2(50, 50);
        stick.AddComponent<Image>();
        UIJoystick joystick = stick.AddComponent<UIJoystick>();
        PlayerLoop.LoadScene();
        return joystick;
    }

    /// <summary>
    /// The joystick reads the mouse during a frame, so the state is set first and then one frame
    /// runs.
    /// </summary>
    static void MouseAt(float x, float y)
    {
        Input.SetState(new KeyCode[0], new Vector3(x, y, 0), 0);
        PlayerLoop.RunFrame();
    }

    static PointerEventData At(float x, float y)
    {
        PointerEventData data = new PointerEventData();
        data.position = new Vector2(x, y);
        return data;
    }

    [Fact]
    public void DragGivesAnAxisTowardItClampedAtTheBoundsAndReleaseGivesZero()
    {
        UIJoystick joystick = Joystick();
        joystick.OnPointerDown(At(100, 100));
        // The stick may travel 100 - 25 = 75 units from the middle.
        MouseAt(130, 100);
        // Pressed at 100 and moved to 130 is 30 units to the right, and 30 / 75 = 0.4.
        Assert.Equal(0.4f, joystick.Axis.x, 3);
        Assert.Equal(0f, joystick.Axis.y, 3);

        MouseAt(100, -200);
        // A 300-unit drag downward is clamped to the 75-unit limit, which gives exactly -1.
        Assert.Equal(new Vector2(0, -1), joystick.Axis);

        joystick.OnPointerUp(At(100, -200));
        MouseAt(160, 100);
        // Once released, mouse movement no longer changes the axis.
        Assert.Equal(Vector2.zero, joystick.Axis);
    }

    [Fact]
    public void ColoursFollowEnterDownAndExit()
    {
        UIJoystick joystick = Joystick();
        Image image = joystick.GetComponent<Image>();

        joystick.OnPointerEnter(At(0, 0));
        Assert.Equal(Color.green, image.color);
        joystick.OnPointerDown(At(0, 0));
        Assert.Equal(Color.cyan, image.color);
        joystick.OnPointerExit(At(0, 0));
        // Leaving while the stick is held keeps the pressed colour.
        Assert.Equal(Color.cyan, image.color);
        joystick.OnPointerUp(At(0, 0));
        // Released outside, the stick turns white at half alpha.
        Assert.Equal(new Color(1, 1, 1, 0.5f), image.color);
        joystick.OnPointerEnter(At(0, 0));
        joystick.OnPointerDown(At(0, 0));
        joystick.OnPointerUp(At(0, 0));
        // Released while still over it, the stick goes back to the hover colour.
        Assert.Equal(Color.green, image.color);
    }
}
