using UnityEngine;
using System.Collections.Generic;

// UIEffect manages effects that are handled in screenspace. Things like if you're damaged
// or you fall off the boards.

[AddComponentMenu("Frontend/UI Effects")]
public class UIEffects : UIBase {
	/// <summary>
	/// Must be assigned: Update and the positioning code use it without a null check.
	/// </summary>
	public Camera fxCamera;
	
	// List of effects
	private List<UIEffectData> effectData = new List<UIEffectData>();
	
	// Local Player position
	private Transform localPlayer;
	
	// The layermask for the hud
	private int hudLayer = -1;
	
	// Test effect
	public Transform testPrefab;
	
	#region Static Singleton
	public static UIEffects instance
    {
        get {
			return Singleton<UIEffects>.instanceNoServer;
		}
    }
	#endregion Static Singleton
	
	/// <summary>
	/// Parents the fx camera under the UI root when both exist, so it follows the UI hierarchy.
	/// </summary>
	public override void Init() {
		
		
		if (fxCamera != null) {
			if (UISpriteMesh.uiRoot != null) {
				fxCamera.transform.parent = UISpriteMesh.uiRoot.transform;
			}
		}
	}
	
	
	public void AddInstantiatedEffect(Transform effect, ScreenEffectDepth depth) {
		// x and y of -1 keep the effect's current position; a lifetime of -1 means it never
		// expires.
		AddInstantiatedEffect(effect, depth, -1f, -1f, -1f);
	}
	
	public void AddInstantiatedEffect(Transform effect, ScreenEffectDepth depth, float x, float y, float lifetime) {
		AddInstantiatedEffect(effect, depth, x, y, lifetime, false);
	}
	
	/// <summary>
	/// Registers an already spawned effect; a transform already in the list is ignored.
	/// </summary>
	public void AddInstantiatedEffect(Transform effect, ScreenEffectDepth depth, float x, float y, float lifetime, bool useRandomRot) {
		
		if(effect == null) {
			return;	
		}
		
		// check if it's currently in the list, if so return
		for (int i = 0; i < effectData.Count; i++) {
			if (effectData[i].effect == effect) {
				return;	
			}
		}
		
		UIEffectData _effectData = new UIEffectData();
		_effectData.screenEffect = (ScreenEffect)effect.GetComponent(typeof(ScreenEffect));
		_effectData.effect = effect;
		_effectData.time = lifetime;
		_effectData.depth = (int)depth;
		
		// if this is set assign it to the given viewport position
		if (x != -1 && y != -1) {
			// Viewport x and y run 0..1; the depth enum's integer value becomes the distance in
			// front of fxCamera.
			Vector3 v = new Vector3(x, y, _effectData.depth);
			Vector3 vout = fxCamera.ViewportToWorldPoint(v);
			effect.transform.position = vout;
		}
			
		if (useRandomRot == true) {
			// The integer Range excludes its maximum, so the roll is 0..358 whole degrees about
			// the camera's forward.
			Quaternion randomRot = Quaternion.AngleAxis(Random.Range(0, 359), fxCamera.transform.forward);
			effect.transform.rotation = randomRot;
		}
		
		// set to hud layer
		AssignToHudLayer(effect);
		
		// set animation
		if (_effectData.screenEffect != null) {
			if (_effectData.screenEffect.animation != null) {
				// set the animations to their start
				foreach (AnimationState e in _effectData.screenEffect.animation) {
					// Every state is rewound so a registered effect plays from the beginning.
					e.time = 0f;	
				}
				
				// play the timestampe begin animation
				// play begin anim, store state
				if (_effectData.screenEffect.animation[_effectData.screenEffect.startAnim] != null) {
					_effectData.screenEffect.animation.Play(_effectData.screenEffect.startAnim);
					_effectData.animState = 0;
				}
			}	
		}
		
		effectData.Add(_effectData);
	}
	
	// depth is used for sorting and the anchor is positioned based on UIEffect.EffectDepth
	public void AddEffect(string prefabName, ScreenEffectDepth depth) {
		// Defaults: screen centre and no lifetime.
		AddEffect(prefabName, depth, 0.5f, 0.5f, -1f);
	}
	
