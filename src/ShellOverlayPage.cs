/*
 * Marks a ShellPage as an overlay, which ShellManager.Start activates at startup.
 */
using UnityEngine;

[AddComponentMenu("Frontend/Shell Overlay Page")]
public class ShellOverlayPage : ShellPage {
	
	public override bool isOverlay() {
		return true;
	}
}
