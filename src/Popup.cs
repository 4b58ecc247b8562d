using UnityEngine;

/// <summary>
/// Drop-down chooser: a button showing the current entry that opens the list of entries. Select
/// draws it and returns the index of the chosen entry; entry 0 is the "none" choice.
/// </summary>
public class Popup {
	public GUIContent[] contents;
	public int selected;
	private bool open;

	public virtual int Select() {
		if (WI.input.Button(contents[selected])) open = !open;
		if (open) for (var i = 0; i < contents.Length; i++) {
			if (i != selected && WI.input.Button(contents[i], WI.itemMenuButtonStyle)) {
				selected = i;
				open = false;
			}
		}
		return selected;
	}
}
