/*
 * Plays skater one-shot sounds (board grabs, handslaps and handplants, body falls, body movement,
 * vocal efforts and pain) when its public methods are called, and triggers handslaps itself from
 * locomotion state changes it watches each frame. Start loads clip-bank prefabs from AssetManager
 * and caches an AudioClipArray from each one. Each play method first calls GetMySounds to find the
 * Skater on the parent transform, and returns without sound if there is none. Terrain sounds are
 * looked up on each call from PersistentDataSpawned, using the board's current body or wheel
 * terrain. Most methods pick a random clip and randomize volume and pitch around the skater's
 * characterPitch, then pass it to SoundManager.PlayOneShot at this object's position with the
 * shared rolloff distances.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Audio/Skater Animation Events")]
public class SkaterAnimationSoundEvents : MonoBehaviour
{
	/// <summary>
	/// Awake tries to resolve the skater early; if there is no parent yet, the lookup simply fails,
	/// and Start or any later play call tries again.
	/// </summary>
	private void Awake()
	{
		this.GetMySounds();
	}

	public void Start()
	{
		if (AssetManager.instance != null)
		{
			AssetManager.instance.Initialize();
		}
		this.LoadAudioPrefabs();
		this.GetMySounds();
		// origVol keeps the AudioSource's starting volume; PlayBodyMovementPitched plays at this
		// value minus 0.1, e.g. 0.9 for a source at 1, or the field default of 1 when there is no
		// AudioSource.
		if (base.audio != null)
		{
			this.origVol = base.audio.volume;
		}
	}

	public void LoadAudioPrefabs()
	{
		// On a low-memory device only the grab-board bank variant is loaded; the body-movement,
		// vocal-effort and pain fields stay null, so those play methods produce nothing on such
		// devices.
		if (SystemIdentifier.IsLowMemoryDevice())
		{
			this.grabBoard = AssetManager.instance.GetPrefab("plr_grab_board_3GS");
			if (this.grabBoard != null)
			{
				this.grabBoardArray = (AudioClipArray)this.grabBoard.GetComponent(typeof(AudioClipArray));
				return;
			}
		}
		else
		{
			// Each bank is optional: a missing prefab leaves both its Transform and its
			// AudioClipArray null, and the matching play methods test these for null before
			// playing.
			this.grabBoard = AssetManager.instance.GetPrefab("plr_grab_board");
			if (this.grabBoard != null)
			{
				this.grabBoardArray = (AudioClipArray)this.grabBoard.GetComponent(typeof(AudioClipArray));
			}
			this.bodyMovement = AssetManager.instance.GetPrefab("plr_body_movement");
			if (this.bodyMovement != null)
			{
				this.bodyMovementArray = (AudioClipArray)this.bodyMovement.GetComponent(typeof(AudioClipArray));
			}
			this.voiceEffortMale = AssetManager.instance.GetPrefab("vo_male_effort");
			if (this.voiceEffortMale != null)
			{
				this.voiceEffortMaleArray = (AudioClipArray)this.voiceEffortMale.GetComponent(typeof(AudioClipArray));
			}
			this.voiceEffortFemale = AssetManager.instance.GetPrefab("vo_female_effort");
			if (this.voiceEffortFemale != null)
			{
				this.voiceEffortFemaleArray = (AudioClipArray)this.voiceEffortFemale.GetComponent(typeof(AudioClipArray));
			}
			this.painLightMale = AssetManager.instance.GetPrefab("vo_male_pain_light");
			if (this.painLightMale != null)
			{
				this.painLightMaleArray = (AudioClipArray)this.painLightMale.GetComponent(typeof(AudioClipArray));
			}
			this.painLightFemale = AssetManager.instance.GetPrefab("vo_female_pain_light");
			if (this.painLightFemale != null)
			{
				this.painLightFemaleArray = (AudioClipArray)this.painLightFemale.GetComponent(typeof(AudioClipArray));
			}
			this.painHeavyMale = AssetManager.instance.GetPrefab("vo_male_pain_heavy");
			if (this.painHeavyMale != null)
			{
				this.painHeavyMaleArray = (AudioClipArray)this.painHeavyMale.GetComponent(typeof(AudioClipArray));
			}
			this.painHeavyFemale = AssetManager.instance.GetPrefab("vo_female_pain_heavy");
			if (this.painHeavyFemale != null)
			{
				this.painHeavyFemaleArray = (AudioClipArray)this.painHeavyFemale.GetComponent(typeof(AudioClipArray));
			}
		}
	}

	/// <summary>
	/// Registers this object's AudioSource with AudioSourceCollector while the component is
	/// enabled; OnDisable removes the same source, so the two calls stay paired.
	/// </summary>
	private void OnEnable()
	{
		AudioSourceCollector.AddSource(base.gameObject.audio);
	}

	private void OnDisable()
	{
		AudioSourceCollector.RemoveSource(base.gameObject.audio);
	}

	/// <summary>
	/// Caches the Skater from the parent transform and then its BoardSoundMachine, returning true
	/// once a Skater is known. The skater lookup is retried only while it is still null and a
	/// parent exists. A missing BoardSoundMachine does not make this return false, but the
	/// terrain-based methods then skip playing.
	/// </summary>
	public bool GetMySounds()
	{
		if (base.transform.parent != null && this.skater == null)
		{
			this.skater = base.transform.parent.GetComponent<Skater>();
		}
		if (this.skater == null)
		{
			return false;
		}
		if (this.boardSoundMachine == null)
		{
			this.boardSoundMachine = this.skater.GetComponent<BoardSoundMachine>();
		}
		return true;
	}

	public void PlayFootstep()
	{
	}

	public void PlayFootstepOnBoard()
	{
	}

	public void PlayGrabBoard()
	{
		if (!this.GetMySounds())
		{
			return;
		}
		if (this.grabBoard != null)
		{
			// Volume is drawn from 0.8–1 and pitch from characterPitch−0.15 to characterPitch+0.2,
			// e.g. 0.85–1.2 for a characterPitch of 1.
			float volume = Random.Range(0.8f, 1f);
			float pitch = Random.Range(this.skater.characterPitch - 0.15f, this.skater.characterPitch + 0.2f);
			AudioClip clip = null;
			if (this.grabBoardArray.soundCue != null && this.grabBoardArray.soundCue.Length > 0)
			{
				clip = this.grabBoardArray.soundCue[Random.Range(0, this.grabBoardArray.soundCue.Length)];
				SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
			}
		}
	}

	/// <summary>
	/// Same clip choice and pitch as PlayGrabBoard, but with the caller's volume instead of a
	/// random one.
	/// </summary>
	public void PlayGrabBoardVolume(float volume)
	{
		if (!this.GetMySounds())
		{
			return;
		}
		if (this.grabBoard != null)
		{
			float pitch = Random.Range(this.skater.characterPitch - 0.15f, this.skater.characterPitch + 0.2f);
			AudioClip clip = null;
			if (this.grabBoardArray.soundCue != null && this.grabBoardArray.soundCue.Length > 0)
			{
				clip = this.grabBoardArray.soundCue[Random.Range(0, this.grabBoardArray.soundCue.Length)];
				SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
			}
		}
	}

	public void PlayFootPush()
	{
	}

	public void PlayHandslap()
	{
		if (!this.GetMySounds())
		{
			return;
		}
		// Handslap clips come from the terrain under the body, while PlayHandplant uses the wheel
		// terrain; the lookup is repeated on each call, so a terrain change is picked up.
		this.terrainSounds = PersistentDataSpawned.instance.GetTerrainSounds(this.skater.board.bodyTerrain);
		if (this.boardSoundMachine != null && this.terrainSounds.handslap != null && this.terrainSounds.handslap.Length > 0)
		{
			float volume = Random.Range(0.35f, 0.5f);
			// The random character pitch is scaled by the board's terrainPitch, e.g. terrainPitch
			// 0.9 and a draw of 1.1 give 0.99.
			float pitch = this.skater.board.terrainPitch * Random.Range(this.skater.characterPitch - 0.15f, this.skater.characterPitch + 0.2f);
			SoundManager.PlayOneShot(this.terrainSounds.handslap[Random.Range(0, this.terrainSounds.handslap.Length)], base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
			// A handslap that actually plays also ends any pending delayed handslap and zeroes its
			// timer. When nothing plays, the flag stays set and Update calls again on later
			// frames.
			if (this.playDelayedHandslap)
			{
				this.handSlapTimer = 0f;
				this.playDelayedHandslap = false;
			}
		}
	}

	public void PlayHandplant()
	{
		if (!this.GetMySounds())
		{
			return;
		}
		// Plays the wheel terrain's handslap clips, louder than a handslap (0.5–0.7 instead of
		// 0.35–0.5).
		this.terrainSounds = PersistentDataSpawned.instance.GetTerrainSounds(this.skater.board.wheelTerrain);
		if (this.boardSoundMachine != null && this.terrainSounds.handslap != null && this.terrainSounds.handslap.Length > 0)
		{
			float volume = Random.Range(0.5f, 0.7f);
			float pitch = this.skater.board.terrainPitch * Random.Range(this.skater.characterPitch - 0.15f, this.skater.characterPitch + 0.2f);
			SoundManager.PlayOneShot(this.terrainSounds.handslap[Random.Range(0, this.terrainSounds.handslap.Length)], base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	/// <summary>
	/// Heavy body fall on the body terrain, with volume 0.7–1 and a wider pitch spread of ±0.3
	/// around characterPitch. Unlike the grab and handslap calls, it passes SoundCategories.Skater
	/// together with higherPriority.
	/// </summary>
	public void BodyfallHeavy()
	{
		if (!this.GetMySounds())
		{
			return;
		}
		this.terrainSounds = PersistentDataSpawned.instance.GetTerrainSounds(this.skater.board.bodyTerrain);
		if (this.boardSoundMachine != null && this.terrainSounds.bodyfallHeavy != null && this.terrainSounds.bodyfallHeavy.Length > 0)
		{
			float volume = Random.Range(0.7f, 1f);
			float pitch = Random.Range(this.skater.characterPitch - 0.3f, this.skater.characterPitch + 0.3f);
			SoundManager.PlayOneShot(this.terrainSounds.bodyfallHeavy[Random.Range(0, this.terrainSounds.bodyfallHeavy.Length)], base.gameObject.transform.position, volume, pitch, SoundCategories.Skater, this.higherPriority, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	/// <summary>
	/// Overload taking the volume from the caller; clip choice and pitch match the parameterless
	/// version.
	/// </summary>
	public void BodyfallHeavy(float vol)
	{
		if (!this.GetMySounds())
		{
			return;
		}
		this.terrainSounds = PersistentDataSpawned.instance.GetTerrainSounds(this.skater.board.bodyTerrain);
		if (this.boardSoundMachine != null && this.terrainSounds.bodyfallHeavy != null && this.terrainSounds.bodyfallHeavy.Length > 0)
		{
			float pitch = Random.Range(this.skater.characterPitch - 0.3f, this.skater.characterPitch + 0.3f);
			SoundManager.PlayOneShot(this.terrainSounds.bodyfallHeavy[Random.Range(0, this.terrainSounds.bodyfallHeavy.Length)], base.gameObject.transform.position, vol, pitch, SoundCategories.Skater, this.higherPriority, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	/// <summary>
	/// Same as BodyfallHeavy, but picks from the terrain's bodyfallLight clips.
	/// </summary>
	public void BodyfallLight()
	{
		if (!this.GetMySounds())
		{
			return;
		}
		this.terrainSounds = PersistentDataSpawned.instance.GetTerrainSounds(this.skater.board.bodyTerrain);
		if (this.boardSoundMachine != null && this.terrainSounds.bodyfallLight != null && this.terrainSounds.bodyfallLight.Length > 0)
		{
			float volume = Random.Range(0.7f, 1f);
			float pitch = Random.Range(this.skater.characterPitch - 0.3f, this.skater.characterPitch + 0.3f);
			SoundManager.PlayOneShot(this.terrainSounds.bodyfallLight[Random.Range(0, this.terrainSounds.bodyfallLight.Length)], base.gameObject.transform.position, volume, pitch, SoundCategories.Skater, this.higherPriority, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	/// <summary>
	/// Caller-volume overload of BodyfallLight.
	/// </summary>
	public void BodyfallLight(float volume)
	{
		if (!this.GetMySounds())
		{
			return;
		}
		this.terrainSounds = PersistentDataSpawned.instance.GetTerrainSounds(this.skater.board.bodyTerrain);
		if (this.boardSoundMachine != null && this.terrainSounds.bodyfallLight != null && this.terrainSounds.bodyfallLight.Length > 0)
		{
			float pitch = Random.Range(this.skater.characterPitch - 0.3f, this.skater.characterPitch + 0.3f);
			SoundManager.PlayOneShot(this.terrainSounds.bodyfallLight[Random.Range(0, this.terrainSounds.bodyfallLight.Length)], base.gameObject.transform.position, volume, pitch, SoundCategories.Skater, this.higherPriority, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	public void PlayFootMovement()
	{
	}

	public void PlayFootMovement(float vol)
	{
	}

	public void PlayFootMovementPitched(float pitch)
	{
	}

	/// <summary>
	/// Plays a body-movement clip at the caller's volume, with pitch from characterPitch−0.15 to
	/// +0.1, at lowPriority.
	/// </summary>
	public void PlayBodyMovement(float vol)
	{
		if (!this.GetMySounds())
		{
			return;
		}
		if (this.bodyMovement != null && this.bodyMovementArray != null)
		{
			float pitch = Random.Range(this.skater.characterPitch - 0.15f, this.skater.characterPitch + 0.1f);
			float volume = vol;
			if (this.bodyMovementArray.soundCue != null && this.bodyMovementArray.soundCue.Length > 0)
			{
				AudioClip clip = this.bodyMovementArray.soundCue[Random.Range(0, this.bodyMovementArray.soundCue.Length)];
				SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, SoundCategories.Skater, this.lowPriority, this.minSkaterRolloff, this.maxSkaterRolloff);
			}
		}
	}

	/// <summary>
	/// The caller's pitch is used as given, without characterPitch, and the volume is fixed at
	/// origVol−0.1.
	/// </summary>
	public void PlayBodyMovementPitched(float pitch)
	{
		if (!this.GetMySounds())
		{
			return;
		}
		if (this.bodyMovement != null && this.bodyMovementArray != null && this.bodyMovementArray.soundCue != null && this.bodyMovementArray.soundCue.Length > 0)
		{
			AudioClip clip = this.bodyMovementArray.soundCue[Random.Range(0, this.bodyMovementArray.soundCue.Length)];
			SoundManager.PlayOneShot(clip, base.gameObject.transform.position, this.origVol - 0.1f, pitch, SoundCategories.Skater, this.lowPriority, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	public void PlayFootBrake()
	{
	}

	/// <summary>
	/// Only clears the braking flag; Update also clears it when the skater leaves the Braking
	/// state.
	/// </summary>
	public void StopFootBrake()
	{
		this.isBraking = false;
	}

	/// <summary>
	/// Each frame, compares the skater's previous and current locomotion states to trigger
	/// handslaps, then advances any delayed handslap.
	/// </summary>
	private void Update()
	{
		if (this.skater != null)
		{
			if (this.skater.lState != Skater.Loco.Braking && this.isBraking)
			{
				this.isBraking = false;
			}
			// A direct change between grab-crouch variants, or from Prelanding into one, plays a
			// handslap at once: BS or Prelanding to FS, FS or Prelanding to BS, and BS, FS or
			// Prelanding to DoubleGrabCrouch.
			if (((this.skater.lastFrameLstate == Skater.Loco.BSGrabCrouch || this.skater.lastFrameLstate == Skater.Loco.Prelanding) && this.skater.lState == Skater.Loco.FSGrabCrouch) || ((this.skater.lastFrameLstate == Skater.Loco.FSGrabCrouch || this.skater.lastFrameLstate == Skater.Loco.Prelanding) && this.skater.lState == Skater.Loco.BSGrabCrouch) || ((this.skater.lastFrameLstate == Skater.Loco.BSGrabCrouch || this.skater.lastFrameLstate == Skater.Loco.FSGrabCrouch || this.skater.lastFrameLstate == Skater.Loco.Prelanding) && this.skater.lState == Skater.Loco.DoubleGrabCrouch))
			{
				this.PlayHandslap();
			}
			// Entering any grab crouch from Coasting or carving instead arms a delayed handslap,
			// which plays once handSlapDelayTime (0.25) of visual time has passed.
			if (((this.skater.lastFrameLstate == Skater.Loco.Coasting || this.skater.lastFrameLstate == Skater.Loco.CarvingLeft) || this.skater.lastFrameLstate == Skater.Loco.CarvingRight) && (this.skater.lState == Skater.Loco.BSGrabCrouch || this.skater.lState == Skater.Loco.FSGrabCrouch || this.skater.lState == Skater.Loco.DoubleGrabCrouch))
			{
				this.playDelayedHandslap = true;
			}
		}
		if (this.playDelayedHandslap)
		{
			// The timer advances by PersistentData's visual delta time and is not reset when the
			// delay is armed; it is zero again only after PlayHandslap has played a clip.
			this.handSlapTimer += PersistentData.instance.GetDeltaVisualTime();
			if (this.handSlapTimer >= this.handSlapDelayTime)
			{
				this.PlayHandslap();
			}
		}
	}

	/// <summary>
	/// Picks the male or female effort bank by PersistentData.isMale and plays only at a skater
	/// speed of 7 or more. Pitch varies only ±0.05 around characterPitch; volume is 0.4–0.6.
	/// </summary>
	public void VocalEffort()
	{
		if (!this.GetMySounds())
		{
			return;
		}
		float volume = Random.Range(0.4f, 0.6f);
		float pitch = Random.Range(this.skater.characterPitch - 0.05f, this.skater.characterPitch + 0.05f);
		if (PersistentData.isMale && this.voiceEffortMale != null && this.voiceEffortMaleArray != null && this.skater.speed >= 7f)
		{
			if (this.voiceEffortMaleArray.soundCue != null && this.voiceEffortMaleArray.soundCue.Length > 0)
			{
				AudioClip clip = this.voiceEffortMaleArray.soundCue[Random.Range(0, this.voiceEffortMaleArray.soundCue.Length)];
				// The transform is passed along with the position. Both rolloff distances are
				// reduced, giving 1 and 30 with the defaults of 5 and 35.
				SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, base.gameObject.transform, this.soundDetails, this.minSkaterRolloff - 4f, this.maxSkaterRolloff - 5f);
				return;
			}
		}
		else if (!PersistentData.isMale && this.voiceEffortFemale != null && this.voiceEffortFemaleArray != null && this.skater.speed >= 7f && this.voiceEffortFemaleArray.soundCue != null && this.voiceEffortFemaleArray.soundCue.Length > 0)
		{
			AudioClip clip = this.voiceEffortFemaleArray.soundCue[Random.Range(0, this.voiceEffortFemaleArray.soundCue.Length)];
			SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, base.gameObject.transform, this.soundDetails, this.minSkaterRolloff - 4f, this.maxSkaterRolloff - 5f);
		}
	}

	public void VocalEffortOccasional(float playPct)
	{
		if (!this.GetMySounds())
		{
			return;
		}
		// randomProb is an integer from 0 to 9, and the sound plays when 10·playPct is at least
		// that value. So playPct 0.3 passes for draws 0–3 (40% of calls), 0 still passes 10% of
		// the time, and 0.9 or more always passes.
		float randomProb = (float)Random.Range(0, 10);
		float variableProb = 10f * playPct;
		float volume = Random.Range(0.4f, 0.6f);
		float pitch = Random.Range(this.skater.characterPitch - 0.1f, this.skater.characterPitch + 0.05f);
		if (PersistentData.isMale && this.voiceEffortMale != null && this.voiceEffortMaleArray != null && this.skater.speed >= 7f && variableProb >= randomProb)
		{
			if (this.voiceEffortMaleArray.soundCue != null && this.voiceEffortMaleArray.soundCue.Length > 0)
			{
				AudioClip clip = this.voiceEffortMaleArray.soundCue[Random.Range(0, this.voiceEffortMaleArray.soundCue.Length)];
				// Besides the chance gate and a pitch range of −0.1 to +0.05, the only difference
				// from VocalEffort's call is the extra last argument, drawn from 4000–8000.
				SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, base.gameObject.transform, this.soundDetails, this.minSkaterRolloff - 4f, this.maxSkaterRolloff - 5f, Random.Range(4000f, 8000f));
				return;
			}
		}
		else if (!PersistentData.isMale && this.voiceEffortFemale != null && this.voiceEffortFemaleArray != null && this.skater.speed >= 7f && variableProb >= randomProb && this.voiceEffortFemaleArray.soundCue != null && this.voiceEffortFemaleArray.soundCue.Length > 0)
		{
			AudioClip clip = this.voiceEffortFemaleArray.soundCue[Random.Range(0, this.voiceEffortFemaleArray.soundCue.Length)];
			SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, base.gameObject.transform, this.soundDetails, this.minSkaterRolloff - 4f, this.maxSkaterRolloff - 5f, Random.Range(4000f, 8000f));
		}
	}

	/// <summary>
	/// Light pain has no speed requirement; volume is 0.8–1 and pitch ranges from
	/// characterPitch−0.1 to +0.05.
	/// </summary>
	public void PainLight()
	{
		if (!this.GetMySounds())
		{
			return;
		}
		float volume = Random.Range(0.8f, 1f);
		float pitch = Random.Range(this.skater.characterPitch - 0.1f, this.skater.characterPitch + 0.05f);
		if (PersistentData.isMale && this.painLightMale != null && this.painLightMaleArray != null)
		{
			if (this.painLightMaleArray.soundCue != null && this.painLightMaleArray.soundCue.Length > 0)
			{
				AudioClip clip = this.painLightMaleArray.soundCue[Random.Range(0, this.painLightMaleArray.soundCue.Length)];
				SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
				return;
			}
		}
		else if (!PersistentData.isMale && this.painLightFemale != null && this.painLightFemaleArray != null && this.painLightFemaleArray.soundCue != null && this.painLightFemaleArray.soundCue.Length > 0)
		{
			AudioClip clip = this.painLightFemaleArray.soundCue[Random.Range(0, this.painLightFemaleArray.soundCue.Length)];
			SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	/// <summary>
	/// Applies the same chance gate as VocalEffortOccasional to the light pain clips, with no speed
	/// requirement.
	/// </summary>
	public void PainLightOccasional(float playPct)
	{
		if (!this.GetMySounds())
		{
			return;
		}
		float randomProb = (float)Random.Range(0, 10);
		float variableProb = 10f * playPct;
		float volume = Random.Range(0.8f, 1f);
		float pitch = Random.Range(this.skater.characterPitch - 0.1f, this.skater.characterPitch + 0.05f);
		if (PersistentData.isMale && this.painLightMale != null && this.painLightMaleArray != null && variableProb >= randomProb)
		{
			if (this.painLightMaleArray.soundCue != null && this.painLightMaleArray.soundCue.Length > 0)
			{
				AudioClip clip = this.painLightMaleArray.soundCue[Random.Range(0, this.painLightMaleArray.soundCue.Length)];
				SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
				return;
			}
		}
		else if (!PersistentData.isMale && this.painLightFemale != null && this.painLightFemaleArray != null && variableProb >= randomProb && this.painLightFemaleArray.soundCue != null && this.painLightFemaleArray.soundCue.Length > 0)
		{
			AudioClip clip = this.painLightFemaleArray.soundCue[Random.Range(0, this.painLightFemaleArray.soundCue.Length)];
			SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	/// <summary>
	/// Plays from the heavy pain banks, with the same volume, pitch and gender selection as
	/// PainLight.
	/// </summary>
	public void PainHeavy()
	{
		if (!this.GetMySounds())
		{
			return;
		}
		float volume = Random.Range(0.8f, 1f);
		float pitch = Random.Range(this.skater.characterPitch - 0.1f, this.skater.characterPitch + 0.05f);
		if (PersistentData.isMale && this.painHeavyMale != null && this.painHeavyMaleArray != null)
		{
			if (this.painHeavyMaleArray.soundCue != null && this.painHeavyMaleArray.soundCue.Length > 0)
			{
				AudioClip clip = this.painHeavyMaleArray.soundCue[Random.Range(0, this.painHeavyMaleArray.soundCue.Length)];
				SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
				return;
			}
		}
		else if (!PersistentData.isMale && this.painHeavyFemale != null && this.painHeavyFemaleArray != null && this.painHeavyFemaleArray.soundCue != null && this.painHeavyFemaleArray.soundCue.Length > 0)
		{
			AudioClip clip = this.painHeavyFemaleArray.soundCue[Random.Range(0, this.painHeavyFemaleArray.soundCue.Length)];
			SoundManager.PlayOneShot(clip, base.gameObject.transform.position, volume, pitch, this.soundDetails, this.minSkaterRolloff, this.maxSkaterRolloff);
		}
	}

	public void TiredBreath()
	{
	}

	private TerrainSounds terrainSounds;

	private BoardSoundMachine boardSoundMachine;

	private ActorSounds sounds;

	private Skater skater;

	/// <summary>
	/// Visual time elapsed since a delayed handslap was armed, compared against handSlapDelayTime
	/// in Update.
	/// </summary>
	private float handSlapTimer;

	/// <summary>
	/// Set by Update when a grab starts from coasting or carving; cleared only by PlayHandslap
	/// after a clip plays.
	/// </summary>
	private bool playDelayedHandslap;

	private bool isBraking;

	private Transform grabBoard;

	private Transform bodyMovement;

	private Transform voiceEffortMale;

	private Transform voiceEffortFemale;

	private Transform painLightMale;

	private Transform painLightFemale;

	private Transform painHeavyMale;

	private Transform painHeavyFemale;

	private AudioClipArray grabBoardArray;

	private AudioClipArray bodyMovementArray;

	private AudioClipArray voiceEffortMaleArray;

	private AudioClipArray voiceEffortFemaleArray;

	private AudioClipArray painLightMaleArray;

	private AudioClipArray painLightFemaleArray;

	private AudioClipArray painHeavyMaleArray;

	private AudioClipArray painHeavyFemaleArray;

	public float vol = 1f;

	private float origVol = 1f;

	/// <summary>
	/// Rolloff distances passed to every PlayOneShot call here; the vocal-effort calls subtract 4
	/// and 5 from them.
	/// </summary>
	internal float minSkaterRolloff = 5f;

	internal float maxSkaterRolloff = 35f;

	private float handSlapDelayTime = 0.25f;

	private SoundCategories soundDetails = SoundCategories.Skater;

	/// <summary>
	/// higherPriority goes with the body falls and lowPriority with body movement; the other sounds
	/// use the PlayOneShot form without a priority.
	/// </summary>
	private int higherPriority = 30;

	private int lowPriority = 160;
}
