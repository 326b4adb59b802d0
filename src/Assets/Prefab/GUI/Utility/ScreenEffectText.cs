/*
 * Drives the text and animation states of an effect prefab. On Start, or on the first text or
 * scale call, it collects every BitmapTextRenderer under this object once, so text and color can
 * then be set by child name. On, off and bling animations are played on the root or on named
 * children, and completion queries report whether they are done. Progress is shown by freezing a
 * "scale" animation and moving its time, either to a fraction of the clip length or to a whole
 * step. The scale and bling arrays are parallel: object i uses animation i, and if the two lengths
 * differ the feature does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("FX/Screen Effect Text")]
public class ScreenEffectText : MonoBehaviour
{
    // Animations played for the on and off states
    public string onAnim;
    public string offBadAnim;
    public string offGoodAnim;

    // Objects and animations used to show progress
    public Transform[] scaleObjects;
    /// <summary>
    /// Must match scaleObjects in length and order; index i of each forms one pair.
    /// </summary>
    public string[] scaleAnims;

    // Objects and animations used do something while this is active
    public Transform[] blingObjects;
    /// <summary>
    /// Paired by index with blingObjects; a length mismatch makes bling lookups find nothing.
    /// </summary>
    public string[] blingAnims;

    // All the BitmapTextRenders that exist in this prefab
    private List<BitmapTextRenderer> textRenderers = new List<BitmapTextRenderer>();

    // Current scale positions.  This is used to help tracking the
    // position the scale object is at and prevents the going backwards
    // if the same position is set before going to the end.
    private Dictionary<string, int> scalePositions = new Dictionary<string, int>();

    /// <summary>
    /// Keeps the renderer list from being filled twice, which would add every renderer again.
    /// </summary>
    private bool isInitialized = false;

    public void Start()
    {
        Initialize();
    }

    // We need to do this because Start is not always called
    // before one of our public entry points.
    private void Initialize()
    {
        if (isInitialized == true)
        {
            return;
        }

        isInitialized = true;

        GetBitmapTextRenderersRecursive(transform);
    }

    /// <summary>
    /// Children are visited before the node itself, so a child's renderer is listed ahead of its
    /// parent's, and the name lookup returns the earlier one when names repeat.
    /// </summary>
    private void  GetBitmapTextRenderersRecursive(Transform p)
	{		
		foreach (Transform child in p)
		{
			GetBitmapTextRenderersRecursive(child);
		}

        BitmapTextRenderer r = p.GetComponent<BitmapTextRenderer>();
        if (r != null)
        {
            textRenderers.Add(r);
        }
    }


    /// <summary>
    /// Also reports true when there is nothing to wait on: no transform, no name, no Animation
    /// component or no such clip. Example: a clip of length 1.0 at time 1.2 that still reports
    /// playing counts as complete.
    /// </summary>
    private bool IsAnimComplete(Transform t, string anim)
    {
        if(t == null ||
            string.IsNullOrEmpty(anim) == true ||
            t.animation == null ||
            t.animation[anim] == null ||
			// An animation that has run past its length counts as finished
			// even while it is still reported as playing.
			(t.animation.IsPlaying(anim) && (t.animation[anim].time > t.animation[anim].length)) ||
            t.animation.IsPlaying(anim) == false)
        {
            return true;
        }
        return false;
    }

    public bool IsOnAnimComplete()
    {
        return IsAnimComplete(transform, onAnim);
    }

    public bool IsOffGoodAnimComplete()
    {
        return IsAnimComplete(transform, offGoodAnim);
    }

    public bool IsOffBadAnimComplete()
    {
        return IsAnimComplete(transform, offBadAnim);
    }

    public bool IsBlingAnimComplete(string objName)
    {
        Transform blingObject = null;
        string blingAnim = string.Empty;

        // An unknown name leaves the object null and the animation empty, so the check below
        // returns true.
        GetBlingInfoByName(objName, out blingObject, out blingAnim);

        return IsAnimComplete(blingObject, blingAnim);
    }

    public void PlayOnAnim()
    {
        if (onAnim == null ||
            base.animation[onAnim] == null)
        {
            //Current prefab does not support this state
            return;
        }

        animation.Play(onAnim);        
    }

    public void PlayOffBadAnim()
    {
        if (offBadAnim == null ||
            base.animation[offBadAnim] == null)
        {
            //Current prefab does not support this state
            return;
        }

        animation.Play(offBadAnim);
    }

    public void PlayOffGoodAnim()
    {
        if (offGoodAnim == null ||
            base.animation[offGoodAnim] == null)
        {
            //Current prefab does not support this state
            return;
        }

        animation.Play(offGoodAnim);
    }

    /// <summary>
    /// Plays the animation paired with the first bling object; does nothing when the array is empty
    /// or that entry is null.
    /// </summary>
    public void PlayBlingAnim()
    {
        if (blingObjects == null ||
            blingObjects.Length <= 0 ||
            blingObjects[0] == null)
        {
            return;
        }

        PlayBlingAnim(blingObjects[0].name);
    }

    public void PlayBlingAnim(string objName)
    {
        Transform blingObject = null;
        string blingAnim = string.Empty;
        
        GetBlingInfoByName(objName, out blingObject, out blingAnim);

        if (blingObject == null ||
			string.IsNullOrEmpty(blingAnim) == true ||
            blingObject.animation == null ||
            blingObject.animation[blingAnim] == null)
        {
			return;
        }

        blingObject.animation.Play(blingAnim);
    }

    private void GetBlingInfoByName(string objName, out Transform blingObject, out string blingAnim)
    {           
        // Cleared first so every early return hands back null and empty.
        blingObject = null;
        blingAnim = string.Empty;

        if (blingObjects == null ||
            blingObjects.Length <= 0)
        {
            return;
        }

        if (blingAnims == null ||
            blingAnims.Length <= 0)
        {
            return;
        }

        if (blingAnims.Length != blingObjects.Length)
        {
            //Prefab Mistake
            return;
        }

        // Null entries are skipped and the first matching name wins.
        for (int i = 0; i < blingObjects.Length; i++)
        {
            if (blingObjects[i] == null)
            {
                continue;
            }

            if (blingObjects[i].name == objName)
            {
                blingObject = blingObjects[i];
                blingAnim = blingAnims[i];
                
                return;
            }
        }
    }

    public void ResetPctScale(string objName)
    {
        PlayPctScaleAnim(objName, 0.0f);
    }

    /// <summary>
    /// Clamps here because PlayPctScaleAnim does not; 1.3 becomes 1.0 and -0.2 becomes 0.
    /// </summary>
    public void SetPctScale(string objName, float pct)
    {
        PlayPctScaleAnim(objName, Mathf.Clamp01(pct));
    }

    public void PlayPctScaleAnim(string objName, float pct)
    {
        Initialize();

        if (scaleObjects == null ||
            scaleObjects.Length <= 0)
        {
            return;
        }

        if (scaleAnims == null ||
            scaleAnims.Length <= 0)
        {
            return;
        }

        if (scaleAnims.Length != scaleObjects.Length)
        {
            //Prefab Mistake
            return;
        }

        // There is no early return, so every entry with this name is updated.
        for (int i = 0; i < scaleObjects.Length; i++)
        {
            if (scaleObjects[i] == null)
            {
                continue;
            }

            if (scaleObjects[i].name == objName &&
                scaleObjects[i].animation != null &&
                scaleObjects[i].animation[scaleAnims[i]] != null)
            {
                scaleObjects[i].animation.Play(scaleAnims[i]);
                // A speed of zero freezes the clip, so the frame chosen by the next line stays on
                // screen.
                scaleObjects[i].animation[scaleAnims[i]].speed = 0.0f;
                // Picks the frame at a fraction of the clip; with a length of 2.0 and pct 0.25 the
                // time becomes 0.5 seconds.
                scaleObjects[i].animation[scaleAnims[i]].time = scaleObjects[i].animation[scaleAnims[i]].length * pct;                
            }
        }
    }

    public void ResetStepScale(string objName)
    {
        PlayStepScaleAnim(objName, 0);
    }

    public void IncreaseStepScale(string objName)
    {
        // The first call for a name shows step 0, and later calls add one, for example 2 becomes
        // 3. The count is only stored once a matching object with the clip is found.
        if (scalePositions.ContainsKey(objName))
        {
            PlayStepScaleAnim(objName, scalePositions[objName] + 1);            
        }
        else
        {
            PlayStepScaleAnim(objName, 0);
        }
    }

    private void PlayStepScaleAnim(string objName, int idx)
    {
        Initialize();

        if (scaleObjects == null ||
            scaleObjects.Length <= 0)
        {
            return;
        }

        if (scaleAnims == null ||
            scaleAnims.Length <= 0)
        {
            return;
        }

        if (scaleAnims.Length != scaleObjects.Length)
        {
            //Prefab Mistake
            return;
        }

        for (int i = 0; i < scaleObjects.Length; i++)
        {
            if (scaleObjects[i] == null)
            {
                continue;
            }

            if (scaleObjects[i].name == objName &&
                scaleObjects[i].animation != null &&
                scaleObjects[i].animation[scaleAnims[i]] != null)
            {
                // After the first call for a name, only the stored index and the time change. The
                // clip is not replayed, and the speed is not set to zero again.
                if (scalePositions.ContainsKey(objName))
                {
                    scalePositions[objName] = idx;
                }
                else
                {
                    scalePositions.Add(objName, idx);
                    
                    scaleObjects[i].animation.Play(scaleAnims[i]);
                    scaleObjects[i].animation[scaleAnims[i]].speed = 0.0f;
                }
                
                // The step index is used directly as seconds, so step 3 shows the frame at 3.0
                // seconds of the clip.
                scaleObjects[i].animation[scaleAnims[i]].time = (float)idx;
            }
        }
    }

    public void SetText(string text)
    {
        // Targets the renderer on a child named "Text".
        SetText("Text", text);
    }

    public void SetText(string name, string text)
    {
        Initialize();

        BitmapTextRenderer renderer = GetBitmapTextRenderer(name);
        if (renderer == null)
        {
            return;
        }

        // Setting text also switches the renderer on, so text that starts hidden in the prefab
        // appears on its first SetText; SetColor does not do this.
        if (renderer.renderer != null)
        {
            renderer.renderer.enabled = true;
        }

        renderer.text = text;
    }

    public void SetColor(Color color)
    {
        SetColor("Text", color);
    }

    public void SetColor(string name, Color color)
    {
        Initialize();

        BitmapTextRenderer renderer = GetBitmapTextRenderer(name);
        if (renderer == null)
        {
            return;
        }

        renderer.color = color;
    }

    /// <summary>
    /// Compares GameObject names in list order and returns the first match, or null if no renderer
    /// has that name.
    /// </summary>
    private BitmapTextRenderer GetBitmapTextRenderer(string name)
    {
        if (textRenderers == null)
        {
            return null;
        }

        for (int i = 0; i < textRenderers.Count; i++)
        {
            if (textRenderers[i].transform.name == name)
            {
                return textRenderers[i];
            }
        }

        return null;
    }
}
