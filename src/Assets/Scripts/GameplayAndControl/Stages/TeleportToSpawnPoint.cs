/*
 * When the local player's skater enters this trigger, it starts an out-of-bounds effect and a
 * timer. If the skater is still inside after two seconds of visual time, it moves the skater to
 * the restart point nearest its position. Leaving the trigger first cancels the effect and the
 * teleport.
 */
using UnityEngine;

public class TeleportToSpawnPoint : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance. While one volume is handling the skater, the
    /// others ignore entries.
    /// </summary>
    static bool isOutOfBounds = false;
    bool hasEntered = false;
    Skater skater;
    float timer = 0f;
    const float TELEPORT_DELAY = 2f;

	void OnTriggerEnter(Collider other) {
        if (isOutOfBounds)
            return;

        if (hasEntered)
            return;
        
        GameObject root = other.transform.root.gameObject;
        skater = (Skater)MainStage.instance.myPlayerActor;

        if(skater!=null && root==skater.gameObject && skater.resetFX!=null)
        {
            isOutOfBounds = true;
            hasEntered = true;
            skater.resetFX.Activate(ResetFXTypes.OutOfBounds);
            timer = 0f;
        }
	}

	/// <summary>
	/// Runs for any collider that leaves, and it clears the shared flag only if this instance had
	/// claimed the skater.
	/// </summary>
	void OnTriggerExit()
	{
        if (hasEntered)
        {
            isOutOfBounds = false;
            if (skater != null && skater.resetFX != null)
                skater.resetFX.Deactivate(ResetFXTypes.OutOfBounds);
        }
        hasEntered = false;
        skater = null;
	}
	
	public void Update()
	{
        if(hasEntered)
        {
            timer += PersistentData.instance.GetDeltaVisualTime();
            if (timer > TELEPORT_DELAY)
            {
                if (skater != null)
                {
                    Transform t = MainStage.instance.GetBestRestartPoint(skater.transform.position);
                    skater.Teleport(t);

                    // The respawn sound is skipped while the skater is in StartRun.
                    if (skater.lState != Skater.Loco.StartRun && SoundManager.instance != null && UISounds.instance != null)
                    {
                        UISounds.instance.PlayUISound(UISounds.instance.teleportRespawn);
                    }
                    if (skater.resetFX != null)
                    {
                        skater.resetFX.Deactivate(ResetFXTypes.OutOfBounds);
                    }
                }
                hasEntered = false;
                timer = 0;
                isOutOfBounds = false;
            }
        }		
	}
}
