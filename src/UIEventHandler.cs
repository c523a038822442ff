/*
 * MonoBehaviour that declares no members or event handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEventHandler : MonoBehaviour
{
}
