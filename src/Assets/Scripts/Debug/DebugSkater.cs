/*
 * Draws a red on-screen list of the skater's active animation states, with each state's weight and
 * normalized time.
 */
using UnityEngine;

[RequireComponent(typeof(Skater))]

public class DebugSkater : MonoBehaviour {
	public string[] debugAnimNames;

	void OnGUI() {
		RenderAnimationStates();
	}
	
	/// <summary>
	/// Rebuilds the array at clip-count size and fills entries only for enabled, weighted states
	/// other than LocomotionSystem.
	/// </summary>
	public void StoreDebugAnimationStatesInfo(SkaterAnim skaterAnim)
	{
		int num = 0;
		debugAnimNames = new string[skaterAnim.objectToAnimate.animation.GetClipCount()];
		foreach (AnimationState state in skaterAnim.objectToAnimate.animation)
		{
			if (state.enabled && state.weight != 0 && state.name != "LocomotionSystem")
			{
				string s = state.name;
				s += "      weight " + state.weight + "      pct " + state.normalizedTime; 
				debugAnimNames[num] = s;
				num++;
			}
		}
	}

	public void RenderAnimationStates() {
		int num = 0;
		foreach (string s in debugAnimNames)
		{
			GUI.color = Color.red;
			// Rows sit 20 pixels apart from y 520, in a 400-wide column at the right edge.
			GUI.Label(new Rect(Screen.width - 400, 520 + (20 * num), 400, 20), s);
			num++;
		}
	}
}
