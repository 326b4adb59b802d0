/// <summary>
/// Training actions: carving either way, crouch jumps, grabs, spins and finishing a run.
/// </summary>
public enum TrainingAction
{
    CarveRight = 0,
    CarveLeft = 1,
    CrouchJump = 2,
    GrabTrick = 3,
    SpinTrick = 4,
    CompleteARun = 5,
}
