/*
 * Keeps this object alive across scene loads; Update is empty.
 */
using UnityEngine;

public class GameCenterParent : MonoBehaviour
{
	void Start()
	{
		DontDestroyOnLoad( this );
	}

	void Update()
	{
	}

}
