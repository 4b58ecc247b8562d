using UnityEngine;

/// <summary>
/// Debug readout of the managed memory in use.
/// </summary>
public class MemoryUsageGUI {
	public virtual void DoGUI() {
		GUILayout.Label("Memory " + (System.GC.GetTotalMemory(false) / 1048576) + " MB", WI.labelSmallStyle);
	}
}
