/*
 * Adds flick momentum to a UI list scrollbar. Each frame, Update looks for the element pressed
 * under any of five pointer slots whose name matches elementToWatch and follows its scroll
 * percentage while it is held. On release it turns the last movement into a velocity and keeps
 * moving the list, damping the speed and snapping to whole list positions. Along the way it raises
 * MomentumScrollStarted, Drag, MomentumScrollSettled and ListScrollIndexChanged events on that
 * element.
 */
using UnityEngine;

///<summary>
///Add UIMomentumScroller to an scroll-list to be able to flick it.
/// This is different from Dragging the bar using a mouse or other pointer.
///</summary>
[AddComponentMenu("Frontend/UI Momentum Scroller")]
public class UIMomentumScroller : MonoBehaviour
{
    public string elementToWatch;
	public float minimumStartMovingSpeed = 0f;
	public bool usePageScrollMode = false;
	
	/// <summary>
	/// Kept across frames, so the list keeps coasting after the pointer lets go.
	/// </summary>
	UIElement watchedElement;
	float scrollPos;
	float scrollVel;
	bool listMoving;
	bool restoring;
    public float damping = 0.5f;
    public float minimumBumpSpeed = 0.5f;
	public float restoreSpeedFactor = 2f;
	/// <summary>
	/// True while the list was under a pointer last frame; the first frame without one turns the
	/// last movement into a release velocity.
	/// </summary>
	bool held = true;
	