	public void AddEffect(string prefabName, ScreenEffectDepth depth, float x, float y, float lifetime) {
		AddEffect(prefabName, depth, x, y, lifetime, 1f);
	}
	
	public void AddEffect(string prefabName, ScreenEffectDepth depth, float x, float y, float lifetime, float scale) {
		AddEffect(prefabName, depth, x, y, lifetime, scale, false);
	}
	
	public void AddEffect(string prefabName, ScreenEffectDepth depth, float x, float y, float lifetime, float scale, bool useRandomRot) {
		if (AssetManager.instance == null) {
			return;
		}
		
		Transform prefab = AssetManagerLod.instance.GetPrefab(prefabName);
		
		if (prefab == null) {
			return;
		}
		
		AddEffect(prefab, depth, x, y, lifetime, scale, useRandomRot);
	}
	
	// depth is used for sorting and the anchor is positioned based on UIEffect.EffectDepth
	public void AddEffect(Transform prefab, ScreenEffectDepth depth) {
		AddEffect(prefab, depth, 0.5f, 0.5f, -1f);
	}
	
	public void AddEffect(Transform prefab, ScreenEffectDepth depth, float x, float y, float lifetime) {
		AddEffect(prefab, depth, x, y, lifetime, 1f);
	}
	
	public void AddEffect(Transform prefab, ScreenEffectDepth depth, float x, float y, float lifetime, float scale) {
		AddEffect(prefab, depth, x, y, lifetime, scale, false);
	}
	
	/// <summary>
	/// Spawns from the pool; unlike AddInstantiatedEffect it always positions the effect, so -1 is
	/// not special here.
	/// </summary>
	public void AddEffect(Transform prefab, ScreenEffectDepth depth, float x, float y, float lifetime, float scale, bool useRandomRot) {
		if (prefab == null || fxCamera == null) {
			return;	
		}
		
		UIEffectData _effectData = new UIEffectData();
		_effectData.depth = (int)depth;
		Vector3 v = new Vector3(x, y, _effectData.depth);
		Vector3 vout = fxCamera.ViewportToWorldPoint(v);
		Quaternion randomRot = Quaternion.identity;
		
		if (useRandomRot == true) {
			randomRot = Quaternion.AngleAxis(Random.Range(0, 359), fxCamera.transform.forward);
		}
		
		Transform t = Pool.Instantiate(prefab, vout, randomRot);
		t.localScale = Vector3.one * scale;
		if (t != null) {
			// set to hud layer
			AssignToHudLayer(t);
			
			_effectData.effect = t;
			// The spawned object is expected to carry a ScreenEffect, since its animation is read
			// next.
			_effectData.screenEffect = (ScreenEffect)t.GetComponent(typeof(ScreenEffect));
			_effectData.time = lifetime;
			
			// set animation
			if (_effectData.screenEffect.animation != null) {
				// set the animations to their start
				foreach (AnimationState e in _effectData.screenEffect.animation) {
					e.time = 0f;	
				}
				
				// play the timestampe begin animation
				// play begin anim, store state
				if (_effectData.screenEffect.animation[_effectData.screenEffect.startAnim] != null) {
					_effectData.screenEffect.animation.Play(_effectData.screenEffect.startAnim);
					_effectData.animState = 0;
				}
			}
			
			effectData.Add(_effectData);
		}
	}
	
	/// <summary>
	/// Flags a registered effect to keep facing point each frame and turns it at once; unknown
	/// effects are ignored.
	/// </summary>
	public void AlignEffectToPoint(Transform effect, Vector3 point) {
		for (int i = 0; i < effectData.Count; i++) {
			if (effectData[i].effect == effect) {
				effectData[i].align = true;
				effectData[i].alignPoint = point;
				UpdateAlignment(effectData[i]);
				return;
			}
		}
	}

