/// <summary>
/// Rolloff choices for sound info: linear, logarithmic or custom.
/// </summary>
public enum SoundInfoRolloffMode
{
    Linear = 0,
    Logarithmic = 1,
    Custom = 2,
}
