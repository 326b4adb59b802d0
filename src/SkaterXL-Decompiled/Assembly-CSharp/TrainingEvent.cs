/// <summary>
/// Training event groups, with None at 0 as the default value.
/// </summary>
public enum TrainingEvent
{
    None = 0,
    Carving = 1,
    Spins = 2,
    FlipsOrRolls = 3,
    Grabs = 4,
}
