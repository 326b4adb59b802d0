/*
 * Measures frames per second on real time, which time scale does not affect. Frames are counted,
 * and about every half second fps is set to frames divided by the elapsed seconds.
 */
using UnityEngine;

public class QualityMonitor:MonoBehaviour
{
	public static QualityMonitor instance { get { return Singleton<QualityMonitor>.instance; } }

	// debug stuff
	float updateInterval = 0.5f;
	double lastInterval;
	int frames = 0;
    internal float fps;
	
	void Start()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}

	void Update()
	{
		// Only the registered singleton counts frames, so a duplicate component does not alter
		// fps.
		if (instance != this)
			return;
		
		++frames;
		
		double timeNow = Time.realtimeSinceStartup;
		// For example, 30 frames over 0.52 s gives an fps of about 57.7; then the count and the
		// interval start are reset.
		if (timeNow > lastInterval + updateInterval)
		{
			fps = (float)(frames / (timeNow - lastInterval));
			frames = 0;
			lastInterval = timeNow;
		}
	}
}
