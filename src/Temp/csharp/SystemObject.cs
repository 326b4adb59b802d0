/*
 * Reacts to a memory warning by forcing a garbage collection at once and queuing another one for
 * the next Update.
 */
using UnityEngine;
using System;



public class SystemObject : MonoBehaviour {
    bool doGC;
    
    public void MemoryWarning(string message)
    {
        Util.DebugLog("SystemObject.MemoryWarning " + message);

        GC.Collect();
        doGC = true;
    }


    void Update()
    {
        if (doGC)
        {
            Util.DebugLog("Doing GC on update");
            doGC = false;
            System.GC.Collect();
        }
    }

    public static void RefreshAssets() {
	}

	public static void SwitchToIphone()
	{
	}
}
