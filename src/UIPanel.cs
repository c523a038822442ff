/*
 * Abstract base for UI panels, holding position, size, header name and height, and a serialized
 * close button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class UIPanel : MonoBehaviour
{
    public Vector2 Position;
    public float
        Width,
        Height;

    public string HeaderName;
    public float HeaderHeight;

    [SerializeField]
    private Button closePanelButton;
}
