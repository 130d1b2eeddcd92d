/*
 * Holds a tooltip's translation key and an optional keyboard shortcut.
 */
using UnityEngine;

[System.Serializable]
public class TooltipText : MonoBehaviour{
    
    public string text;
    public KbdShortcut kbdShortcut = KbdShortcut.None;    
}
