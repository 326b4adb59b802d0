/*
 * Draws an on-screen debug overlay with this object's name and, for each animation state currently
 * playing, its name tinted by blend weight followed by its time, progress, speed and weight.
 */
using UnityEngine;

public class AnimationPrinter : MonoBehaviour
{
	void OnGUI()
	{
		var rect = new Rect(50, 50, 500, 200);
		
		GUI.Label(rect, transform.name);
		rect.y += 20;
		rect.x += 20;
		
		foreach(AnimationState state in animation)
		{

			bool playing = animation.IsPlaying(state.name);
			
			if(!playing)
			{
				continue;
			}
			
			GUI.color = Color.Lerp(Color.red, Color.green, state.weight);

			
			GUI.Label(rect, state.name);
			
			var newRect = rect;
			
			if(playing)
			{
				newRect.x += 20;
				newRect.y += 20;
				
				GUI.Label(newRect, "Time: " + state.time.ToString("n4") + " / " + state.length.ToString("n4") + "  (" + (state.time / state.length).ToString("p2") + ")");
				
				newRect.y += 20;
				
				GUI.Label(newRect, "Speed: " + state.speed.ToString("n4"));
				
				newRect.y += 20;
				
				GUI.Label(newRect, "Weight: " + state.weight.ToString("n4"));
			}
			
			// Each playing state takes 80 pixels: its name row, three indented detail rows 20
			// apart, and a 20 pixel gap before the next state.
			rect.y = newRect.y + 20;
		}
	}
}
