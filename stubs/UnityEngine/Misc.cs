// Stand-in for Unity's TextAsset, TextMesh and Profiler (headless): a text asset or text mesh holds its text; the profiler never runs.
namespace UnityEngine {

public class TextAsset : Object {
	public TextAsset(string text) { this.text = text; }
	public string text { get; private set; }
}

public class TextMesh : Component {
	public string text;
}

public sealed class Profiler {
	public static bool enabled { get; set; }
}
}
