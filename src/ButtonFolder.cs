using UnityEngine;

/// <summary>
/// Wraps buttons drawn inside a horizontal group into rows of the given number of columns: call
/// Next after each button. With justify, flexible space is put between the buttons of a row.
/// </summary>
public class ButtonFolder {
	public int columns;
	public bool justify = true;
	private int count;

	public ButtonFolder(int columns) {
		this.columns = Mathf.Max(1, columns);
	}

	public virtual void Next() {
		count++;
		if (count % columns == 0) {
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
		} else if (justify) GUILayout.FlexibleSpace();
	}
}
