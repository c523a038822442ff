/*
 * Copies TargetFramerate into Application.targetFrameRate every frame, so a change applies on the
 * next frame.
 */
using UnityEngine;

public class Settings : MonoSingleton<Settings>
{
    public readonly int MinimumTargetFramerate = 30;
    public readonly int MaximumTargetFramerate = 150;

    public int TargetFramerate = 0;

    private void Update()
    {
        Application.targetFrameRate = TargetFramerate;
    }
}