	public void Update()
	{
        for (int i = 0;i<5;++i)
            if (UISystem.instance.mouseInfo[i].mouseDownElem != null && UISystem.instance.mouseInfo[i].mouseDownElem.name == this.elementToWatch)
            {
                if (watchedElement != UISystem.instance.mouseInfo[i].mouseDownElem)
                {
                    watchedElement = UISystem.instance.mouseInfo[i].mouseDownElem;
                    // Only a list with at least one entry can be scrolled; anything else is
                    // dropped and this frame's update stops.
                    if ((watchedElement.listInfo == null) || (watchedElement.listInfo.elemcount == 0))
                    {
                        watchedElement = null;
                        Util.DebugLogError("momentum scroll only works on list-scrollbars");
                        return;
                    }
                    scrollPos = watchedElement.listInfo.ScrollAsPercent();
                }
                break;
            }

        if ((watchedElement == null) || (watchedElement.isDummy) || (watchedElement.listInfo == null) || (watchedElement.listInfo.elemcount == 0))
            return;
		
		bool sendScrollIndexChangedEvent = false;
		int prevScrollIndex = watchedElement.listInfo.listscrollindex;
		
		var list = watchedElement.listInfo;
		var input = list.ScrollAsPercent();
		
		bool mouseDown = false;
		for (int i = 0;i<5;++i)
			if (UISystem.instance.mouseInfo[i].mouseDownElem == watchedElement)
				mouseDown = true;
		
		if (mouseDown)
        {
			scrollPos = input;
			held = true;
            restoring = false;
			if (!listMoving)
			{
				listMoving = true;
                watchedElement.DoEvent(UIEvent.MomentumScrollStarted);
            }
        }
		else
		{
			// While coasting, scrollPos holds the percentage this script last set. A mismatch
			// means something else moved the list, so the momentum is discarded and tracking
			// restarts from the new position.
			if ((scrollPos != input) && (!held)) // external change in scroll-position is reset.
			{
				scrollVel = 0.0f;
				scrollPos = input;
			}
			else
			{
				if (held)
				{
					// Release velocity in percent per second, taken from the movement since the
					// last held frame.
					scrollVel = (input - scrollPos)/Time.deltaTime;
					if (Mathf.Abs(scrollVel) < minimumStartMovingSpeed)
						scrollVel = 0.0f;
				}
				else
				{
					float fwLen = damping;
					
					// Each frame removes damping × deltaTime of the current speed; damping 0.5 at
					// 60 fps removes about 0.83% per frame. If that step would overshoot zero the
					// list stops instead.
					float velDec = scrollVel * fwLen * Time.deltaTime;
					if (Mathf.Abs(velDec) > Mathf.Abs(scrollVel))
						scrollVel = 0.0f;
					else
						scrollVel = scrollVel - velDec;

					if (Mathf.Abs(scrollVel) < 0.000005f)
						scrollVel = 0.0f;

				}

				held = false;
				
				input = scrollPos + scrollVel * Time.deltaTime;
				
				// Number of scroll positions, used to turn the 0–1 percentage into a row index.
				// Subtracting 0.01 makes a percentage of 1.0 floor to one less than maxscroll +
				// scrollstep.
				float distBetweenPos = list.maxscroll + list.scrollstep - 0.01f;
				
				// The step crossed a row boundary. Slow movement, an ongoing snap-back or page
				// mode stop here and round to the nearest row: with 10 positions an input of 0.37
				// becomes 0.4.
				if (Mathf.FloorToInt(scrollPos * distBetweenPos) != Mathf.FloorToInt(input * distBetweenPos))
				{
					if ((Mathf.Abs(scrollVel) * distBetweenPos < minimumBumpSpeed) || (restoring) || (this.usePageScrollMode))
					{
        				scrollVel = 0.0f;
						input = Mathf.RoundToInt(input * distBetweenPos) / distBetweenPos;
						restoring = false;
					}
					
					sendScrollIndexChangedEvent = true;
					prevScrollIndex = Mathf.RoundToInt(input * distBetweenPos);
				}

				// The list is at rest. If it is more than 0.01 row from a whole row, a velocity
				// toward that row is set: scrollPos 0.34 with 10 positions is 3.4 rows, giving (3
				// − 3.4) / 10 × restoreSpeedFactor 2 = −0.08. Setting restoring makes the next
				// boundary crossing stop exactly on the row.
				if ((scrollPos == input) && (scrollVel == 0.0f))
				{
					var locNewScrollIndex = scrollPos*distBetweenPos;
					var locFinalScrollIndex = Mathf.RoundToInt(locNewScrollIndex);
					
					if (Mathf.Abs(locNewScrollIndex - locFinalScrollIndex) > 0.01f)
					{
						scrollVel = (locFinalScrollIndex - locNewScrollIndex)/distBetweenPos * restoreSpeedFactor;
					}
					
					restoring = true;
				}
				
				// Any non-zero speed is raised to at least minimumBumpSpeed rows per second. With
				// 10 positions, a speed of 0.05 is 0.5 rows/s; with minimumBumpSpeed 1.5 it is
				// multiplied by 3, giving 0.15.
				if (scrollVel != 0.0f)
				if (Mathf.Abs(scrollVel) * distBetweenPos < minimumBumpSpeed)
				{
					scrollVel *= minimumBumpSpeed/(distBetweenPos*Mathf.Abs(scrollVel));
				}
				
				watchedElement.SetScrollValue(input, true);

				watchedElement.DoEvent(UIEvent.Drag);

				// Reads back the list's own percentage, so next frame's external-change check
				// compares against the value the list actually holds.
				scrollPos = list.ScrollAsPercent();
			}
		}
		
		if (listMoving)
		{
			// Motion toward an end the list already sits at is stopped.
			if ((scrollVel > 0.0f) && (scrollPos >= 1.0f-0.000001f))
				scrollVel = 0.0f;
			else if ((scrollVel < 0.0f) && (scrollPos <= 0.000001f))
				scrollVel = 0.0f;

			// Settling is reported once, when movement has stopped after release, and it also
			// forces a ListScrollIndexChanged event.
			if ((listMoving) && (scrollVel == 0.0f) && (!held))
			{
                watchedElement.DoEvent(UIEvent.MomentumScrollSettled);
				listMoving = false;
				sendScrollIndexChangedEvent = true;
			}
		}

		if (sendScrollIndexChangedEvent)
		{
			// prevScrollIndex is either the index read at the start of the frame or the rounded
			// row reached by this frame's step.
			watchedElement.listInfo.listscrollindex = prevScrollIndex;
			watchedElement.DoEvent(UIEvent.ListScrollIndexChanged);
		}
	}
}
