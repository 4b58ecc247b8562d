using UnityEngine;

/// <summary>
/// The help pages, as a simple HTML subset, on the scene object "/HtmlTexts".
/// </summary>
public class HelpTexts : MonoBehaviour {
	[System.Serializable]
	public class Page {
		public string page;
		public string content;
	}

	public Page[] helpTexts;
}
