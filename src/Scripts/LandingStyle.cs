/// <summary>
/// Four landing grades valued 0 to 3, with None last, not first.
/// </summary>
public enum LandingStyle
{
	Perfect,
	Sloppy,
	Danger,
	None,
}
