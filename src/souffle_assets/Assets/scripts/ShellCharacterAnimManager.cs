/*
 * Plays the shell character's legacy Animation clips through a small state machine driven by
 * Update. SetIdleAnim, SetAnim and SetAnims choose what to play, and TrainsitionToNewIdle plays
 * one clip to its end before switching to a new idle. In a SetAnims sequence, index 0 plays to its
 * end and index 1 is held for loopTime seconds. Later entries each play to their end before the
 * sequence wraps back to index 0. Clip names get a "Female" suffix when the selected build is not
 * male.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShellCharacterAnimManager : MonoBehaviour
{
    private string idleAnim = "CharacterSelect";
    /// <summary>
    /// True while the idle clip is the one meant to play; Update leaves the animation alone in that
    /// state.
    /// </summary>
    private bool isIdling = true;
    private bool isTransitioningToNewIdle = false;

    private List<string> anims = new List<string>();
    /// <summary>
    /// -1 means no queued sequence, and Update then falls back to the idle clip.
    /// </summary>
    private int animIndex = -1;

    private string curAnim = string.Empty;
    private float loopTimer = 0;
    /// <summary>
    /// Hold time for index 1 of a sequence; 999999 seconds keeps that clip in place for practical
    /// purposes.
    /// </summary>
    private float loopTime = 999999;

    // Use this for initialization
    void Start()
    {
        SetIdleAnim(idleAnim);
        isIdling = true;
    }

    public void ClearAnims()
    {
        SetAnims(null);
    }

    public void TrainsitionToNewIdle(string transitionAnim, string newIdleAnim)
    {
        //male / female anim support
        if (!IsMale())
        {
            transitionAnim += "Female";
            newIdleAnim += "Female";
        }

        // The comparison runs after the suffix is added, so asking for the current idle again
        // neither plays the transition nor clears the queue.
        if (newIdleAnim == idleAnim)
            return;

        // Play, not CrossFade, starts the transition at once. Update waits for the clip to reach
        // its length, then crossfades into the new idle, because animIndex is reset to -1 here.
        isTransitioningToNewIdle = true;
        curAnim = transitionAnim;
        animation.Play(curAnim);
        idleAnim = newIdleAnim;
        isIdling = false;
        anims.Clear();
        animIndex = -1;
    }

    private bool IsMale()
    {
        // Defaults to male when no build is selected.
        if (PersistentData.instance.selectedBuild != null)
            return PersistentData.instance.selectedBuild.isMale;
        
        return true;
    }

    public void SetIdleAnim(string anim)
    {
        //male / female anim support
        if (!IsMale() && animation[anim + "Female"] != null)
        {
            anim += "Female";
        }

        idleAnim = anim;
        curAnim = anim;
        // While a sequence or transition is running, the new idle is only stored; it plays once
        // Update returns to idle.
        if (isIdling)
            animation.CrossFade(idleAnim);
    }

    public void SetAnim(string animName)
    {
        // A single-clip sequence: when the clip ends, Update wraps animIndex back to 0 and
        // crossfades the same clip again.
        anims.Clear();
        anims.Add(animName);
        animIndex = 0;
        curAnim = anims[0];
        animation.CrossFade(curAnim);
        isIdling = false;
    }

    public void SetAnims(string[] animNames)
    {
        anims.Clear();
        // A null or empty list stops the sequence; curAnim is emptied and no crossfade is issued
        // here.
        if (animNames == null || animNames.Length == 0)
        {
            animIndex = -1;
            curAnim = string.Empty;
            isIdling = true;
        }
        else
        {
            anims.AddRange(animNames);

            //male / female anim support
            if (!IsMale())
            {
                // Each clip keeps its plain name when no female variant exists.
                for (int i = 0; i < anims.Count; i++)
                {
                    if (animation[anims[i] + "Female"] != null)
                    {
                        anims[i] += "Female";
                    }
                }
            }

            animIndex = 0;
            curAnim = anims[0];
            animation.CrossFade(curAnim);
            isIdling = false;
        }
    }

    void Update()
    {
        //super hack to ensure full queued anim transitions to new idle
        if (isTransitioningToNewIdle)
        {
            if (animation == null || animation[curAnim] == null)
            {
                Util.DebugLogWarning("ShellCharacterAnimManager: attempting to transition to new idle but anim \"" + curAnim + "\" is null!");
            }
            else if (animation[curAnim].time >= animation[curAnim].length)
            {
                isTransitioningToNewIdle = false;
            }
        }
        else if (!isIdling)
        {
            if (animIndex == -1)
            {
                // Crossfades to idleAnim once and marks idling, which also ends a finished
                // transition.
                animation.CrossFade(idleAnim);
                isIdling = true;
            }
            else
            {
                if (animIndex == 1)
                    loopTimer -= Time.deltaTime;

                // Index 1 advances on the timer, and every other index advances when its clip time
                // reaches its length. With three clips, clip 0 ends, clip 1 is held for loopTime,
                // clip 2 ends, and then the sequence returns to 0.
                if ((animIndex == 1 && loopTimer <= 0) || (animIndex != 1 && animation[curAnim].time >= animation[curAnim].length))
                {
                    animIndex++;
                    if (animIndex >= anims.Count)
                        animIndex = 0;
                    // The timer is reset only on entering index 1.
                    if (animIndex == 1)
                        loopTimer = loopTime;

                    curAnim = anims[animIndex];
                    animation.CrossFade(curAnim);
                }
            }
        }
    }
}
