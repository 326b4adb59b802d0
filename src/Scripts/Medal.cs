/// <summary>
/// None is -1, so NumMedals equals 3, the count of real medals.
/// </summary>
public enum Medal
{
	None = -1,
	Bronze,
	Silver,
	Gold,

	NumMedals
}
