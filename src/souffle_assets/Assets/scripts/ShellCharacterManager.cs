/*
 * Spawns and poses the character figure shown in the shell screens. Initialize runs once, loading
 * the prefab if none is set. CreateBoarder then instantiates the figure at the first spawn point,
 * disables its gameplay scripts, adds a ShellCharacterAnimManager and applies the inventory.
 * SetSpawnPosition starts a half-second move that Update blends toward the chosen spawn Transform.
 * Once there, Update snaps the player's position, rotation and scale to that Transform each frame,
 * or spins the figure while RotateCharacter is on.
 */
using UnityEngine;
using System.Collections.Generic;
  
public class ShellCharacterManager : MonoBehaviour
{
    internal static ShellCharacterManager instance { get { return Singleton<ShellCharacterManager>.instance; } }

    public Transform[] spawnPositions;
    private Transform playerPrefab;

    private bool isInitialized = false;
    internal Transform player;
    internal Skater skater;
    internal ActorStats actorStats;
    internal ShellCharacterAnimManager animManager;

    public void Initialize()
    {
        if (isInitialized)
            return;
        isInitialized = true;

        // spawnPositions must hold at least one Transform; index 0 is the starting pose.
        curSpawnPosition = spawnPositions[0];
        nextSpawnPosition = curSpawnPosition;

        if (playerPrefab == null)
		{
            AssetManager.instance.Initialize();
            playerPrefab = AssetManager.instance.GetPrefab("skatermanshell");
        }
        
        Util.DebugLog("selected build: " + SaveDataInterface.curSaveData.selectedCharacter);
        Util.DebugLog("selected board: " + SaveDataInterface.curSaveData.selectedBoard);
        
        CreateBoarder();
    }

    private Transform curSpawnPosition;
    private Transform nextSpawnPosition;
    /// <summary>
    /// Counts down from transitionTime during a move and is only read while curSpawnPosition and
    /// nextSpawnPosition differ.
    /// </summary>
    private float transitionTimer = -1;
    const float transitionTime = 0.5f;
    private bool rotateCharacter = false;
    /// <summary>
    /// Degrees per second, applied as -40 per second about world up while rotateCharacter is set.
    /// </summary>
    private float rotationSpeed = 40f;

    public void SetSpawnPosition( ShellSpawnPosition pos ) {
        // The enum's integer value indexes spawnPositions, so the array needs an entry for every
        // ShellSpawnPosition used.
        nextSpawnPosition = spawnPositions[(int) pos];
        transitionTimer = transitionTime;

        // Writes the current spawn's rotation into the target Transform, so the move has no
        // rotation change, and that scene Transform keeps the new rotation afterwards.
        if ( pos == ShellSpawnPosition.TrickSelect )
            nextSpawnPosition.rotation = curSpawnPosition.rotation;
    }

    public void RotateCharacter( bool on ) {
        rotateCharacter = on;
    }

    public void Update() {
        if ( player == null )
            return;

        // Choosing the spawn that is already current lands here, so the timer set by
        // SetSpawnPosition goes unused.
        if ( curSpawnPosition == nextSpawnPosition ) {
            if ( player.position != curSpawnPosition.position )
                player.position = curSpawnPosition.position;
            
            // Spinning overrides the rotation snap; once it is turned off, the next frame snaps
            // back to the spawn rotation.
            if ( rotateCharacter )
                player.Rotate( Vector3.up, -rotationSpeed * Time.deltaTime );
            else if ( player.rotation != curSpawnPosition.rotation )
                player.rotation = curSpawnPosition.rotation;

			if ( player.localScale != curSpawnPosition.localScale )
				player.localScale = curSpawnPosition.localScale;

		} else {
            transitionTimer -= Time.deltaTime;
            if ( transitionTimer <= 0 ) {
                // The arrival frame leaves the pose as it is, and the next frame snaps it into
                // place.
                curSpawnPosition = nextSpawnPosition;
            } else {
                // Runs from 0 at the start to 1 at the end: with transitionTimer at 0.3 the blend
                // is 1 - 0.3/0.5 = 0.4. The blend always starts from curSpawnPosition, not from
                // the figure's current pose.
                float transitionPos = 1f - (transitionTimer / transitionTime);
                player.position = Vector3.Lerp( curSpawnPosition.position, nextSpawnPosition.position, transitionPos );
                player.rotation = Quaternion.Lerp( curSpawnPosition.rotation, nextSpawnPosition.rotation, transitionPos );
				player.localScale = Vector3.Lerp( curSpawnPosition.localScale, nextSpawnPosition.localScale, transitionPos );
			}

        }
    }

