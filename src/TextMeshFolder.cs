using UnityEngine;

/// <summary>
/// Sets the text of the TextMesh on this object, folded into lines of at most lineLength
/// characters at spaces (used for the tombstone's name and epitaph).
/// </summary>
public class TextMeshFolder : MonoBehaviour {
	public int lineLength = 20;

	public virtual string text {
		set {
			var folded = string.Empty;
			var line = string.Empty;
			foreach (var word in (value ?? string.Empty).Split(' ')) {
				if (line.Length > 0 && line.Length + 1 + word.Length > lineLength) {
					folded += line + "\n";
					line = string.Empty;
				}
				line += (line.Length > 0 ? " " : string.Empty) + word;
			}
			GetComponent<TextMesh>().text = folded + line;
		}
	}
}
