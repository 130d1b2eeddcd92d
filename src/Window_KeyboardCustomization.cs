/*
 * Builds one text line per custom keyboard shortcut by cloning a template line, and lets the
 * player rebind a shortcut by double-clicking its line and then pressing a key. Two clicks within
 * half a second set selectedIndex and block the back shortcut, and Update then polls each frame
 * for a key to bind. A click while a line is already selected cancels that edit. The static
 * openingFromShortcut flag must be set before the window is enabled, because it decides which
 * close button shows; disabling clears it, restores the back shortcut and saves the changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Window_KeyboardCustomization : MonoBehaviour
{
	public TextMesh firstLine;
	public TextMesh nextLine;
	public List<TextMesh> shortcutLines = new List<TextMesh>();
	public GameObject buttonCloseToSettings;
	public GameObject buttonCloseToIngame;

	/// <summary>
	/// Index of the line waiting for a new key, or -1 when none is.
	/// </summary>
	protected int selectedIndex = -1;

	/// <summary>
	/// Line of a pending first click, or -1; paired with firstClickTime to detect a double click.
	/// </summary>
	protected int firstClickIndex = -1;

	protected float firstClickTime;

	/// <summary>
	/// Static so it can be set through OnOpeningFromShortcut before any instance is enabled.
	/// </summary>
	[NonSerialized]
	protected static bool openingFromShortcut;

	public static void OnOpeningFromShortcut()
	{
		openingFromShortcut = true;
	}

	public virtual void Start()
	{
		for (int i = 0; i < KeyboardShortcuts.GetCustomShortcutKeys().Length; i++)
		{
			Vector3 pos = firstLine.transform.position;
			// Rows are spaced by the template gap times the row index; if nextLine sits 0.3 below
			// firstLine, row 2 lands 0.6 below it.
			pos.y += (nextLine.transform.position.y - firstLine.transform.position.y) * i;
			var lineObject = (GameObject)Instantiate(firstLine.gameObject, pos, firstLine.transform.rotation);
			var textMesh = (TextMesh)lineObject.GetComponent(typeof(TextMesh));
			textMesh.transform.parent = firstLine.transform.parent;
			// Hands the row index to the clone's components through MUI_SetParam.
			textMesh.gameObject.SendMessage("MUI_SetParam", i);
			shortcutLines.Add(textMesh);
			UpdateLineText(shortcutLines.Count - 1);
		}
		// The two templates were only needed for their positions, so both are hidden once the rows
		// exist.
		firstLine.gameObject.SetActive(false);
		nextLine.gameObject.SetActive(false);
	}

	public virtual void OnEnable()
	{
		if (openingFromShortcut)
		{
			buttonCloseToSettings.SetActive(false);
			buttonCloseToIngame.SetActive(true);
		}
		else
		{
			buttonCloseToSettings.SetActive(true);
			buttonCloseToIngame.SetActive(false);
		}
	}

	public virtual void OnDisable()
	{
		openingFromShortcut = false;
		KeyboardShortcuts.UpdateBackShortcut();
		KeyboardShortcuts.SaveCustomChanges();
	}

	public virtual void Update()
	{
		// Polls only while a line is selected; the first key found is bound and editing ends.
		if (selectedIndex >= 0)
		{
			KeyCode keyCode = GetPressedKeyCode();
			if (keyCode != KeyCode.None)
			{
				KeyboardShortcuts.SetCustomShortcutKey(KeyboardShortcuts.GetCustomShortcutKeys()[selectedIndex].shortcut, keyCode);
				selectedIndex = -1;
				// Lifts the block set when editing began.
				KeyboardShortcuts.UpdateBackShortcut();
				UpdateAllLines();
			}
		}
	}

	public virtual void UpdateLineText(int idx)
	{
		// The localisation key is built from the enum member name of the shortcut.
		string nameKey = "tKbdShortcut_" + Enum.GetName(typeof(KbdShortcut), KeyboardShortcuts.GetCustomShortcutKeys()[idx].shortcut);
		if (idx == selectedIndex)
		{
			// The line being edited shows a prompt instead of its current key name.
			shortcutLines[idx].text = Trl.Get("tKeyboardEditingKey") + "  -  " + Trl.Get(nameKey);
		}
		else
		{
			shortcutLines[idx].text = KeyboardShortcuts.GetKeyName(KeyboardShortcuts.GetCustomShortcutKeys()[idx].shortcut) + "  -  " + Trl.Get(nameKey);
		}
	}

	public virtual void UpdateAllLines()
	{
		for (int i = 0; i < shortcutLines.Count; i++)
		{
			UpdateLineText(i);
		}
	}

	public virtual void OnClickReset()
	{
		KeyboardShortcuts.ResetCustomShortcuts();
		UpdateAllLines();
	}

	public virtual void OnClickShortcut(int idx)
	{
		if (idx < 0 || idx >= shortcutLines.Count) return;

		// Any click during an edit cancels it, whichever line is clicked.
		if (selectedIndex >= 0)
		{
			int cancelledIndex = selectedIndex;
			selectedIndex = -1;
			KeyboardShortcuts.UpdateBackShortcut();
			UpdateLineText(cancelledIndex);
		}
		else if (firstClickIndex < 0 || Time.time - firstClickTime > 0.5f)
		{
			firstClickIndex = idx;
			firstClickTime = Time.time;
		}
		else
		{
			// A gap of exactly 0.5 seconds falls through both checks, so it clears the pending
			// click without selecting anything.
			if (Time.time - firstClickTime < 0.5f)
			{
				// Selects the line of the first click, not the line of this click.
				selectedIndex = firstClickIndex;
				KeyboardShortcuts.BlockBackShortcut();
				UpdateLineText(selectedIndex);
			}
			firstClickIndex = -1;
			firstClickTime = 0;
		}
	}

	protected virtual KeyCode GetPressedKeyCode()
	{
		// Cheap early exit so the full KeyCode scan runs only on frames with a key press.
		if (!Input.anyKeyDown)
			return KeyCode.None;
		KeyCode key;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(Enum.GetValues(typeof(KeyCode)));
		while (enumerator.MoveNext())
		{
			key = (KeyCode)enumerator.Current;
			// Mouse0 is never returned; of the other codes pressed this frame, the first one in
			// enum order wins.
			if (key != KeyCode.Mouse0)
			{
				if (Input.GetKeyDown(key))
				{
					return key;
				}
			}
		}
		return KeyCode.None;
	}

	public virtual void Main()
	{
	}
}
