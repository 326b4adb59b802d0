using UnityEngine;

/// <summary>
/// Per-category playback limits. curSounds starts at zero and the constructor leaves it alone, so a
/// new instance counts no sounds playing.
/// </summary>
public class SoundDetails
{
    // keep track of our number of sounds that are currently being played
    public int curSounds = 0;

    // priority
    public int priority = 80; /// 0 is highest priority, 128 is lowest
    public SoundCategories category = SoundCategories.Default;

    public int maxSounds = 4; /// the maximum number of sounds allowed to be played

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name='cat'>
    /// The category.
    /// </param>
    /// <param name='p'>
    /// the priority.
    /// </param>
    /// <param name='max'>
    /// the maximum number of sounds allowed to play.
    /// </param>
    public SoundDetails(SoundCategories cat, int p, int max)
    {
        this.category = cat;
        this.priority = p;
        this.maxSounds = max;
    }
}
