// The jobs of sound and effects, each through the host's scenes (Game.Boot/Game.Run and what `audio`/`screen` print),
// then the rules: roll pitch and volume from speed, the one-shot pool's category limits, the playlist not repeating a track.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SoundJobsTests : TestGame
{
	// ---- helpers ----

	// Boots (with the high-quality graphics setting if asked) and starts the first run as a player does; returns at "GO".
	static string StartRun(bool hq = false)
	{
		if (hq)
		{
			PlayerPrefs.SetInt("useHQGraphics", 1);
			PlayerPrefs.Save();
		}
		Game.Boot();
		return Game.Run(FirstRun + "seconds 9");
	}

	static Skater Rider() { return MainStage.instance.GetLocalPlayer().GetComponent<Skater>(); }

	// Rides on until the rider is `z` metres down the course; returns what `audio` printed on the way.
	static string RideTo(float z)
	{
		string all = "";
		for (int i = 0; i < 400 && Rider().transform.position.z < z; i++) all += Game.Run("frames 6\naudio");
		return all;
	}

	static string Music(string audio)
	{
		Match m = Regex.Match(audio, "UI System/SoundManager: (.+?) volume=");
		return m.Success ? m.Groups[1].Value : null;
	}

	// ---- jobs ----

	[Fact]
	public void TheMenuLoopPlaysInTheShellAndTheMusicPlayerShowsItThenHides()
	{
		Game.Boot();
		string o = Game.Run("seconds 2\naudio\nscreen");
		Assert.Contains("UI System/SoundManager: MainMenuLoop volume=0.80 pitch=1.00 loop", o);
		Assert.Contains("Audio/Ambience: amb_shell_lodge", o);
		Assert.Contains("ArtistText: Pegataur\nSongText: The Weeping Quiver", o);
		Assert.DoesNotContain("ArtistText", Game.Run("seconds 5\nscreen"));

		// music off, then on, in the options: the loop that went off plays again
		Assert.DoesNotContain("SoundManager", Game.Run("click OptionsButton\nframes 30\nclick MusicToggle\nframes 2\naudio"));
		Assert.Contains("UI System/SoundManager: MainMenuLoop volume=0.80 pitch=1.00 loop", Game.Run("click MusicToggle\nframes 2\naudio"));
	}

	[Fact]
	public void ButtonsClickAndTheShopsPlayTheFailAndBuySounds()
	{
		Game.Boot();
		Assert.Contains("OneShotAudio(Clone): ui_select volume=0.90", Game.Run("seconds 2\nclick PlayButton\nframes 5\naudio"));
		Game.Run("click BoardSelectButton\nframes 30\ntouch 0 down 220 380\nframes 1\ntouch 0 move 220 440\nframes 1\ntouch 0 up 220 440\nseconds 2");
		Assert.Contains("OneShotAudio(Clone): ui_fail volume=1.00", Game.Run("click BuyButton\nframes 3\naudio\nclick CancelButton\nframes 3"));
		SaveDataInterface.curSaveData.money = 3000;
		Assert.Contains("OneShotAudio(Clone): ui_buy volume=1.00", Game.Run("click BuyButton\nframes 3\naudio"));
	}

	[Fact]
	public void InGameTracksPlayAndTheMusicPlayerSkipsGoesBackAndPauses()
	{
		Game.Boot();
		string first = Music(Game.Run(FirstRun + "seconds 5\naudio"));   // the first track, its pop-up showing
		Assert.Contains(first, Sound.Tracks);

		// previous, with no track before the first: it restarts (iOSMusicManager.PlayPrevCue)
		string o = Game.Run("seconds 1\nclick PrevTrackButton\nframes 2\naudio\nscreen");
		Assert.Equal(first, Music(o));
		Assert.InRange(SoundManager.instance.audio.time, 0f, 0.1f);
		Assert.Contains("SongText: " + first, o);

		o = Game.Run("click NextTrackButton\nframes 2\naudio\nscreen");
		string next = Music(o);
		Assert.Contains(next, Sound.Tracks);
		Assert.NotEqual(first, next);
		Assert.Contains("SongText: " + next, o);
		Assert.Equal(first, Music(Game.Run("seconds 1.05\nclick PrevTrackButton\nframes 2\naudio")));   // a skip waits 1 s after the last

		// a track lasts its song's length (read from the streamed file): 10 s on it still plays, its pop-up gone
		o = Game.Run("seconds 10\naudio\nscreen");
		Assert.Equal(first, Music(o));
		Assert.DoesNotContain("ArtistText", o);

		// paused, the music player shows in the pause menu; its pause button stops and resumes the music
		Assert.Null(Music(Game.Run("click PauseButton\nframes 3\nclick PauseTrackButton\nframes 2\naudio")));
		Assert.Equal(first, Music(Game.Run("seconds 1\nclick PauseTrackButton\nframes 2\naudio")));
	}

	[Fact]
	public void ATrackThatFailsToStreamIsLoggedAndTheNextTrackStillPlays()
	{
		// the cached song files gone, the run's track fails to stream: logged, no exception, nothing plays
		Game.Boot();
		string dir = Path.Combine(Application.persistentDataPath, "Website", "cache");
		foreach (string f in Directory.GetFiles(dir, "*.mp3")) File.Move(f, f + ".away");
		string o = Game.Run(FirstRun + "seconds 5\naudio");
		Assert.Contains("Failed to stream music for ", o);
		Assert.DoesNotContain("NullReferenceException", o);
		Assert.Null(Music(o));

		// the files back, the next-track button plays a track
		foreach (string f in Directory.GetFiles(dir, "*.away")) File.Move(f, f.Substring(0, f.Length - 5));
		Assert.Contains(Music(Game.Run("seconds 1\nclick NextTrackButton\nframes 2\naudio")), Sound.Tracks);
	}

	[Fact]
	public void TheBoardRollsOnEachSurfaceWithPitchAndVolumeFromSpeedAndTheWindRises()
	{
		StartRun();
		string o = RideTo(60f);
		Assert.Matches("snowboard_rig\\(Clone\\)(/SkateBoardRollChild)?: brd_roll_powder", o);
		Assert.Contains("Audio/Ambience: amb_mountain_wind", o);
		Assert.Null(GameObject.Find("TrailDecal"));   // no snow trail on the default (low-end) graphics

		// the rule (BoardSoundMachine.cs:620-635): pitch = terrain pitch - 0.35 + 0.3 speed/30, volume = 0.025 speed
		AudioSource roll = Rider().board.audio.isPlaying ? Rider().board.audio : GameObject.Find("SkateBoardRollChild").audio;
		float speed = Rider().speed;
		Assert.InRange(speed, 10f, 30f);
		Assert.Equal(Mathf.Clamp(1f - 0.35f + 0.3f * speed / 30f, 0.6f, 1.5f), roll.pitch, 2);
		Assert.Equal(Mathf.Clamp01(0.025f * speed), roll.volume, 2);

		o = RideTo(120f);
		Assert.Contains("skaterman(Clone): plr_speed_turbulence", o);
		Assert.Matches("snowboard_rig\\(Clone\\)(/SkateBoardRollChild)?: brd_roll_rock", o);
	}

	[Fact]
	public void AnimationEventsTriggersAndTheAirPlayTheirSounds()
	{
		string o = StartRun() + Game.Run("audio");
		o += RideTo(90f);
		Assert.Contains("snowboard_rig(Clone)/OneShotAudio(Clone): brd_binding_squeak", o);   // the start's boot squeak (event)
		Assert.Contains("SoundTrigger_Trees: sfx_trees_whoosh", o);
		Assert.Contains("OneShotAudio(Clone): sfx_crowd_cheer", o);

		// an ollie off the park's lip: the Ollie clip's kick sweetener (cut as the board leaves the snow), the in-air wind
		RideTo(141f);
		Game.Run("touch 1 down 200 100\ntouch 2 down 1080 100");
		RideTo(147.3f);
		o = Game.Run("touch 1 up 200 100\ntouch 2 up 1080 100\nframes 1\naudio\nframes 1\naudio\nframes 1\naudio");
		int sweeteners = 0;   // the landing's sweetener, played by BoardSoundMachine.cs:471 alone: once
		for (int i = 0; i < 400 && Rider().transform.position.z < 160f; i++)
		{
			string a = Game.Run("frames 6\naudio");
			o += a;
			sweeteners = System.Math.Max(sweeteners, Regex.Matches(a, "brd_landing_sweetener").Count);
		}
		Assert.Equal(1, sweeteners);
		Assert.Contains("snowboard_rig(Clone)/OneShotAudio(Clone): brd_turn_rock", o);
		Assert.Contains("skaterman(Clone)/Skater: plr_vertical_wind", o);
	}

	[Fact]
	public void HighQualityGraphicsDrawTheSnowTrailAndTheLevelsEffectsRun()
	{
		StartRun(true);
		Assert.Contains("scene=Tutorial_New", Game.Run("state"));
		Vector2 offset = GameObject.Find("AnimatedFlag").renderer.material.GetTextureOffset("_MainTex");
		RideTo(60f);

		// what `screen` lists as drawn: the trail's triangles, the spray on the board, the sky
		string o = Game.Run("screen");
		Match trail = Regex.Match(o, "drawn TrailDecal: MeshRenderer vertices=\\d+ triangles=(\\d+)");
		Assert.True(trail.Success && int.Parse(trail.Groups[1].Value) >= 10, o);
		Assert.Contains("drawn skaterman(Clone)/Skater/SkaterRoot/SkaterPelvis/SkaterBoardRoot/FX_RidingSpray(Clone): ParticleRenderer", o);
		Assert.Contains("drawn Skybox_HighRes(Clone): MeshRenderer", o);
		Assert.NotEqual(offset, GameObject.Find("AnimatedFlag").renderer.material.GetTextureOffset("_MainTex"));

		// the blob shadow takes the lightmap of the surface under the board: slope A, then the park
		const string shadow = "SkaterBoardRoot/BlobShadow: MeshRenderer vertices=4 triangles=2 shader=Diffuse lightmap=";
		Assert.Contains(shadow + "0", o);
		RideTo(115f);
		Assert.Contains(shadow + "1", Game.Run("screen"));
	}

	[Fact]
	public void TheGrabBlingOutlinesTheRiderAndTheComboEffectPlaysItsCue()
	{
		// the ride of host/examples/effects.txt: into the tricks lane, an ollie at the big kicker's lip (its red gate: x2),
		// then Mute (L1), Tail (R1), Mute: the third full trick of the combo brings the bling, which outlines the rider
		const string ollie = "touch 1 down 200 236\ntouch 2 down 1080 236\nframes 10\ntouch 1 up 200 236\ntouch 2 up 1080 236\n";
		StartRun();
		string o = Game.Run("frames 60\ntouch 2 down 1080 350\nframes 6\ntouch 2 up 1080 350\nframes 120\ntouch 1 down 200 350\nframes 6\n" +
			"touch 1 up 200 350\nframes 350\n" + ollie + "frames 31\ntouch 3 down 130 470\nframes 31\ntouch 3 up 130 470\nframes 2\n" +
			"touch 3 down 1150 470\nframes 31\ntouch 3 up 1150 470\nframes 2\ntouch 3 down 130 470\nframes 31\nscreen\naudio\ntouch 3 up 130 470");
		Assert.Matches("drawn skaterman\\(Clone\\)/SkaterMesh: .* shader=Diffuse Outline", o);
		Assert.Contains("drawn skaterman(Clone)/Skater/SkaterRoot/SkaterPelvis/FX_GrabBling(Clone)", o);
		Assert.Contains("OneShotAudio(Clone): ui_trick_counter_1", o);
		Assert.DoesNotContain("Outline", Game.Run("frames 60\nscreen"));   // landed, the normal materials are back

		// on down and to the left, an ollie inside the black gate (x5): the combo closes at the finish over 6,000
		o = Game.Run("touch 2 down 1080 350\nframes 12\ntouch 2 up 1080 350\nframes 60\ntouch 1 down 200 350\nframes 12\n" +
			"touch 1 up 200 350\nframes 310\n" + ollie + "frames 50\nscreen\naudio");
		Assert.Contains("BLACK GATE x5", o);
		Assert.Matches("OneShotAudio\\(Clone\\): ui_(good|great)_combo", o);
	}

	[Fact]
	public void TheInAirMusicFilterSweepsDownAndBack()
	{
		// into the park's tricks lane (x = -4) and off its big kicker: after 1.25 s of air the music is filtered and echoed
		StartRun();
		RideTo(15f);
		Game.Run("touch 2 down 1080 350\nframes 6\ntouch 2 up 1080 350\nframes 120\ntouch 1 down 200 350\nframes 6\ntouch 1 up 200 350");
		string o = RideTo(153f);
		Assert.Matches("UI System/SoundManager: .* lowpass=1[0-9]{4}Hz echo=333ms", o);
		Assert.Matches("UI System/SoundManager: .* lowpass=[0-9]{3,4}Hz echo=333ms", o);

		// landed, it sweeps back and the filters go off (BoardSoundMachine.EndMusicFX, iOSMusicManager.cs:404-431)
		RideTo(170f);
		Assert.False(SoundManager.instance.GetComponent<AudioLowPassFilter>().enabled);
		Assert.False(SoundManager.instance.GetComponent<AudioEchoFilter>().enabled);
	}

	// ---- rules ----

	[Fact]
	public void RulesOneShotPoolLimitsEachCategoryAndGivesSourcesBack()
	{
		Game.Boot();
		Game.Run("seconds 2");
		AudioClip clip = Sound.Clip("test_one_shot", 0.5f);
		foreach (SoundDetails d in SoundManager.soundDetails)
		{
			for (int i = 0; i < d.maxSounds + 3; i++) SoundManager.PlayOneShot(clip, Vector3.zero, d.category);
			Assert.Equal(d.maxSounds, d.curSounds);
		}
		int playing = 0;
		foreach (AudioSource a in AudioSource.AllPlaying) if (a.clip == clip) playing++;
		Assert.Equal(4 + 8 + 6 + 8, playing);

		Game.Run("seconds 1");
		foreach (SoundDetails d in SoundManager.soundDetails) Assert.Equal(0, d.curSounds);
		Assert.DoesNotContain("test_one_shot", Game.Run("audio"));
	}

	[Fact]
	public void RulesThePlaylistPlaysEveryTrackOnceBeforeRepeating()
	{
		List<string> played = new List<string>();
		foreach (Match m in Regex.Matches(StartRun(), "Streaming in (.+)")) played.Add(m.Groups[1].Value.Trim());
		MusicPlaylist playlist = GameObject.Find("Audio/Music").GetComponent<MusicPlaylist>();
		for (int i = 0; i < Sound.Tracks.Length + 5; i++)
		{
			playlist.PlayNewCue();   // what the next-track button and a track's end do
			played.Add(SoundManager.instance.audio.clip.name);
			Game.Run("frames 1");
		}
		Assert.Equal(Sound.Tracks.Length, new HashSet<string>(played.GetRange(0, Sound.Tracks.Length)).Count);
		Assert.Equal(5, new HashSet<string>(played.GetRange(Sound.Tracks.Length, 5)).Count);   // and anew after a refill
	}
}
