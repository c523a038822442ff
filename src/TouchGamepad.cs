/*
 * Singleton exposing the on-screen joystick used for touch movement.
 */
using UnityEngine;

public class TouchGamepad : MonoSingleton<TouchGamepad>
{
    public UIJoystick MovementJoystick;
}
