/*
 * Settings panel that inherits UIPanel's fields and adds no members.
 */
using UnityEngine;
using TMPro;

public class UIUserSettings : UIPanel
{

}