	private void AssignToHudLayer (Transform parent) {
		// The layer index is looked up once and cached; -1 marks it as not yet resolved.
		if (hudLayer == -1) {
			hudLayer = LayerMask.NameToLayer("UI Effects");
		}
		parent.gameObject.layer = hudLayer;
		// Recursion puts every descendant on the layer as well.
		foreach (Transform child in parent ) {
			AssignToHudLayer(child);
		}
	}
	
	public void Update() {
		        // Nothing runs, not even the camera toggle, until initialized with a skater.
		        if (!isInitialized || skater == null)
            return;
        // The fx camera only renders while unpaused and holding at least one effect.
        if (PersistentData.IsGameStatePaused() || effectData.Count == 0)
        {
            // Disable the fx camera while paused or without effects.
            if (fxCamera.enabled)
                fxCamera.enabled = false;
        }
        else if (!PersistentData.IsGameStatePaused() && effectData.Count > 0)
        {
            // Enable the fx camera when running with effects.
            if (!fxCamera.enabled)
                fxCamera.enabled = true;
        }

		
		for (int i = 0; i < effectData.Count; i++) {
			// Marks the entry for removal after this pass; animState runs 0 start, 1 loop, 2 end,
			// -1 nothing left to play.
			bool delete = false;
			
			// update animations
			// this could all potentially be moved to the particle controller itself
			if (effectData[i] != null && effectData[i].effect != null && effectData[i].effect.animation != null) {
				// if the start animation has stopped play the loop if it exists
				if (effectData[i].animState == 0 && effectData[i].effect.animation.IsPlaying(effectData[i].screenEffect.startAnim) == false) {
					effectData[i].effect.animation.Stop();
					if (effectData[i].effect.animation[effectData[i].screenEffect.loopAnim] != null) {
						effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].wrapMode = WrapMode.Loop;
						effectData[i].effect.animation.Play(effectData[i].screenEffect.loopAnim);
						effectData[i].animState = 1;
					} else {
						effectData[i].animState = -1;	
					}
				} else if (effectData[i].animState == 1 && effectData[i].screenEffect.stopLooping == true) {
					// Switching to Once lets the loop finish its current cycle; the branch below
					// then starts the end animation.
					effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].wrapMode = WrapMode.Once;
					
					// need to bring anim state back into range when modifying wrap mode
					while (effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].time > effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].length) {
						// Looping time runs past length; subtracting whole lengths (2.3 with
						// length 1 becomes 0.3) stops Once treating it as finished.
						effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].time = effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].time - effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].length;
					}
					
					// The request is consumed so the wrap change is applied only once.
					effectData[i].screenEffect.stopLooping = false;
				} else if (effectData[i].animState == 1 && effectData[i].effect.animation.IsPlaying(effectData[i].screenEffect.loopAnim) == false) {
					effectData[i].effect.animation.Stop();
					
					// if the loop anim has stopped stop loop and start ending anim
					if (effectData[i].effect.animation[effectData[i].screenEffect.endAnim] != null) {
						effectData[i].effect.animation.Play(effectData[i].screenEffect.endAnim);
						effectData[i].animState = 2;	
					} else {
						effectData[i].animState = -1;
					}
				} else if (effectData[i].animState == 2 && effectData[i].effect.animation.IsPlaying(effectData[i].screenEffect.endAnim) == false) {
					// end animation is played so delete
					Pool.Destroy(effectData[i].effect.gameObject);
					delete = true;
				}
			}
			
			// if data is empty just remove it for sanity
			if (effectData[i] == null || effectData[i].effect == null || effectData[i].effect.gameObject.active == false) {
				// An effect deactivated elsewhere is dropped here too.
				delete = true;
			} else {
				
				// destroys itself after lifetime is E.O.L.
				if (effectData[i].time != -1f) {
					// update time
					effectData[i].time -= PersistentData.instance.GetDeltaVisualTime();
					
					// check lifetime
					if (effectData[i].time <= 0) {
						// kill
						delete = true;
						// Expired effects go back through Pool.Destroy, as finished end animations
						// do.
						Pool.Destroy(effectData[i].effect.gameObject);
					} else if (effectData[i].align == true) {
						// align to point
						UpdateAlignment(effectData[i]);
					}
				} else if (effectData[i].align == true) {
					// align to point
					UpdateAlignment(effectData[i]);
				}
			}
			
			if (delete == true) {
				effectData.RemoveAt(i);
				// Stepping back after RemoveAt keeps the next entry from being skipped.
				i --;
			}
		}
	}
	
	/// <summary>
	/// Only registered effects can get an owner; GetOwnerEffect matches on it.
	/// </summary>
	public void SetEffectOwner(Transform effect, GameObject owner) {
		if (effect == null || owner == null) {
			return;	
		}
		for (int i = 0; i < effectData.Count; i++) {
			if (effectData[i].effect == effect) {
				effectData[i].owner = owner;
				return;
			}
		}
	}
	
	/// <summary>
	/// Returns the first effect with this owner whose prefab is the same object as the looked-up
	/// prefab, or null.
	/// </summary>
	public ScreenEffect GetOwnerEffect (string prefabName, GameObject owner) {
		if (owner == null || string.IsNullOrEmpty(prefabName) == true || AssetManager.instance == null) {
			return null;	
		}

		Transform prefab = AssetManagerLod.instance.GetPrefab(prefabName);
		
		if (prefab == null) {
			return null;
		}
		
		for (int i = 0; i < effectData.Count; i++) {
			if (effectData[i] != null && effectData[i].screenEffect != null) {
				if (effectData[i].owner == owner) {
					if (effectData[i].screenEffect.prefab == prefab) {
						return effectData[i].screenEffect;
					}
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Only unregisters; the object is neither destroyed nor returned to the pool.
	/// </summary>
	public void RemoveEffect (Transform effect) {
		if (effect == null) {
			return;	
		}
		
		for (int i = 0; i < effectData.Count; i++) {
			if (effectData[i].effect == effect) {
				effectData.RemoveAt(i);
				return;
			}
		}
	}
	
	public void SetViewportPosition (Transform effect, float x, float y) {
		if (effect == null) {
			return;	
		}
		
		for (int i = 0; i < effectData.Count; i++) {
			if (effectData[i].effect == effect) {
				// Reuses the stored depth as the distance from fxCamera.
				Vector3 v = new Vector3(x, y, effectData[i].depth);
				Vector3 vout = fxCamera.ViewportToWorldPoint(v);
				effectData[i].effect.transform.position = vout;
				return;
			}
		}
	}
	
	// update the orientation of the effect so it is aligned to an area
	private void UpdateAlignment(UIEffectData data) {
		// The local player is cached once found; until then the main camera stands in.
		if (localPlayer == null && MainStage.instance != null) {
			GameObject player = MainStage.instance.GetLocalPlayer();
			if (player != null) {
				localPlayer = player.transform;
			}
		}
		
		Transform player_t = localPlayer == null ? Camera.main.transform : localPlayer;
		
		Vector3 playerPos = player_t.position;
		// Heights are zeroed so the angle is measured in the horizontal plane only.
		playerPos.y = 0f;
		
		Vector3 targetPos = data.alignPoint;
		targetPos.y = 0f;
		
		Vector3 lookVec = targetPos - playerPos;
		Vector3 fxCameraForward = Camera.main.transform.forward;
		fxCameraForward.y = 0f;
		// Angle is unsigned (0..180); the cross product dotted with up supplies the side, e.g. a
		// target 90 degrees right gives dot > 0 and a -90 degree roll.
		float angle = Vector3.Angle(fxCameraForward, lookVec );
		Vector3 cameraCross = Vector3.Cross(fxCameraForward, lookVec);
		float dot = Vector3.Dot(cameraCross, Vector3.up);
		
		// The rotation is only rewritten when the angle changes.
		if (data.angle != angle) {
			data.effect.transform.rotation = Quaternion.AngleAxis(angle * Mathf.Sign(dot) * -1, fxCamera.transform.forward);
			data.angle = angle;
		}
	}
}
