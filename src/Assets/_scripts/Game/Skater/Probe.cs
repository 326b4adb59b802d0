// A wheel's ground probe: the layers it collides with (Wheel.Awake).
public class Probe
{
	internal int layerMask;

	public Probe(int layerMask)
	{
		this.layerMask = layerMask;
	}
}
