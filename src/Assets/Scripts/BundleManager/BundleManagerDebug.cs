/*
 * Draws a draggable debug window that lists the level and asset bundles in the BundleManager's
 * directory, each with its load state, version and unload buttons, plus total progress and cache
 * status. Start looks up the manager once, OnGUI draws nothing until it is found, and WindowFunc
 * builds each row through DoBundleLine.
 */
using System;
using UnityEngine;

public class BundleManagerDebug : MonoBehaviour
{
	public BundleManager bm;
	public Rect windowRect = new Rect(20,20, 200,400);

	public Vector2 scrollPos = new Vector2(0, 0);

	public void DoBundleLine(BundleDescription bd)
	{
		GUILayout.BeginHorizontal();
		// A bundle that isn't loading shows "done" only when it holds a loaded bundle, so both
		// never-requested and failed loads show "---".
		if (!bd.loading)
		{
			if (bd.loadedBundle != null)
			{
				GUILayout.Label(
					"done"
				);
			}
			else
			{
				GUILayout.Label(
					"---"
				);
			}
		}
		else
		{
			GUILayout.Label(
				bd.LoadProgress.ToString("0.0%")
			);
		}
		GUILayout.FlexibleSpace();
		GUILayout.Label(
			bd.name + " (" + bd.version + ")" + (bd.levelFromPlayer ? "l" : "")
		);
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (bd.loadedBundle != null)
		{
			// Unlike BundleManager.UnloadBundle, these buttons skip the Music exemption and leave
			// required set; false keeps objects already taken from the bundle, true destroys them
			// as well.
			if (GUILayout.Button("Unload: false"))
			{
				bd.loadedBundle.Unload(false);
				bd.loadedBundle = null;
			}
			GUILayout.FlexibleSpace();
			if (GUILayout.Button("Unload: true"))
			{
				bd.loadedBundle.Unload(true);
				bd.loadedBundle = null;
			}
		}
		GUILayout.EndHorizontal();
	}

	public void WindowFunc(int id)
	{
		scrollPos = GUILayout.BeginScrollView(scrollPos);

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("GC"))
		{
			GC.Collect();
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label(bm.GetLoadProgress().ToString("0.0%"));
		GUILayout.FlexibleSpace();
		GUILayout.Label("Total Load Progress");
		GUILayout.EndHorizontal();

		GUILayout.Label("LEVELS");
		foreach (var b in bm.dir.LevelBundles())
		{
			DoBundleLine(b);
		}

		GUILayout.Label("ASSETS");
		foreach (var b in bm.dir.AllBundles())
		{
			DoBundleLine(b);
		}

		GUILayout.EndScrollView();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Caching is " + (Caching.enabled ? "enabled" : "disabled"));
		GUILayout.FlexibleSpace();
		GUILayout.Label("Authorization " + (bm.authorizationFailed ? "failed" : "succeeded"));
		GUILayout.EndHorizontal();

		GUILayout.Label("Cache used: " + Caching.spaceOccupied + " / " + Caching.spaceFree + " available");

		GUI.DragWindow();
	}

	// Use this for initialization
	public void Start()
	{
		// The lookup happens only once, so if no BundleManager exists at Start the window never
		// appears.
		bm = (BundleManager)FindObjectOfType(typeof(BundleManager));
	}

	public void OnGUI() 
	{
		if (bm == null)
		{
			return;
		}
		
		// Register the window. Notice the 3rd parameter
		windowRect = GUI.Window(1, windowRect, WindowFunc, "Bundle Manager");
	}
}
