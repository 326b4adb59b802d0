/*
 * Picks and plays background music on the shared SoundManager audio source, together with the
 * iOSMusicManager component found on that same object. Awake chooses which playlist prefab's
 * AudioClipArray to use (menu, demo or full set), Start sets volume and looping, and Init fills
 * the manager's playedTracks list with cue names. Update waits out a start delay and then, on the
 * local mp3 path, refills the list when it is empty and asks for a new cue once the current one
 * has finished. PlayNewCue guards a coroutine that draws a random cue from the list, removes it,
 * streams its mp3 and hands the clip to the manager, so no cue repeats until the list is refilled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Audio/Music Playlist")]
public class MusicPlaylist : MonoBehaviour {

    #region Script Variables
    public bool isMenu;
    /// <summary>
    /// Set by the coroutine after a cue is handled; Update clears it only after the source has been
    /// silent for 0.5 seconds of unpaused time, and only then may the next cue be picked.
    /// </summary>
    internal bool cuePlaying;

    /// <summary>
    /// Marks that Init has run so AttemptMusicManagerLoad does not run it again; Update clears it
    /// to force a refill when playedTracks is empty.
    /// </summary>
    private bool init;

    public float volume = 0.75f;
    public float waitTime = 2f;
    private iOSMusicManager musicManager;
    internal bool canStart;
    /// <summary>
    /// Counts up to waitTime for the start delay, then is reused for the 0.5 second silence check
    /// once canStart is true.
    /// </summary>
    private float waitTimer;

    private Transform playlistObj;
    private AudioClipArray musicPlaylist;
    /// <summary>
    /// Keeps a single PlayNewCueCoroutine running at a time; each exit path of the coroutine clears
    /// it.
    /// </summary>
    private bool isPlayNewCueCoroutine;

    /// <summary>
    /// Reused analytics parameter map, cleared and given the single "song" key before each event.
    /// </summary>
    private Dictionary<string, string> song = new Dictionary<string, string>();

    #endregion

    #region Initialization

    // Use this for initialization
    void Start () {

        if (SoundManager.instance != null)
        {
            // GetFloat without a default returns 0 for a missing key, so a missing or zero saved
            // volume leaves the playing source's volume unchanged.
            if (SoundManager.instance.audio.isPlaying && PlayerPrefs.GetFloat("Music Volume") > 0)
            {
                SoundManager.instance.audio.volume = PlayerPrefs.GetFloat("Music Volume", 0.8f);
            }

            if (isMenu)
            {
                // In the menu this can already start music through PlayNewCue before looping is
                // switched on below.
                AttemptMusicManagerLoad();

                SoundManager.instance.audio.volume = PlayerPrefs.GetFloat("Music Volume", 0.8f);
                SoundManager.instance.audio.loop = true;
            }
            else
            {
                SoundManager.instance.audio.loop = false;
            }

            // With no playlist, or one without cues, any clip still assigned to the shared source
            // is cleared.
            if (musicPlaylist == null || musicPlaylist.soundCueStrings.Length == 0)
            {
                SoundManager.instance.audio.clip = null;
            }
        }
    }

    void Awake()
    {
        // Awake runs before Start, so musicPlaylist is set before Start and Update read it;
        // Initialize is called first so that GetPrefab can be used.
        if (AssetManager.instance != null)
        {
            AssetManager.instance.Initialize();

            if (isMenu)
            {
                playlistObj = AssetManager.instance.GetPrefab("MusicPlaylistMenu");

                if (playlistObj != null)
                {
                    musicPlaylist = (AudioClipArray)playlistObj.GetComponent(typeof(AudioClipArray));
                }
            }
            else
            {
                // Outside the menu the demo prefab is used when PersistentData.IS_DEMO is set,
                // otherwise the full playlist.
                if (PersistentData.IS_DEMO)
                {
                    playlistObj = AssetManager.instance.GetPrefab("MusicPlaylistDemo");
                }
                else
                {
                    playlistObj = AssetManager.instance.GetPrefab("MusicPlaylistAll");
                }
            }

            if (playlistObj != null)
            {
                musicPlaylist = (AudioClipArray)playlistObj.GetComponent(typeof(AudioClipArray));
            }
        }
    }

    void Init()
    { 
        // Set before the AttemptMusicManagerLoad call below, so that call does not run Init again.
        init = true;

        if (!isMenu)
        {
            if (musicManager != null)
            {
                musicManager.useMusicPlaylist = true;
            }
            else
            {
                AttemptMusicManagerLoad();
            }

            if ((musicManager != null) && (musicPlaylist != null) && (musicPlaylist.soundCueStrings.Length > 0))
            {
                // When music is already playing and tracks remain, the list is left alone and the
                // current draw continues; each cue name is added only when
                // SaveDataInterface.IsFullGameUnlocked returns true, otherwise the list stays
                // empty.
                if(!SoundManager.instance.audio.isPlaying || ((musicManager.playedTracks.Count == 0)))
                {
                    // init the playedTtracks collection
                    for (int i = 0; i < musicPlaylist.soundCueStrings.Length; ++i)
                    {
                        // add to playedTracks IF it was purchased
                        if (SaveDataInterface.IsFullGameUnlocked())
                        {
                            musicManager.playedTracks.Add(musicPlaylist.soundCueStrings[i]);
                        }
                    }
                }
            }
        }
    }

    // this function attempts to load the iOSMusicManager instance 
    void AttemptMusicManagerLoad() 
    {
        if (SoundManager.instance == null) return;

        // The component is fetched only once and cached; while it is missing Update retries this
        // each frame after the start delay.
        if (musicManager == null)
        {
            musicManager = (iOSMusicManager)SoundManager.instance.GetComponent(typeof(iOSMusicManager));
        }

        if (musicManager != null)
        {
            musicManager.initialVolume = volume;

            if (isMenu && musicManager.inAirMusicFX)
            {
                musicManager.inAirMusicFX = false;
                musicManager.endAirMusicFx = true;
            }

            // Apple iTunes music takes over the main soundmanager audio source channel so it doesn't need a load
            if (musicManager.useiTunes && isMenu)
            {
                // With iTunes in the menu only the first cue's clip is assigned, which needs
                // musicPlaylist with at least one entry.
                SoundManager.instance.audio.clip = AssetManager.instance.GetSound(musicPlaylist.soundCueStrings[0], false);
            }
            else if (!musicManager.useiTunes)
            {
                if (!init)
                {
                    Init();
                }

                // Menu path: clears fadeOut, stops what is playing, restores the saved volume (0.8
                // by default), then starts the menu cue.
                if (isMenu)
                {
                    if (musicManager.fadeOut == true)
                    {
                        musicManager.fadeOut = false;
                    }

                    if (SoundManager.instance.audio.isPlaying)
                    {
                        SoundManager.instance.audio.Stop();
                    }

                    SoundManager.instance.audio.volume = PlayerPrefs.GetFloat("Music Volume", 0.8f);

                    PlayNewCue();
                }
            }
        }
        else
        {
            Util.DebugLogError("Cannot initialize and play music, iOSMusicManager is null");
        }
    }

    #endregion

    // Update is called once per frame
    void Update () {
        // A clip named "MainMenuLoop" still assigned in a non-menu scene is stopped and removed.
        if (SoundManager.instance != null && SoundManager.instance.audio.clip != null && SoundManager.instance.audio.clip.name == "MainMenuLoop" && !isMenu)
        {
            SoundManager.instance.audio.Stop();
            SoundManager.instance.audio.clip = null;
        }

        #region Wait Timer
        // A waitTime of 0 skips the delay; with the default 2 seconds at 60 frames per second the
        // wait lasts about 120 frames.
        if (waitTime == 0f)
        {
            canStart = true;
        }

        if (!canStart)
        {
            waitTimer += Time.deltaTime; 

            if (waitTimer >= waitTime)
            {
                canStart = true;
                waitTimer = 0f;
            }
        }
        #endregion

        if(canStart)
        {
            #region Catch Null
            if (musicManager == null)
            {
                AttemptMusicManagerLoad();
                // Returns so the playlist logic runs only on a later frame that has a manager.
                return;
            }
            #endregion

            #region Local Mp3 Playlist
            if (!musicManager.useiTunes)
            {
                // An empty list outside the menu means every cue was drawn or none was added, so
                // Init runs again to refill it; while the full game is locked, this happens every
                // frame.
                if (musicManager.playedTracks.Count == 0 && !isMenu)
                {
                    init = false;
                    Init();
                }

                // The source must stay silent for 0.5 seconds of unpaused frames before cuePlaying
                // is cleared; pausing stops that timer.
                if (!SoundManager.instance.audio.isPlaying && cuePlaying && !PersistentData.IsGameStatePaused())
                {
                    waitTimer += Time.deltaTime;

                    if (waitTimer >= 0.5f)
                    {
                        cuePlaying = false;
                        waitTimer = 0f;
                    }
                }

                // A new cue starts only when all of these hold: playlist has cues, no cue is
                // flagged as playing, the manager's cueTimer has reached cueLength and differs
                // from timeLastFrame, the source is silent, and this is not the menu.
                if((musicPlaylist != null) && (musicPlaylist.soundCueStrings.Length > 0) && !cuePlaying &&
                    (musicManager.cueTimer >= musicManager.cueLength) && (musicManager.timeLastFrame != musicManager.cueTimer) &&
                    !SoundManager.instance.audio.isPlaying && !isMenu)
                {
                    musicManager.musicPopUpTimer = 0f;
                    PlayNewCue();
                }

                // Keypad shortcuts: plus requests a new cue, multiply toggles music on and off,
                // divide restarts the current track.
                if(Input.GetKeyDown(KeyCode.KeypadPlus))
                {
                    PlayNewCue();                
                }

                if(Input.GetKeyDown(KeyCode.KeypadMultiply))
                {
                    if (musicManager != null)
                    {
                        // Stopping saves volume 0; playback resumes only when the saved volume is
                        // at or below 0, and then both the source and the saved value become 0.75.
                        if (SoundManager.instance.audio.isPlaying)
                        {
                            SoundManager.instance.audio.Stop();
                            PlayerPrefs.SetFloat("Music Volume", 0);
                        }
                        else if (PlayerPrefs.GetFloat("Music Volume") <= 0)
                        {
                            SoundManager.PlayAudioSource(SoundManager.instance.audio);
                            SoundManager.instance.audio.volume = 0.75f;
                            PlayerPrefs.SetFloat("Music Volume", 0.75f);
                        }
                    }
                }

                if (Input.GetKeyDown(KeyCode.KeypadDivide))
                {
                    // Restart Cue
                    if (musicManager != null)
                    {
                        musicManager.RestartTrack();
                    }
                }
            }
            #endregion
        }
    }

    public void PlayNewCue()
    {
        // Calls made while the coroutine is running are ignored, not queued.
        if (!isPlayNewCueCoroutine)
            StartCoroutine( PlayNewCueCoroutine() );
    }


    public IEnumerator PlayNewCueCoroutine()
    {        
        isPlayNewCueCoroutine = true;
        if((musicPlaylist != null) && (musicPlaylist.soundCueStrings.Length > 0))
        {

            if(!isMenu)
            {
                string curCue = null;
                if (musicManager == null)
                {
                    AttemptMusicManagerLoad();
                }

                if (musicManager.playedTracks.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so with 5 tracks it
                    // returns an index from 0 to 4.
                    curCue = musicManager.playedTracks[Random.Range(0, musicManager.playedTracks.Count)];

                    // remove it from the list so it doesn't get played again
                    musicManager.playedTracks.Remove(curCue);
                }

                if (curCue != null) {
                    Util.DebugLog("Streaming in " + curCue);
                    // Loads "<cue>.mp3" through BundleManager; a null loader logs an error and
                    // ends the coroutine without setting cuePlaying.
                    WWW musicStream = BundleManager.instance.MakeCacheLoader(curCue + ".mp3", 0);

                    if(musicStream == null)
                    {
                        Util.DebugLogError("Failed to create music stream for " + curCue );
                        isPlayNewCueCoroutine = false;
                        yield break;
                    }

                    // Requests a non-3D streaming clip and yields one frame at a time until it is
                    // ready, ending early with a logged error if the WWW reports one.
                    AudioClip streamedClip = musicStream.GetAudioClip(false, true);
                    while (streamedClip == null || !streamedClip.isReadyToPlay)
                    {
                        if (!string.IsNullOrEmpty(musicStream.error))
                        {
                            Util.DebugLogError("Failed to stream music for " + curCue + ": " + musicStream.error);
                            isPlayNewCueCoroutine = false;
                            yield break;
                        }
                        yield return 0;
                    }
                    musicManager.LoadNewCue(streamedClip, curCue);
                    song.Clear();
                    song.Add("song", curCue);
                    Analytics.Event("PlaySong", song);
                }

            }
            else if((musicPlaylist != null) && (musicPlaylist.soundCueStrings != null)) 
            {
                // The menu plays the first cue of its playlist through PlayMenuMusic instead of
                // streaming.
                AudioClip menuClip = AssetManager.instance.GetSound(musicPlaylist.soundCueStrings[0], false);
                if (menuClip != null)
                {
                    musicManager.PlayMenuMusic(menuClip);
                }
            }

            // Set whenever the playlist has cues, including when playedTracks was empty and
            // nothing was streamed.
            cuePlaying = true;            
        }

        isPlayNewCueCoroutine = false;
    }

}