    public void RefreshInventory() {
        if ( player == null || actorStats == null )
            return;

        // Works on a new list and drops the Body-slot entries; the i-- re-checks the index that
        // each removal shifted down.
        List<Inventory> tempList = new List<Inventory>();
        tempList.AddRange( PersistentData.instance.GetInventory() );
        for ( int i = 0; i < tempList.Count; i++ ) {
            if ( tempList[i].slot == (int) CharacterSlot.Body ) {
                tempList.RemoveAt( i );
                i--;
            }
        }

        if ( actorStats != null ) {
            actorStats.SetupFromInventory( 0, tempList.ToArray(), true );
        }
    }

    //hack character skater prefab is crap
    private void CreateBoarder() {
        // Placed at the current spawn point, which Initialize set to spawnPositions[0].
        var go = Instantiate(playerPrefab, curSpawnPosition.position, curSpawnPosition.rotation) as Transform;
        
        if (go != null)
        {
            go.transform.localScale = curSpawnPosition.localScale;
        
            //OPTIMIZATION
            skater = go.GetComponent<Skater>();
            if (skater != null)
            {
                skater.enabled = false;
            }

            PlayerInput input = go.GetComponent<PlayerInput>();
            if (input != null)
            {
                input.enabled = false;
            }

            SkaterAnim skatheranim = go.GetComponent<SkaterAnim>();
            if (skatheranim != null)
            {
                skatheranim.enabled = false;
            }

            BoardSoundMachine boardsoundmachine = go.GetComponent<BoardSoundMachine>();
            if (boardsoundmachine != null)
            {
                boardsoundmachine.enabled = false;
            }

            Bailing bailscript = go.GetComponent<Bailing>();
            if(bailscript != null)
            {
                bailscript.enabled = false;
            }

            Grinding grindscript = go.GetComponent<Grinding>();
            if (grindscript != null)
            {
                grindscript.enabled = false;
            }

            Jumping jumpscript = go.GetComponent<Jumping>();
            if (jumpscript != null)
            {
                jumpscript.enabled = false;
            }

            Riding ridingscript = go.GetComponent<Riding>();
            if (ridingscript != null)
            {
                ridingscript.enabled = false;
            }
            
            SnowTrailRenderer trailrenderer = go.GetComponent<SnowTrailRenderer>();
            if(trailrenderer != null)
            {
                trailrenderer.enabled = false;
            }
            
            SnowboardEffects snowboardeffects = go.GetComponent<SnowboardEffects>();
            if(snowboardeffects != null)
            {
                snowboardeffects.enabled = false;
            }
            
            SimpleCharacterShadow shadowScript = go.GetComponent<SimpleCharacterShadow>();
            if(shadowScript != null)
            {
                shadowScript.enabled = false;
            }
            
            actorStats = go.GetComponent<ActorStats>();
            
            // There is no null check here, so the prefab must have an Animation component in its
            // hierarchy.
            Animation shellAnim = go.GetComponentInChildren<Animation>();
            animManager = shellAnim.gameObject.AddComponent<ShellCharacterAnimManager>();
        } // if (go != null)

        // Set even when instantiation returned null; Update and RefreshInventory then return
        // early.
        player = go;
        // Runs after actorStats is fetched, because RefreshInventory returns early without it.
        RefreshInventory();
    }
}
