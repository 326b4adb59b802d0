/*
 * Moves the main camera between fixed anchor cameras, chosen by casting a ShellCameraPosition to
 * an index into cameras. Update snaps the main camera to the current anchor each frame. When a new
 * index is requested, it eases to that anchor over transitionTime seconds and then makes it
 * current.
 */
using UnityEngine;

public class ShellCameraManager : MonoBehaviour {
	public Camera[] cameras;
	public ShellCameraPosition cameraStartPosition = ShellCameraPosition.MainMenu;
	public const float transitionTime = 0.5f;
	
	private bool isAnimating;
	private float timer;
	
	private int cameraIndex = 1;
	public int nextCameraIndex = 1;

	
	public static ShellCameraManager instance
	{
		get
		{
		    return Singleton<ShellCameraManager>.instance;
		}
	}

	public static void SetCameraPosition(ShellCameraPosition camPos)
	{
		if(instance == null)
		{
			return;
		}

		instance.SetCameraIndex((int)camPos);
	}
	
	public void SetCameraIndex(int idx)
	{
		nextCameraIndex = idx;
	}

	public void Start()
	{
		int idx = (int)cameraStartPosition;
		nextCameraIndex = idx;
		cameraIndex = idx;
		isAnimating = false;
		timer = 0;
		
		Camera.main.transform.position = cameras[idx].transform.position;
		Camera.main.transform.rotation = cameras[idx].transform.rotation;
	}
	
	public void Update()
	{
		Camera.main.transform.position = this.cameras[this.cameraIndex].transform.position;
		Camera.main.transform.rotation = this.cameras[this.cameraIndex].transform.rotation;

		// A new target only arms the animation; blending starts on the next frame.
		if(!isAnimating && nextCameraIndex != cameraIndex)
		{
			isAnimating = true;
			timer = 0;
		}
		else if(isAnimating)
		{
			timer += Time.deltaTime;
			float t = Mathf.Clamp01(timer/transitionTime);
			// Cosine ease-in-out: a t of 0.25 becomes about 0.146, and 0.5 stays 0.5.
			t = (1 - Mathf.Cos(t*Mathf.PI))/2;
			Camera.main.transform.position = Vector3.Lerp(this.cameras[this.cameraIndex].transform.position, this.cameras[this.nextCameraIndex].transform.position, t);
			Camera.main.transform.rotation = Quaternion.Lerp(this.cameras[this.cameraIndex].transform.rotation, this.cameras[this.nextCameraIndex].transform.rotation, t);
			if(timer >= transitionTime)
			{
				cameraIndex = nextCameraIndex;
				isAnimating = false;
			}
		}
	}
}
