using UnityEngine;

/// <summary>
/// Static access to the one object of type T in the loaded scene.
/// The instance is looked up with FindObjectOfType whenever the cached one is missing or destroyed,
/// so objects spawned later (or kept across levels) are found, and the first one found stays the instance.
/// </summary>
public static class Singleton<T> where T : Object
{
	private static T sInstance;

	public static T instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = Object.FindObjectOfType(typeof(T)) as T;
			}
			return sInstance;
		}
	}

	/// <summary>
	/// The cached instance only; never searches the scene. Owners may set it themselves.
	/// </summary>
	public static T instanceNoFind
	{
		get { return sInstance; }
		set { sInstance = value; }
	}

	/// <summary>
	/// Like instance, but a dedicated server has no such (client side) object.
	/// </summary>
	public static T instanceNoServer
	{
		get
		{
			if (FREEFALL.IsServerHost)
			{
				return null;
			}
			return instance;
		}
	}

	public static void ClearInstance()
	{
		sInstance = null;
	}
}
